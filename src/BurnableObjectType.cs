/// <summary>
/// Separates burnable movable objects from burnable floor, values zero and one.
/// </summary>
public enum BurnableObjectType
{
	Movable,
	Floor
}
