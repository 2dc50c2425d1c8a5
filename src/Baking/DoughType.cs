/*
 * Dough categories, with Unknown fixed at zero, the default value.
 */
namespace Baking
{
	public enum DoughType
	{
		Unknown = default(int),
		Dough,
		Filling,
		Batter
	}
}
