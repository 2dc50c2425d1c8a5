/// <summary>
/// A slot that tries to take a movable, with a flag for making it kinematic.
/// </summary>
public interface ISlot
{
	void TryMoveToSlot(IMovable movable, bool setKinematic);
}
