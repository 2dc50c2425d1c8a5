/*
 * Topping kinds, with None and Unknown at zero and one before the actual toppings.
 */
namespace Baking
{
	public enum ToppingType
	{
		None,
		Unknown,
		Cocoa,
		PowderedSugar,
		CoconutShreds,
		Cinnamon,
		ChoppedNuts,
		SprinkleCandies,
		JellyBeans,
		EdiblePearls,
		Walnut,
		Hazelnut,
		ChocolateCurls,
		Raisins,
		DriedCranberry
	}
}
