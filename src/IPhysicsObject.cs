/// <summary>
/// Toggles gravity, kinematic mode and collision detection on an object, each one independently.
/// </summary>
public interface IPhysicsObject
{
	void SetUseGravity(bool useGravity);

	void SetIsKinematic(bool isKinematic);

	void SetDetectCollisions(bool detectCollisions);
}
