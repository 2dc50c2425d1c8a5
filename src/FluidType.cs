/// <summary>
/// Six fluid kinds, Mixture through Batter, numbered zero to five implicitly.
/// </summary>
public enum FluidType
{
	Mixture,
	Soup,
	Dressing,
	Cream,
	Dough,
	Batter
}
