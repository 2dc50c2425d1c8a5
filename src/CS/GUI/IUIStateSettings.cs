/*
 * Supplies one settings value of type T for each selection state; because T is covariant (out), a
 * provider of a derived type can serve where one of a base type is expected.
 */
namespace CS.GUI {
    public interface IUIStateSettings<out T>
    {
        T NormalSettings { get; }
        T HighlightedSettings { get; }
        T PressedSettings { get; }
        T DisabledSettings { get; }
    }
}
