// Token: 0x02000100 RID: 256
public interface IBakingOvenInteractable : IClickable
{
    // Token: 0x06000604 RID: 1540
    void HandleInput();

    // Token: 0x06000605 RID: 1541
    void SetHighlight(bool active);
}
