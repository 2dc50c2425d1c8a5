/*
 * The four interaction states of a selectable element; Normal is the zero value, so it is the
 * default.
 */
namespace CS.GUI {
    public enum SelectionState
    {
        Normal,
        Highlighted,
        Pressed,
        Disabled
    }
}
