/// <summary>
/// Animation states for movables, from sleep and idle through walking to pick and drop.
/// </summary>
public enum MovableAnimationType
{
	SLEEP,
	IDLE,
	WALK,
	RUN,
	ACTION,
	PICK,
	DROP
}
