/// <summary>
/// Two-state gravity switch with Gravity at zero, making it the default.
/// </summary>
public enum GravityState
{
	Gravity,
	NoGravity
}
