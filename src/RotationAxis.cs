/// <summary>
/// A single rotation axis: X, Y or Z.
/// </summary>
public enum RotationAxis
{
	X,
	Y,
	Z
}
