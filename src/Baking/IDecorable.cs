/*
 * Exposes which decoration phase flags apply to this object.
 */
namespace Baking
{
	public interface IDecorable
	{
		DecorationPhase DecorationPhase { get; }
	}
}
