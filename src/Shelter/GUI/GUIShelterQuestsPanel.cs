/*
 * Each frame after the base update, slides a minimized presentation toward its visible anchor
 * while the panel is inactive and minimized, and toward its hidden anchor otherwise. The minimize
 * hint shows while the panel is active and the maximize hint while it is inactive.
 */
using CS.Quests;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
	public class GUIShelterQuestsPanel : QuestsPanel
	{
		[SerializeField]
		private GameObject minimizeHintGameObject;
		[SerializeField]
		private GameObject maximizeHintGameObject;
		[SerializeField]
		private float minimizedPresentationAnimationSpeed = 3f;
		[SerializeField]
		private RectTransform minimizedPresentationRectTransform;
		[SerializeField]
		private RectTransform minimizedPresentationVisiblePosition;
		[SerializeField]
		private RectTransform minimizedPresentationInvisiblePosition;

		protected override void Update()
		{
			base.Update();
			if (!Active)
			{
				if (IsPanelMinimized())
				{
					MoveMinimizedPresentationToVisible();
				}
				else
				{
					MoveMinimizedPresentationToInvisible();
				}
			}
			else
			{
				MoveMinimizedPresentationToInvisible();
			}

			minimizeHintGameObject.SetActiveWithNullCheck(Active);
			maximizeHintGameObject.SetActiveWithNullCheck(!Active);
		}

		private void MoveMinimizedPresentationToVisible()
		{
			// Lerping by unscaled delta time times speed keeps easing even when time scale is
			// zero. For example, at speed 3 with 0.02 s frames each step covers 6% of the
			// remaining distance, so the motion slows near the target and never quite reaches it.
			minimizedPresentationRectTransform.anchoredPosition = Vector2.Lerp(minimizedPresentationRectTransform.anchoredPosition, minimizedPresentationVisiblePosition.anchoredPosition, Time.unscaledDeltaTime * minimizedPresentationAnimationSpeed);
		}

		private void MoveMinimizedPresentationToInvisible()
		{
			minimizedPresentationRectTransform.anchoredPosition = Vector2.Lerp(minimizedPresentationRectTransform.anchoredPosition, minimizedPresentationInvisiblePosition.anchoredPosition, Time.unscaledDeltaTime * minimizedPresentationAnimationSpeed);
		}
	}
}
