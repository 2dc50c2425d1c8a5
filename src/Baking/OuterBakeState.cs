/*
 * Outer doneness, which unlike the inner state can also be overbaked.
 */
namespace Baking
{
	public enum OuterBakeState
	{
		Underbaked,
		Baked,
		Overbaked
	}
}
