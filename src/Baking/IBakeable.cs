/*
 * Something whose bake points are modified from a temperature over a time step, with an event for
 * bake point changes and its baking parameters.
 */
namespace Baking
{
	public interface IBakeable
	{
		float BakePoints { get; }
		float TemperaturePenetration { get; }
		BakingParameters BakingParameters { get; }

		event System.Action BakePointsChanged;

		void ModifyBakePoints(float temperature, float deltaTime);
	}
}
