/// <summary>
/// Pointer callbacks for clicks, holds, hover and scroll, plus outline toggling. Hold and scroll
/// handlers return a bool.
/// </summary>
public interface IClickable
{
    void OnLeftClick();

    void OnRightClick();

    bool OnLeftHold();

    bool OnRightHold();

    void OnHover(bool over, bool beforeClick, bool LookForRange = true);

    bool OnScroll(bool next);

    void InteractOutline(bool active);
}
