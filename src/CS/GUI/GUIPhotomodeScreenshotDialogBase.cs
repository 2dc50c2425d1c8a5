/*
 * Shows a captured screenshot texture in a dialog and locks the photo camera while the dialog is
 * open. Show stores the texture that Save later passes to PhotoModeEffects.SaveScreenshot, so Show
 * must run before Save. After saving, the dialog hides and a pop-up with the returned path fades
 * in, stays, then fades out. The running tween chain is kept in one field, so a new save cuts off
 * the previous pop-up animation.
 */
using System.IO;

using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using LanleTix;

namespace CS.GUI
{
	public class GUIPhotomodeScreenshotDialogBase : GUIGenericWindow
	{
		[SerializeField] protected Image image;
		[SerializeField] private CanvasGroup screenshotSavePathPopUp;
		[SerializeField] private float screenshotSavePathPopUpFadeSeconds = 0.25f;
		[SerializeField] private float screenshotSavePathPopVisibleSeconds = 0.25f;
		[SerializeField] private TextMeshProUGUI screenshotSavePathLabel;
		protected Texture2D texture;
		protected string lastSavedFilePath;

		private Tweener currentSavePathPopUpTweener;

		public Image Image
		{
			get
			{
				return image;
			}
		}

		protected virtual void Update()
		{
		}

		public virtual void Show(Texture2D tex)
		{
			Game.KitchenServices.KitchenInput.PhotoCamera.isLocked = true;
			texture = tex;
			// The sprite covers the whole texture, and a Vector2.zero pivot puts it at the
			// bottom-left corner.
			image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			Game.KitchenServices.KitchenInput.PhotoCamera.isLocked = false;
			gameObject.SetActive(false);

			PhotoModeEffects.Me.WaitingForScreenshotAction = false;

			if(screenshotSavePathPopUp != null)
			{
				// Resetting alpha here means the save-path pop-up's fade-in in Save starts from
				// fully transparent.
				screenshotSavePathPopUp.alpha = 0;
			}
		}

		public virtual void Save()
		{
			lastSavedFilePath = PhotoModeEffects.SaveScreenshot(texture, "");
			Hide();
			PhotoModeEffects.Me.WaitingForScreenshotAction = false;

			ShowScreenshotSavePathPopUp(lastSavedFilePath);
		}

		protected void ShowScreenshotSavePathPopUp(string savePath)
		{
			if(screenshotSavePathPopUp != null)
			{
				screenshotSavePathPopUp.blocksRaycasts = true;
			}

			if(currentSavePathPopUpTweener != null)
			{
				// Kill(false) stops the old tween without completing it, so its OnComplete does
				// not run and blocksRaycasts stays on for the new pop-up.
				currentSavePathPopUpTweener.Kill(false);
			}

			screenshotSavePathLabel.text = savePath;

			// Independent update runs the tweens on unscaled time, so they still play while
			// Time.timeScale is 0. With the defaults the pop-up fades in for 0.25 s, holds for
			// 0.25 s and fades out for 0.25 s, about 0.75 s in all.
			currentSavePathPopUpTweener = screenshotSavePathPopUp
				.DOFade(1.0f, screenshotSavePathPopUpFadeSeconds)
				.SetUpdate(UpdateType.Normal, isIndependentUpdate: true)
				.OnComplete(() =>
				{
					currentSavePathPopUpTweener = screenshotSavePathPopUp
					.DOFade(0.0f, screenshotSavePathPopUpFadeSeconds)
					.SetDelay(screenshotSavePathPopVisibleSeconds)
					.SetUpdate(UpdateType.Normal, isIndependentUpdate: true)
					.OnComplete(() =>
					{
						// The reference is cleared so the next pop-up does not try to kill a
						// finished tween.
						currentSavePathPopUpTweener = null;
						if(screenshotSavePathPopUp != null)
						{
							screenshotSavePathPopUp.blocksRaycasts = false;
						}
					});
				});
		}
	}
}
