// Token: 0x0200010B RID: 267
public interface IClickable
{
    // Token: 0x06000602 RID: 1538
    void OnLeftClick();

    // Token: 0x06000603 RID: 1539
    void OnRightClick();

    // Token: 0x06000604 RID: 1540
    bool OnLeftHold();

    // Token: 0x06000605 RID: 1541
    bool OnRightHold();

    // Token: 0x06000606 RID: 1542
    void OnHover(bool over, bool beforeClick, bool LookForRange = true);

    // Token: 0x06000607 RID: 1543
    bool OnScroll(bool next);

    // Token: 0x06000608 RID: 1544
    void InteractOutline(bool active);
}
