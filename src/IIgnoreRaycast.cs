/// <summary>
/// Lets an object ask for an exception to raycast ignoring.
/// </summary>
public interface IIgnoreRaycast
{
    bool CanMakeExceptionForIgnoreRaycast();
}
