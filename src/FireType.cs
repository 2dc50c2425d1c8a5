/// <summary>
/// Same members as BurnableObjectType, but a separate type, so converting needs a cast.
/// </summary>
public enum FireType
{
	Movable,
	Floor
}
