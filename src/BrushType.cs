/// <summary>
/// Brush modes Draw through MapaPasta, taking implicit values zero to four.
/// </summary>
public enum BrushType
{
	Draw,
	Clear,
	MopBrush,
	Water,
	MapaPasta
}
