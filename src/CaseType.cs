/// <summary>
/// Case option with values None, Upper and Lower, zero to two.
/// </summary>
public enum CaseType
{
	None,
	Upper,
	Lower
}
