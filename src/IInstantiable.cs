// Token: 0x0200068B RID: 1675
public interface IInstantiable<T> where T : Clickable
{
    // Token: 0x0600371D RID: 14109
    T GetInstance();
    /// <summary>
    /// T is constrained to Clickable subclasses, and OnCreate receives the SpawnPoint.
    /// </summary>
    void OnCreate(SpawnPoint where);
}
