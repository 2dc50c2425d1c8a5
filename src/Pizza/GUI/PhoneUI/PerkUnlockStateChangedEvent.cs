/*
 * Callback that takes a PerkElement and its selected flag.
 */
namespace Pizza.GUI.PhoneUI {
    public delegate void PerkUnlockStateChangedEvent(PerkElement perkElement, bool selected);
}
