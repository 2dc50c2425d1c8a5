/// <summary>
/// Index of a promoted product group in the recipe menu: the cooking group first, then the fame
/// group.
/// </summary>
public enum ProductPromotionLevel
{
	Cooking,
	Fame
}
