/*
 * Game activities that can produce social reactions.
 */
namespace Baking
{
	public enum SocialReactionSource
	{
		Sales, 
		SalesQuality,
		SpecialOrders,
		Events,
		Photos,
		SalesDecoration
	}
}
