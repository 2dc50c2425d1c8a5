/*
 * Sizes of a sushi set, with None as zero.
 */
namespace Sushi {
    public enum SushiSetSize {
        None, Small, Medium, Large
    }
}
