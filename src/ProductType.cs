/// <summary>
/// Product categories, from regular and liquid through combined and loose products.
/// </summary>
public enum ProductType
{
	Regular,
	Liquid,
	Spice,
	Garnish,
	WithBones,
	CombinedProduct,
	LooseProduct
}
