/// <summary>
/// Fade modes in, out or both, plus variants named for collision timing.
/// </summary>
public enum FadeInOutStatus
{
	In,
	Out,
	InOut,
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}
