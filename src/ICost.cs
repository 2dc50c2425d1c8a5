/// <summary>
/// Exposes one float Cost for anything with a price.
/// </summary>
public interface ICost
{
    float Cost { get; }
}
