/// <summary>
/// Supplies an instance of a Clickable subtype and receives a spawn point through OnCreate.
/// </summary>
public interface IInstantiable<T> where T : Clickable
{
    T GetInstance();
    void OnCreate(SpawnPoint where);
}
