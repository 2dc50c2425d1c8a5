/// <summary>
/// A tiltable product exposing a fluid strategy hint key and its physics controller.
/// </summary>
public interface ITiltableProduct
{
	string FluidStrategyHintKey { get; }

	MovablePhysics PhysicsController { get; }
}
