/// <summary>
/// A stand is either Broken or Fixed.
/// </summary>
public enum StandState
{
	Broken,
	Fixed
}
