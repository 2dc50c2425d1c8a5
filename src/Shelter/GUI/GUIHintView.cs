/*
 * Shows a hint panel with a title and a localized message, and keeps the message current when the
 * language changes. Show stores the message id, fills both labels and activates the object. Awake
 * and OnDestroy pair the language-change subscription, so the message reloads even while the panel
 * is hidden. A hint shown as hideable is closed by the tutorial trigger button.
 */
using UnityEngine;

namespace Shelter.GUI
{
    public class GUIHintView : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI hintTitle = null;
        [SerializeField] private AutoLocalizedTextMeshProUGUI hintMsg = null;
        [SerializeField] GameObject hideHint = null;

        public bool Active => gameObject.activeSelf;

        /// <summary>
        /// Kept so a language change can fetch the text again; a null or empty id leaves the
        /// message label untouched.
        /// </summary>
        string currentMessageId;
        bool canHide;

        public void Show(string title, string msgID, bool canHide)
        {
            currentMessageId = msgID;
            this.hintTitle.text = title;
            ReloadCurrentMessageLabel();

            gameObject.SetActive(true);
            if (hideHint != null)
            {
                hideHint.SetActive(canHide);
            }
            this.canHide = canHide;
        }

        protected virtual void Awake()
        {
            Localization.OnLanguageChange += HandleOnLanguageChange;
        }

        protected virtual void OnDestroy()
        {
            Localization.OnLanguageChange -= HandleOnLanguageChange;
        }

        private void HandleOnLanguageChange(string language)
        {
            ReloadCurrentMessageLabel();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Unity calls Update only while the object is active, so a hint shown with canHide
            // false stays up until Hide is called from outside.
            if (canHide)
            {
                if (Active && Game.Input.BakingTutorialTrigger.GetButtonDown())
                {
                    Hide();
                }
            }
        }

        private void ReloadCurrentMessageLabel()
        {
            if (!string.IsNullOrEmpty(currentMessageId))
            {
                hintMsg.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(currentMessageId));
            }
        }
    }
}
