/*
 * Contract for UI elements that can be shown, hidden or toggled, and that report whether they are
 * active.
 */
namespace CS.GUI {
    public interface ISimpleHideable {
        void Show();
        void Hide();
        void Toggle();

        bool IsActive { get; }
    }
}
