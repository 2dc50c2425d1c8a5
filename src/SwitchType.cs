/// <summary>
/// Whether a switch sets a value or changes a mode.
/// </summary>
public enum SwitchType
{
	VALUE,
	MODE
}
