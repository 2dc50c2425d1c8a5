/*
 * How a requirement compares values: equal, at least, or at most.
 */
namespace Shelter.Requirements {
    public enum ComparisonType {
        Equal,
        GreaterEqual,
        LessEqual,
    }
}
