/*
 * Area that reports a single temperature as a float.
 */
namespace Baking
{
	public interface IThermalArea
	{
		float Temperature { get; }
	}
}
