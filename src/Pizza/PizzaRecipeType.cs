/*
 * Kinds of recipe, dough or sauce; DoughRecipe is zero.
 */
namespace Pizza {
    public enum PizzaRecipeType {
        DoughRecipe,
        SauceRecipe
    }
}
