/// <summary>
/// Help box severity: None, Info, Warning and Error, zero to three.
/// </summary>
public enum HelpBoxMessageType
{
	None,
	Info,
	Warning,
	Error
}
