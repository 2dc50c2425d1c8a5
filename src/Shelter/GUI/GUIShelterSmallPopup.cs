/*
 * Small confirmation window with one accept and one decline button, built on the generic window.
 * Decline is wired once to close the window. Each OpenWindow call sets the text and rewires accept
 * to run the given callback and then close. While active, Update maps the accept input and the
 * back or close input onto the two buttons' click events.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterSmallPopup : GUIGenericWindow
    {
        [Header("Clock popup")]
        [SerializeField]
        private Button acceptButton;

        [SerializeField]
        private Button declineButton;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI text;

        private void Start()
        {
            // Decline only ever closes, so it is wired once here rather than on each open.
            ProcessDeclineButton();
            CanvasGroup.alpha = 0f;
            base.gameObject.SetActive(false);
        }

        private void Update()
        {
            // The accept input differs by scheme: UIAccept with a joystick, UIAccept2 otherwise.
            if ((Game.Input.JoystickControl ? Game.Input.UIAccept : Game.Input.UIAccept2).GetButtonDown(showLabel: false))
            {
                acceptButton?.onClick.Invoke();
            }
            if (ShelterInputUtils.BackOrClose())
            {
                declineButton?.onClick.Invoke();
            }
        }

        public void OpenWindow(string textKey, UnityAction onConfirmedClick)
        {
            // The given key is written straight into the auto-localized text component.
            text.text = textKey;
            ProcessAcceptButton(onConfirmedClick);
            base.OpenWindow();
        }

        private void ProcessDeclineButton()
        {
            declineButton?.onClick.RemoveAllListeners();
            declineButton?.onClick.AddListener(CloseWindow);
        }

        private void ProcessAcceptButton(UnityAction onConfirmedClick)
        {
            // Removing old listeners stops callbacks from earlier openings from firing. The new
            // callback runs before CloseWindow.
            acceptButton?.onClick.RemoveAllListeners();
            acceptButton?.onClick.AddListener(onConfirmedClick);
            acceptButton?.onClick.AddListener(CloseWindow);
        }
    }
}
