/// <summary>
/// Axis sets for random movement, with None at 0 and each combination numbered explicitly.
/// </summary>
public enum RandomMoveCoordinates
{
	None = 0,

	XY = 1,

	XZ = 2,

	YZ = 3,

	XYZ = 4
}
