/*
 * Loose product kinds: none, unknown, topping or dusting.
 */
namespace Baking
{
	public enum LooseProductType
	{
		None,
		Unknown,
		Topping,
		Dusting
	}
}
