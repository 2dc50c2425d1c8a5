/*
 * Plays the handbook's show and hide animations through Animator states on a coroutine hosted by
 * Game.Coroutines, and moves the pinned recipe panel and fades the hints with DOTween. Only one
 * show/hide coroutine is tracked at a time: starting a new one stops the previous one.
 * AnyAnimationInProgress reports whether a run is pending, and GUIHandbook uses it to ignore input
 * during that time. Each tween field keeps the latest tween, so a new call kills it before
 * starting another and one property is never driven by two tweens.
 */
namespace Shelter.GUI.Handbook
{
	using DG.Tweening;
	using System;
	using System.Collections;
	using UnityEngine;

	public class GUIHandbookAnimations : MonoBehaviour
	{
		#region Serialized Fields

		[Header("[ References ]")]
		[SerializeField]
		private Animator animator;

		[SerializeField]
		private RectTransform pinnedRecipeRectTransform;

		[SerializeField]
		private RectTransform showHideHintsRectTransform;

		[SerializeField]
		private CanvasGroup hintsFader;

		[SerializeField]
		private CanvasGroup headerCanvasGroup;

		/// <summary>
		/// Is needed to force refresh of rendering for all handbook related
		/// elements, because the default state that the handbook uses is basically
		/// empty and doesn't contain any UI (using Mecanim).
		/// </summary>
		[SerializeField]
		private AnimationClip hideClip;

		[Header("[ Animations Setup ]")]
		[SerializeField]
		private RectTransform pinnedRecipeShownRectTransformSetup;

		[SerializeField]
		private RectTransform pinnedRecipeHiddenRectTransformSetup;

		[SerializeField]
		private RectTransform recipePinnedShowHideHintsRectTransformSetup;

		[SerializeField]
		private RectTransform recipeUnpinnedShowHideHintsRectTransformSetup;

		[SerializeField]
		private float pinnedRecipeAnimationSeconds;

		[SerializeField]
		private float hintsAnimationSeconds;

		#endregion

		#region Private Fields

		private readonly int defaultStateHash = Animator.StringToHash("Empty");

		private Tween currentPinnedRecipeTween;
		private Tween currentHintsTween;

		private Coroutine showHideCoroutine;

		#endregion

		#region Properties

		/// <summary>
		/// True from the moment a show or hide starts until its coroutine clears the field on
		/// completion.
		/// </summary>
		public bool AnyAnimationInProgress => this.showHideCoroutine != null;

		#endregion

		#region Methods

		/// <summary>
		/// Samples the hide clip at its final time, which poses the object in the hidden end state
		/// without running the Animator.
		/// </summary>
		public void HideHandbookImmediate()
		{
			this.hideClip.SampleAnimation(this.gameObject, this.hideClip.length);
		}

		public void HidePinnedRecipeImmediate()
		{
			this.currentPinnedRecipeTween?.Kill();

			this.pinnedRecipeRectTransform.anchoredPosition = this.pinnedRecipeHiddenRectTransformSetup.anchoredPosition;

			this.showHideHintsRectTransform.anchoredPosition = recipeUnpinnedShowHideHintsRectTransformSetup.anchoredPosition;
		}

		public void PlayShowHandbook(Action finished)
		{
			PlayHandbookAnimation("ShowHandbook", finished);
		}

		public void PlayHideHandbook(Action finished)
		{
			PlayHandbookAnimation("HideHandbook", finished);
		}

		/// <summary>
		/// If a run is stopped here, its finished callback never fires and its raycast and
		/// interactable changes stay as set until the new run finishes.
		/// </summary>
		private void PlayHandbookAnimation(string animatorStateName, Action finished)
		{
			if (this.showHideCoroutine != null)
			{
				Game.Coroutines.StopCoroutine(this.showHideCoroutine);
			}

			// Started on Game.Coroutines and not on this component, so the coroutine is hosted by
			// another object.
			this.showHideCoroutine = Game.Coroutines.StartCoroutine(PlayHandbookAnimationCoroutine(animatorStateName, finished));
		}

		private IEnumerator PlayHandbookAnimationCoroutine(string animatorStateName, Action finished)
		{
			// to let the client code set necessary fields
			yield return null;

			this.animator.enabled = true;

			// While the animation plays, the hint fader blocks raycasts and the header cannot be
			// interacted with.
			this.hintsFader.blocksRaycasts = true;
			this.headerCanvasGroup.interactable = false;

			this.animator.Play(animatorStateName);

			// it takes a couple of frames until animator state machine is updated, so we need to wait
			// otherwise animation would fail without even playing
			while (!this.animator.GetCurrentAnimatorStateInfo(0).IsName(animatorStateName))
			{
				yield return null;
			}

			// normalizedTime runs from 0 to 1 over one loop of the state, so this waits until 99
			// percent of the clip has played.
			while (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
			{
				yield return null;
			}

			// Disabling the Animator stops it from evaluating, which leaves the final pose in
			// place until the next Play.
			this.animator.enabled = false;
			this.showHideCoroutine = null;

			this.hintsFader.blocksRaycasts = false;
			this.headerCanvasGroup.interactable = true;

			finished?.Invoke();
		}

		public void PlayShowPinnedRecipe(Action finished)
		{
			this.currentPinnedRecipeTween?.Kill();

			// The hints move to their pinned layout at once while the panel slides in; on hide
			// they move back only after the slide finishes.
			this.showHideHintsRectTransform.anchoredPosition = recipePinnedShowHideHintsRectTransformSetup.anchoredPosition;

			this.currentPinnedRecipeTween = this.pinnedRecipeRectTransform.DOAnchorPos(
				this.pinnedRecipeShownRectTransformSetup.anchoredPosition,
				this.pinnedRecipeAnimationSeconds)
				.OnComplete(() => { finished?.Invoke(); });
		}

		public void PlayHidePinnedRecipe(Action finished)
		{
			this.currentPinnedRecipeTween?.Kill();

			this.currentPinnedRecipeTween = this.pinnedRecipeRectTransform.DOAnchorPos(
				this.pinnedRecipeHiddenRectTransformSetup.anchoredPosition,
				this.pinnedRecipeAnimationSeconds)
				.OnComplete(() =>
				{
					this.showHideHintsRectTransform.anchoredPosition = recipeUnpinnedShowHideHintsRectTransformSetup.anchoredPosition;
					finished?.Invoke();
				});
		}

		public void PlayShowHints()
		{
			this.currentHintsTween?.Kill();
			// Fades the hint group's alpha toward 1 over hintsAnimationSeconds, replacing any fade
			// still running.
			this.currentHintsTween = this.hintsFader.DOFade(1f, this.hintsAnimationSeconds);
		}

		public void PlayHideHints()
		{
			this.currentHintsTween?.Kill();
			this.currentHintsTween = this.hintsFader.DOFade(0f, this.hintsAnimationSeconds);
		}

		public void ShowHintsImmediate()
		{
			this.currentHintsTween?.Kill();
			this.hintsFader.alpha = 1f;
		}

		public void HideHintsImmediate()
		{
			this.currentHintsTween?.Kill();
			this.hintsFader.alpha = 0f;
		}

		#endregion
	}
}
