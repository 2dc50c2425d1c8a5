/*
 * Handles the settings button for the Twitter account. With stored user data it asks to log out;
 * otherwise it starts the login popup flow from the base class with success and failure handlers.
 * Both a successful login and a confirmed logout refresh the Twitter options in the general
 * settings.
 */
using CS.GUI.Popups;
using UnityEngine;
using UnityEngine.Events;

namespace CS.GUI.Settings
{
    public class GUISettingsTwitter : TwitterPopUp
    {
        [SerializeField]
        private GUIPopup defaultPopUp;
        [SerializeField]
        private GUITextInputPopup textInputPopup;
        [SerializeField]
        private GUITextInputWithImagePopup textInputWithImagePopup;

        [SerializeField]
        private GUISettings GUISettings;

        public void TwitterAccountButton()
        {
            if (LanleTix.Singleton<SocialMediaManager>.Me.TwitterData.UserDataIsNotNull())
            {
                ConfirmLogout();
            }
            else
            {
                // The success and failure handlers are assigned before OpenBrowsePopUp, so they
                // are in place when a result arrives.
                TokenSuccessResultAction = new UnityAction(TokenResultSuccessed);
                TokenFailedResultAction = new UnityAction(FailedTokenResult);
                OpenBrowsePopUp(textInputPopup, defaultPopUp);
            }
        }

        private void TokenResultSuccessed()
        {
            defaultPopUp.Show("", Localization.Get("twitter_login_success"), Localization.Get("finalwindow_ok"), "", null, null, "", "", "", "", true, true, false, true);
            GUISettings.GeneralSettings.RefreshTwitterOptions();
        }

        private void FailedTokenResult()
        {
            // The retry button reopens the PIN input rather than the whole login flow.
            defaultPopUp.Show("", Localization.Get("twitter_invalid_pin"), Localization.Get("twitter_retry_button"), "", () => { OpenPin(textInputPopup, defaultPopUp); }, null);
        }

        private void ConfirmLogout()
        {
            // Only the yes button does anything: it clears the stored user data and refreshes the
            // options.
            defaultPopUp.Show("", Localization.Get("twitter_logout_confirm"), Localization.Get("menu_yes"), Localization.Get("menu_no"), () =>
            {
                LanleTix.Singleton<SocialMediaManager>.Me.TwitterData.ResetUserData();
                GUISettings.GeneralSettings.RefreshTwitterOptions();
            }, null);
        }
    }
}
