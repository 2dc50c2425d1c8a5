/*
 * Tweens a RectTransform between two stored poses, each a local position and scale. Each instance
 * keeps at most one sequence, and a new Animate call kills the one that is running. The Set
 * methods capture poses, and the Reset methods snap to them without animating.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace CS.GUI
{
	[Serializable]
	public class SimpleUITweenAnimation
	{
		public float AnimationTime => animationTime;

		[SerializeField] private float animationTime;
		[SerializeField] private RectTransformData start;
		[SerializeField] private RectTransformData end;
		private Sequence animation = null;

		private void Animate(RectTransform targetTransform, bool toStart, Action onStart = null, Action onComplete = null)
		{
			onStart?.Invoke();

			// If a sequence is running and its total duration is shorter than animationTime, the
			// new tween takes the remainder. With animationTime 0.5 and a 0.3 sequence it runs for
			// 0.2.
			float time = animationTime;
			if (animation != null)
			{
				if (animation.Duration(true) < animationTime)
				{
					time = animationTime - animation.Duration(true);
				}
				animation.Kill();
			}

			animation = DOTween.Sequence();
			animation.Join(targetTransform.DOLocalMove(toStart ? start.localPosition : end.localPosition, time));
			animation.Join(targetTransform.DOScale(toStart ? start.localScale : end.localScale, time));
			// Clearing the field on completion lets the next call run for the full animationTime.
			animation.OnComplete(() =>
			{
				onComplete?.Invoke();
				animation = null;
			});
			animation.Play();
		}

		public void AnimateToEnd(RectTransform targetTransform, Action onStart = null, Action onComplete = null)
		{
			Animate(targetTransform, false, onStart, onComplete);
		}

		public void AnimateToStart(RectTransform targetTransform, Action onStart = null, Action onComplete = null)
		{
			Animate(targetTransform, true, onStart, onComplete);
		}

		public void SetStart(RectTransform transform)
		{
			start.localPosition = transform.localPosition;
			start.localScale = transform.localScale;
		}
		public void SetEnd(RectTransform transform)
		{
			end.localPosition = transform.localPosition;
			end.localScale = transform.localScale;
		}

		public void ResetToStart(RectTransform targetTransform)
		{
			targetTransform.localPosition = start.localPosition;
			targetTransform.localScale = start.localScale;
		}
		public void ResetToEnd(RectTransform targetTransform)
		{
			targetTransform.localPosition = end.localPosition;
			targetTransform.localScale = end.localScale;
		}
	}
}
