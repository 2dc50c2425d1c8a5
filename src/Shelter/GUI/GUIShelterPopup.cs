/*
 * Shows a popup window with a localized message, a title and an image, and blocks close and scroll
 * input until the show animation finishes. Show reloads the message, sets the title and sprite,
 * and opens the window. It then unblocks input either from the animator's show callback or at
 * once. While input is unblocked, Update closes the window on the tutorial trigger or the cancel
 * button and drives the message scrollbar. The message id is kept so that a language change can
 * localize the text again while the window is active.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
	public class GUIShelterPopup : GUIGenericWindow
	{
		[SerializeField]
		protected GUIWindowAnimator windowAnimator;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI popupMsg;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI popupTitleMsg;
		[SerializeField]
		private Image popupImage;
		[SerializeField]
		private Sprite placeholderPopupImage;
		[SerializeField]
		protected Button closeButton;
		[Header("Scroll Rect control settings")]
		[SerializeField]
		private float scrollSpeed;
		private Animation animation;
		private Animator animator;
		protected string currentMessageId;
		protected ScrollRect msgScrollView;
		/// <summary>
		/// Starts blocked, so the close input and scrolling are ignored until the show animation
		/// reports it has finished, or until Show runs when no animator is assigned.
		/// </summary>
		protected bool isInputBlocked = true;

		protected virtual void Awake()
		{
			msgScrollView = GetComponentInChildren<ScrollRect>();
			if (closeButton != null)
			{
				closeButton.onClick.AddListener(CloseWindow);
			}
		}

		protected virtual void Start()
		{
			Localization.OnLanguageChange += HandleOnLanguageChange;
		}

		protected override void OnDestroy()
		{
			Localization.OnLanguageChange -= HandleOnLanguageChange;
			if (closeButton != null)
			{
				closeButton.onClick.RemoveAllListeners();
			}

			base.OnDestroy();
		}

		public void Show(string titleMsgID, string msgID, Sprite msgImage = null)
		{
			// In photo mode the call returns before anything is set or opened, so no popup
			// appears.
			if (Singleton<PhotoModeEffects>.Me.PhotoModeEnabled)
			{
				return;
			}

			ReloadMessage(msgID);
			SetupTitle(titleMsgID);
			popupImage.sprite = (msgImage != null) ? msgImage : placeholderPopupImage;
			OpenWindow();
			if (windowAnimator != null)
			{
				windowAnimator.PlayShow(delegate
				{
					isInputBlocked = false;
				});
			}
			else
			{
				isInputBlocked = false;
			}
		}

		private void SetupTitle(string titleID)
		{
			if (!(popupTitleMsg == null))
			{
				popupTitleMsg.text = titleID;
			}
		}

		public override void CloseWindow()
		{
			if (windowAnimator != null)
			{
				// With an animator, the base close runs only after the hide animation completes.
				windowAnimator.PlayHide(base.CloseWindow);
			}
			else
			{
				base.CloseWindow();
			}
		}

		private void HandleOnLanguageChange(string language)
		{
			if (IsActive)
			{
				ReloadMessage(currentMessageId);
			}
		}

		protected void ReloadMessage(string msgId)
		{
			currentMessageId = msgId;
			// A null or empty id is still stored, but the text keeps whatever it showed last.
			if (!string.IsNullOrEmpty(currentMessageId))
			{
				// Automatic localization is turned off here because the text is built from the
				// localized string with sprites filled in, wrapped in the component's prefix and
				// suffix.
				popupMsg.LocalizeText = false;
				popupMsg.text = popupMsg.Prefix + LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(currentMessageId)) + popupMsg.Suffix;
			}
		}

		protected virtual void Update()
		{
			if (!isInputBlocked)
			{
				if (Game.Input.BakingTutorialTrigger.GetButtonDown() || Game.Input.UICancel.GetButtonDown())
				{
					CloseWindow();
				}

				UpdateScrollView();
			}
		}

		protected void UpdateScrollView()
		{
			bool swipeScroll = Game.Input.JoystickControl;
			bool controllerScroll = Game.Input.JoystickControl;
			FakeCanvasPointer.ControlVerticalScroll(msgScrollView.verticalScrollbar, scrollSpeed, swipeScroll, controllerScroll);
		}
	}
}
