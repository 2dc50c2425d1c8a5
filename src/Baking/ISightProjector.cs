/*
 * Exposes a SightController for callers that need one.
 */
namespace Baking
{
	public interface ISightProjector
	{
		SightController SightController { get; }
	}
}
