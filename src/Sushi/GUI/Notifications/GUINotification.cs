/*
 * Plays a single notification card. Show fills the text and image from a Data value, then builds a
 * DOTween sequence that slides the card in while fading it up, holds it, then fades it out while
 * moving it upward. Two callbacks report progress to the caller: one when the move-out starts and
 * one after the whole sequence ends. A card refuses a second Show while its sequence is still
 * active.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Notifications
{
	public class GUINotification : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI titleTextUGUI;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI subtitleTextUGUI;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI contentTextUGUI;

		[SerializeField]
		private Image image;

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private RectTransform transformToAnimate;
		
		[Header("Animation Settings")]
		[SerializeField]
		private float fadeInTime = 1f;
		
		[SerializeField]
		private float fadeOutTime = 1f;

		[SerializeField]
		private float fullyVisibleTime = 3f;

		[SerializeField]
		private Ease fadeInEase = Ease.OutQuad;
		
		[SerializeField]
		private Ease fadeOutEase = Ease.OutQuad;
		
		[SerializeField]
		private Ease moveInEase = Ease.OutQuad;

		[SerializeField]
		private Ease moveOutEase = Ease.OutQuad;

		[SerializeField]
		private float moveUpAmount = 300f;
		
		
		/// <summary>
		/// The running animation. Show checks IsActive on it to reject reuse before the previous
		/// run has finished or been killed.
		/// </summary>
		private Sequence sequence;
		

		public void Show(Data data, Action onStartMoveOut, Action onComplete)
		{
			if (sequence != null && sequence.IsActive())
			{
				Debug.LogError("Tried to use a notification object that was still in use!");
				return;
			}

			FillWithData(data);
			PlayAnimationSequence(onStartMoveOut, onComplete);
		}

		/// <summary>
		/// A null or empty field in Data leaves the existing text or sprite untouched rather than
		/// blanking it.
		/// </summary>
		private void FillWithData(Data data)
		{
			if (!string.IsNullOrEmpty(data.titleTextLocId))
			{
				titleTextUGUI.text = data.titleTextLocId;
			}

			if (!string.IsNullOrEmpty(data.subtitleTextLocId))
			{
				subtitleTextUGUI.text = data.subtitleTextLocId;
			}

			if (!string.IsNullOrEmpty(data.contentTextLocId))
			{
				// Parameters are cleared first so arguments from an earlier fill never mix into
				// this text. They are added before the id is set, so the content is formatted with
				// them.
				contentTextUGUI.ClearFormatParams();

				if (data.contentFormatParams != null)
				{
					contentTextUGUI.AddFormatParams(data.contentFormatParams);
				}
				
				contentTextUGUI.text = data.contentTextLocId;
			}

			if (data.image != null)
			{
				image.sprite = data.image;
			}
		}

		private void PlayAnimationSequence(Action onStartMoveOut, Action onComplete)
		{
			canvasGroup.alpha = 0;

			// The current local position is the card's resting spot. It is captured before the
			// card is moved away so the move-in can return it there.
			Vector3 targetPosition = transformToAnimate.localPosition;
			
			// Move off-screen from the left
			transformToAnimate.position = new Vector3(-transformToAnimate.rect.width, transformToAnimate.position.y);

			// Create the animation sequence
			sequence = DOTween.Sequence();

			Tween fadeIn = canvasGroup.DOFade(1f, fadeInTime).SetEase(fadeInEase);

			Tween moveIn = transformToAnimate.DOLocalMove(targetPosition, fadeInTime)
				.SetEase(moveInEase);

			Tween fadeOut = canvasGroup.DOFade(0f, fadeOutTime).SetEase(fadeOutEase);

			Vector3 moveOutPosition = new Vector3(targetPosition.x, targetPosition.y + moveUpAmount);
			
			Tween moveOut = transformToAnimate.DOLocalMove(moveOutPosition, fadeOutTime)
				.SetEase(moveOutEase);
			
			// Timeline with the default settings (fade in 1, visible 3, fade out 1): fade and move
			// in over 0–1 s, onStartMoveOut fires at 4 s, and the card fades out while rising
			// moveUpAmount over 4–5 s.
			sequence.Insert(0f, fadeIn);
			sequence.Insert(0f, moveIn);
			
			sequence.Insert(fadeInTime + fullyVisibleTime, fadeOut);
			sequence.Insert(fadeInTime + fullyVisibleTime, moveOut);
			
			sequence.InsertCallback(fadeInTime + fullyVisibleTime, () =>
			{
				onStartMoveOut?.Invoke();
			});
			
			// Appended after all the inserted tweens, so onComplete runs at the end of the
			// sequence, at 5 s in the default example.
			sequence.AppendCallback(() =>
			{
				onComplete?.Invoke();
			});
		}
		

		/// <summary>
		/// Configured content for one notification. The text fields are localization ids, and
		/// contentFormatParams are the arguments used for the content text.
		/// </summary>
		public struct Data
		{
			public string titleTextLocId;
			public string subtitleTextLocId;
			public string contentTextLocId;
			public object[] contentFormatParams;
			public Sprite image;
		}
	}
}
