/// <summary>
/// Prize tiers with explicit values, Gold at 0 through None at 3.
/// </summary>
public enum PrizeType
{
	Gold = 0,
	Silver = 1,
	Bronze = 2,
	None = 3
}
