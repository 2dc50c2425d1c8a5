/// <summary>
/// Marks objects that can be told to destruct.
/// </summary>
public interface IDestructible
{
    void Destruct();
}
