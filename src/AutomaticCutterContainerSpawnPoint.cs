/// <summary>
/// A spawn point for containers matched to patterns using the AutomaticCutterContainer component.
/// Constrains the Containers the spawn point will accept.
/// </summary>
public class AutomaticCutterContainerSpawnPoint : SpawnPoint
{
    protected override bool CheckMove(IMovable movable)
    {
        var container = movable as Container;
        // Accepts a container only when the point is empty and the container has an
        // AutomaticCutterContainer component.
        return spawn == null && container != null && container.GetComponent<AutomaticCutterContainer>() != null && base.CheckMove(movable);
    }
}
