/*
 * A base for screen windows that hide and show by switching their own GameObject's active flag.
 * Subclasses can extend Show and Hide, and Toggle picks between them from the current active
 * state.
 */
using UnityEngine;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUIWindowBase : MonoBehaviour, ISimpleHideable
    {
        public bool IsActive => gameObject.activeSelf;

        public virtual bool CanHide => true;

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public void Toggle()
        {
            if (IsActive)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
