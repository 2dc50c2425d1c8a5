/// <summary>
/// Supplies the name of the sound an object uses for collisions.
/// </summary>
public interface ICollisionSoundable
{
    string GetCollisionSoundName { get; }
}
