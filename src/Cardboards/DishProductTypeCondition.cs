/*
 * Matching modes for dish product types; None is the zero value, so it is the default.
 */
namespace Cardboards {
    public enum DishProductTypeCondition
    {
        None,
        Any,
        One,
        All
    }
}
