/*
 * Base photo-mode panel. Show and Hide flip Active, reset the photo settings and fade the extra
 * elements in or out. Hide also cancels any pending screenshot dialog. After a capture,
 * OnScreenshotTaken plays a white flash and opens the dialog with the texture. Subclasses override
 * the virtual hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIPhotoModeBase : MonoBehaviour, IGUIPhotoMode
	{
		[SerializeField]
		protected GUIPhotomodeScreenshotDialogBase screenshotDialog;

		[SerializeField]
		protected CanvasGroup flashGroup;

		[SerializeField]
		private List<GUIFader> additionalElementsToFadeInWhenActive = new List<GUIFader>();

		public bool Active { get; protected set; }

		public virtual bool RequireCursor => true;

		/// <summary>
		/// By default, photos match the current screen resolution.
		/// </summary>
		public virtual Vector2Int PhotoSize => new Vector2Int(Screen.width, Screen.height);

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		public virtual void CancelScreenshotAction()
		{
			screenshotDialog.Hide();
			// Clears the effects flag so the screenshot flow is no longer waiting on the dialog.
			PhotoModeEffects.Me.WaitingForScreenshotAction = false;
		}

		public virtual void Show()
		{
			Active = true;
			ResetPhotoSettings();
			additionalElementsToFadeInWhenActive.ForEach(delegate(GUIFader element)
			{
				element.ToFadeOut = true;
			});
		}

		public virtual void Hide()
		{
			// Settings are reset before Active goes false, and any open screenshot dialog is
			// closed.
			ResetPhotoSettings();
			Active = false;
			CancelScreenshotAction();
			additionalElementsToFadeInWhenActive.ForEach(delegate(GUIFader element)
			{
				element.ToFadeOut = false;
			});
		}

		public virtual void OnScreenshotTaken(Texture2D tex)
		{
			StartCoroutine(Flash());
			screenshotDialog.Show(tex);
		}

		public virtual void ResetPhotoSettings()
		{
		}

		public virtual void SetTutorialControlsScheme(PhotoModeControlsScheme scheme)
		{
		}

		private IEnumerator Flash()
		{
			flashGroup.gameObject.SetActive(value: true);
			flashGroup.alpha = 1f;
			// Alpha falls linearly from 1 to 0 over 0.5 unscaled seconds. After 0.25 s it is 0.5.
			// Unscaled time keeps the flash running while the game is paused.
			for (float i = 0.5f; i >= 0f; i -= Time.unscaledDeltaTime)
			{
				flashGroup.alpha = i / 0.5f;
				yield return null;
			}
			flashGroup.alpha = 0f;
			flashGroup.gameObject.SetActive(value: false);
		}
	}
}
