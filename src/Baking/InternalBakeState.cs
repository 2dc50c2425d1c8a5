/*
 * Inner doneness: underbaked or baked, with no overbaked case.
 */
namespace Baking
{
	public enum InternalBakeState
	{
		Underbaked,
		Baked
	}
}
