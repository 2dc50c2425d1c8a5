/// <summary>
/// Language groupings: Default, European and Asian.
/// </summary>
public enum LanguageTypes
{
	Default,
	European,
	Asian
}
