/*
 * A confirmation pop-up for buying a perk. Show activates it, stores the caller's cancel and
 * accept actions, and fills in the localized perk name and required point count. The serialized
 * buttons are wired only while the object is enabled. Right-click cancels in any input mode, while
 * the UI accept input confirms only under joystick control. Both paths run the stored action and
 * then hide the pop-up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.PerkHub
{
    public class BuyPerkPopUp : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField]
        private TMPro.TextMeshProUGUI perkNameLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI requiredPerkPointsLabel;

        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button acceptButton;

        #endregion

        #region Properties and Fields

        private Action CancelCallback
        {
            get;
            set;
        }

        private Action AcceptCallback
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Activates the object before storing callbacks, so OnEnable has already attached the
        /// button listeners. A later Show replaces both callbacks; Hide never clears them.
        /// </summary>
        public void Show(BasicPerk basicPerk, int requiredPerkPoints, Action cancelCallback, Action acceptCallback)
        {
            gameObject.SetActive(true);

            CancelCallback = cancelCallback;
            AcceptCallback = acceptCallback;

            perkNameLabel.text = Localization.Get(basicPerk.LocalizationKey);
            requiredPerkPointsLabel.text = requiredPerkPoints.ToString();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region Protected Methods

        protected virtual void Update()
        {
            if (Game.Input.RightClick.GetButtonDown(false, ""))
            {
                HandleCancelButtonOnClick();
            }
            // Without joystick control, confirming is left to the mouse on the accept button.
            if (!Game.Input.JoystickControl)
            {
                return;
            }
            if (Game.Input.UIAccept.GetButtonDown(false, ""))
            {
                HandleAcceptButtonOnClick();
            }
        }

        protected virtual void OnEnable()
        {
            cancelButton.onClick.AddListener(HandleCancelButtonOnClick);
            acceptButton.onClick.AddListener(HandleAcceptButtonOnClick);
        }

        /// <summary>
        /// Hide deactivates the object, which lands here and detaches the listeners. A hidden
        /// pop-up therefore ignores stray clicks.
        /// </summary>
        protected virtual void OnDisable()
        {
            cancelButton.onClick.RemoveListener(HandleCancelButtonOnClick);
            acceptButton.onClick.RemoveListener(HandleAcceptButtonOnClick);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A null callback is skipped, so the pop-up still hides.
        /// </summary>
        private void HandleCancelButtonOnClick()
        {
            CancelCallback?.Invoke();

            Hide();
        }

        private void HandleAcceptButtonOnClick()
        {
            AcceptCallback?.Invoke();

            Hide();
        }

        #endregion
    }
}
