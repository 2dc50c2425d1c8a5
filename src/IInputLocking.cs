/// <summary>
/// Marks a stand that blocks kitchen clicks while it is the locked stand.
/// </summary>
public interface IInputLocking
{
}
