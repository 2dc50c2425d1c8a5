/// <summary>
/// Marks an owner (a container, a spatula) whose child spawn points register the movables put on
/// them with the owner itself.
/// </summary>
public interface IMovableSpawnPointRegisterHandler
{
}
