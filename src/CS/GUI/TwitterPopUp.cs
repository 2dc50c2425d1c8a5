/*
 * Base window for a Twitter PIN sign-in. It asks to open the browser, then fetches a request
 * token. On success it asks for the PIN, on failure it offers a retry. The PIN is exchanged for an
 * access token, and the outcome runs one of the two actions a subclass supplies. twitterData is
 * taken from SocialMediaManager in Start.
 */
using Twitter;
using UnityEngine;
using UnityEngine.Events;
using LanleTix;
using CS.GUI.Popups;

namespace CS.GUI
{
	public class TwitterPopUp : GUIGenericWindow
	{
		protected TwitterData twitterData;

		/// <summary>
		/// Invoked without a null check, so subclasses must assign both before a PIN is submitted.
		/// </summary>
		protected UnityAction TokenSuccessResultAction;
		protected UnityAction TokenFailedResultAction;

		private void Start()
		{
			twitterData = LanleTix.Singleton<SocialMediaManager>.Me.TwitterData;
		}

		protected void OpenBrowsePopUp(GUITextInputPopup TextInputPopUp, GUIPopup defaultPopUp)
		{
			defaultPopUp.Show("", Localization.Get("twitter_open_browse_window"), Localization.Get("menu_yes"), Localization.Get("menu_no"), () => OpenPin(TextInputPopUp, defaultPopUp), null);
		}

		protected void OpenPin(GUITextInputPopup TextInputPopUp, GUIPopup defaultPopUp)
		{
			StartCoroutine(Twitter.API.GetRequestToken(twitterData.CONSUMER_KEY, twitterData.CONSUMER_SECRET, (bool succes, RequestTokenResponse response) =>
			{
				// The response is stored first because GetAccessToken later reads its token.
				twitterData.OnRequestTokenCallback(succes, response);
				TryOpenPinPopup(succes, TextInputPopUp, defaultPopUp);
			}));
		}

		private void TryOpenPinPopup(bool succes, GUITextInputPopup TextInputPopUp, GUIPopup defaultPopUp)
		{
			if (succes)
			{
				EnterPinCodePopUp(TextInputPopUp);
			}
			else
			{
				RetryGetPinCodePopUp(TextInputPopUp, defaultPopUp);
			}
		}

		private void EnterPinCodePopUp(GUITextInputPopup TextInputPopUp)
		{
			// The PIN entered here is passed to GetAccessToken.
			TextInputPopUp.Show("", Localization.Get("twitter_enter_pin_desc"), Localization.Get("finalwindow_ok"), "", GetAccessToken, null, true, true);
		}
		private void RetryGetPinCodePopUp(GUITextInputPopup TextInputPopUp, GUIPopup defaultPopUp)
		{
			// Retry calls OpenPin again and requests a new token.
			defaultPopUp.Show("", Localization.Get("twitter_request_token_failed"), Localization.Get("twitter_retry_button"), "", () => OpenPin(TextInputPopUp, defaultPopUp), null);
		}

		private void GetAccessToken(string pinFromInputTextField)
		{
			StartCoroutine(Twitter.API.GetAccessToken(twitterData.CONSUMER_KEY, twitterData.CONSUMER_SECRET, twitterData.m_RequestTokenResponse.Token, pinFromInputTextField, (bool success, AccessTokenResponse response) =>
			{
				twitterData.OnAccessTokenCallback(success, response);
				if (success)
				{
					TokenSuccessResultAction.Invoke();
				}
				else
				{
					TokenFailedResultAction.Invoke();
				}
			}));
		}
	}
}
