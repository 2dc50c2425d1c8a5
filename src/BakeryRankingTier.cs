/// <summary>
/// Four bakery ranking tiers, Tier1 through Tier4, with implicit values zero to three.
/// </summary>
public enum BakeryRankingTier
{
	Tier1,
	Tier2,
	Tier3,
	Tier4
}
