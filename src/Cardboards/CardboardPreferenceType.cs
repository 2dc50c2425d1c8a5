/*
 * Kinds of preference a cardboard can state; None is the zero value, so it is the default.
 */
namespace Cardboards {
    public enum CardboardPreferenceType {
        None,
        Seafood,
        Vegan,
        Saucy,
        Spicy,
        Cutting,
        Temperature,
        SpecificProduct,
        SpecificSeasoning
    }
}
