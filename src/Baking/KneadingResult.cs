/*
 * What kneading yields, from semi-processed product to loose product.
 */
namespace Baking
{
	public enum KneadingResult
	{
		SemiProcessedProduct,
		Dough,
		Batter,
		Liquid,
		LooseProduct
	}
}
