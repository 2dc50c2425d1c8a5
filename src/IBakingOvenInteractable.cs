/// <summary>
/// Clickable oven part that handles input and switches its highlight on or off.
/// </summary>
public interface IBakingOvenInteractable : IClickable
{
    void HandleInput();

    void SetHighlight(bool active);
}
