/*
 * A yes/no participation window. Opening it adds click listeners that report the choice through
 * OnParticipateDecision and then close the window. Closing removes every listener, so reopening
 * the window does not stack handlers.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
	public class GUIPizzaCustomMenuParticipationView : GUIGenericWindow
	{
		public Action<bool> OnParticipateDecision;

		[SerializeField] private Button acceptParticipationButton;
		[SerializeField] private Button rejectParticipationButton;
		[SerializeField] private CanvasGroup parentCanvasGroup;

		protected override bool ShouldHideCursorForJoystick => true;

		public override void OpenWindow()
		{
			acceptParticipationButton.onClick.AddListener(() =>
			{
				// Clicks are ignored until the parent canvas group is fully opaque. For example, a
				// click at alpha 0.5 does nothing.
				if (parentCanvasGroup.alpha < 1.0f) return;

				OnParticipateDecision?.Invoke(true);
				CloseWindow();
			});
			rejectParticipationButton.onClick.AddListener(() =>
			{
				if (parentCanvasGroup.alpha < 1.0f) return;
				OnParticipateDecision?.Invoke(false);
				CloseWindow();
			}); 
			base.OpenWindow();
		}

		public override void CloseWindow()
		{
			acceptParticipationButton.onClick.RemoveAllListeners();
			rejectParticipationButton.onClick.RemoveAllListeners();
			base.CloseWindow();
		}
	}
}
