/// <summary>
/// Text kind: Unity text or auto-localized text.
/// </summary>
public enum TextType
{
	Unity_Text,
	Auto_Localized_Text
}
