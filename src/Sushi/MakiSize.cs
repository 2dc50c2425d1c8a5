/*
 * Maki sizes, each value equal to its ingredient count, with Unknown as zero.
 */
namespace Sushi {
    public enum MakiSize {
        
        Unknown = 0,
        OneIngredient = 1,
        TwoIngredients = 2,
        ThreeIngredients = 3,
        FourIngredients = 4
    }
}
