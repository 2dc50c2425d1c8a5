/// <summary>
/// Exposes the most recently awakened instance as the static Granary.Me.
/// </summary>
public class Granary : ProductsStorageBase
{
    public static Granary Me { get; private set; }

    void Awake()
    {
        Me = this;
    }
}
