/*
 * Posting flow for the photo mode screenshot. TwitterAccountButton checks whether the inherited
 * twitterData has user data. If it does, the text-with-image compose popup opens at once. If not,
 * it sets token callbacks and starts the inherited browse flow: success leads to the same compose
 * popup, and failure offers a PIN retry. SendTweet shows a waiting popup with no buttons and runs
 * the inherited post call as a coroutine. The coroutine's callback hides the waiting popup,
 * reports the result to twitterData and shows a success or retry prompt.
 */
using UnityEngine;

namespace CS.GUI.Popups
{
    public class GUIPhotoModeTwitter : TwitterPopUp
    {
        [SerializeField] private GUIPopup defaultPopUp;
        [SerializeField] private GUITextInputPopup textInputPopup;
        [SerializeField] private GUITextInputWithImagePopup textInputWithImagePopup;
        [SerializeField] private GUIPhotomodeScreenshotDialogBase PhotoModeScreenshotDialog;

        public void TwitterAccountButton()
        {
            if(twitterData.UserDataIsNotNull())
            {
                SendTweetPopUp(textInputWithImagePopup);
            }
            else
            {
                // Set before OpenBrowsePopUp is called, so the callbacks are in place for that
                // flow.
                TokenSuccessResultAction = () => TokenResultSuccessed();
                TokenFailedResultAction = () => FailedTokenResult();
                OpenBrowsePopUp(textInputPopup, defaultPopUp);
            }
        }

        void TokenResultSuccessed()
        {
            // Same call as SendTweetPopUp but on the field. The last argument pre-fills the
            // message text.
            textInputWithImagePopup.Show(PhotoModeScreenshotDialog.Image.sprite, "", Localization.Get("twitter_send_tweet_desc")
                                       , Localization.Get("twitter_public_tweet"), "", (v) => SendTweet(v), () => { }, true, true, Localization.Get("twitter_default_msg"));
        }

        void FailedTokenResult()
        {
            defaultPopUp.Show("", Localization.Get("twitter_invalid_pin"), Localization.Get("twitter_retry_button"), "", () => OpenPin(textInputPopup, defaultPopUp));
        }

        void SendTweetPopUp(GUITextInputWithImagePopup TextInputWithImagePopup)
        {
            TextInputWithImagePopup.Show(PhotoModeScreenshotDialog.Image.sprite, "", Localization.Get("twitter_send_tweet_desc")
                                       , Localization.Get("twitter_public_tweet"), "", (v) => SendTweet(v), () => { }, true, true, Localization.Get("twitter_default_msg"));
        }

        void SendTweet(string text)
        {
            // With showCancel and showAccept false, both buttons are hidden and inactive, so this
            // popup closes only from the coroutine callback.
            defaultPopUp.Show("", Localization.Get("twitter_wait_for_send"), "", "", () => { }, () => { }, "", "", "", "", true, true, false, false);
            // It runs as a coroutine on this component, so Unity stops it if this object is
            // deactivated or destroyed.
            StartCoroutine(Twitter.API.PostTweet(text, PhotoModeScreenshotDialog.Image.sprite.texture, twitterData.CONSUMER_KEY, twitterData.CONSUMER_SECRET, twitterData.m_AccessTokenResponse, (s) =>
            {
                defaultPopUp.Hide();
                twitterData.OnPostTweet(s);
                SendTweetResult(s);
            }));
        }

        void SendTweetResult(bool succes)
        {
            if (succes)
            {
                // Only the OK button shows here, because showCancel is false and showAccept is
                // true.
                defaultPopUp.Show("", Localization.Get("twitter_send_tweet_succes"), Localization.Get("finalwindow_ok"), "", () => { }, () => { }, "", "", "", "", true, true, false, true);
                // The flag is cleared only after a successful post.
                LanleTix.Singleton<PhotoModeEffects>.Me.WaitingForScreenshotAction = false;
            }
            else
            {
                // Yes reopens PIN entry. No has no callback, so cancelling only hides the popup.
                defaultPopUp.Show("", Localization.Get("twitter_send_tweet_fail"), Localization.Get("menu_yes"), Localization.Get("menu_no"), () =>
                {
                    OpenPin(textInputPopup, defaultPopUp);
                });
            }
        }

        public bool AnyPopupIsActive()
        {
            // Checks only the three dialogs this component uses.
            return textInputPopup.isActiveAndEnabled || textInputWithImagePopup.isActiveAndEnabled || defaultPopUp.isActiveAndEnabled;
        }
    }
}
