/// <summary>
/// Small ProductType checks: Is tests equality, IsProduct is true only for Regular, WithBones,
/// CombinedProduct and Garnish, and IsHeatable adds LooseProduct to that set.
/// </summary>
public static class ProductTypeExtensions
{
    public static bool Is(this ProductType type, ProductType typeToCompare)
    {
        return type == typeToCompare;
    }

    public static bool IsHeatable(this ProductType type)
    {
        return IsProduct(type) || type == ProductType.LooseProduct;
    }

    public static bool IsProduct(this ProductType type)
    {
        switch (type)
        {
            case ProductType.Regular:
            case ProductType.WithBones:
            case ProductType.CombinedProduct:
            case ProductType.Garnish:
                return true;
        }

        return false;
    }
}
