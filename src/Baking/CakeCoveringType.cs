/*
 * Covering kinds for a cake: none, unknown, frosting or icing.
 */
namespace Baking
{
	public enum CakeCoveringType
	{
		None,
		Unknown,
		Frosting,
		Icing
	}
}
