/// <summary>
/// Looks up the product group for preferenceProductID only when the recipe's needed-products list
/// (queried with garnish, liquid and spice types) contains it; otherwise it looks up group -1.
/// </summary>
public static class ChristmasDinnerExtensions
{
    public static ProductGroup GetPreferenceProductGroupFromRecipe(this Recipe recipe, int preferenceProductID)
    {
        var preferenceID = recipe.GetRecipeNeededProducts(false, ProductType.Garnish, ProductType.Liquid, ProductType.Spice).Contains(preferenceProductID) ? preferenceProductID : -1;
        return LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(preferenceID);
    }
}
