/// <summary>
/// Each group is a distinct power of two, so groups combine with OR as a bit mask.
/// </summary>
public enum ContextObjectsGroups
{
	Products = 1,
	Stands = 2,
	Dummy = 4,
	Tools = 8,
	Containers = 0x10,
	Infinity = 0x20,
	Cakes = 0x40,
	MovableOnlyContainers = 0x80,
	SushiProductParts = 0x100,
	SushiMakiProductParts = 0x200
}
