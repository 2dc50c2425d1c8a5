/*
 * Side-menu button that, when clicked, passes itself to the callback given to Init and then asks
 * ScreenGUI.Me to show its target window, if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    [RequireComponent(typeof(Button))]
    public class ScreenGUISideButton : MonoBehaviour
    {
        [SerializeField] private ScreenGUIWindowBase targetWindow;
        [SerializeField] private GameObject buttonHightlight;

        private Button button;
        System.Action<ScreenGUISideButton> onClick;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        public void Init(System.Action<ScreenGUISideButton> action)
        {
            onClick = action;
            // ShowWindow is added after the Init callback, so selection runs first; calling Init
            // again replaces both rather than stacking them.
            onClick += ShowWindow;
        }

        private void ShowWindow(ScreenGUISideButton btn)
        {
            if (targetWindow != null)
            {
                ScreenGUI.Me.ShowOneWindow(targetWindow);
            }
        }

        public void SetSelected(bool selected)
        {
            buttonHightlight.SetActive(selected);
        }

        public void Click()
        {
            onClick?.Invoke(this);
        }
    }
}
