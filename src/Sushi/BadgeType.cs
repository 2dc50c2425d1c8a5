/*
 * Kinds of badge: product, sushi recipe, supplier and set recipe.
 */
namespace Sushi {
    public enum BadgeType {
        
        Product,
        SushiRecipe,
        Supplier,
        SetRecipe
    }
}
