/*
 * Extends the Unity Button so other code can veto visual state changes and hear about pointer and
 * selection events. DoStateTransition asks StateTransitionPredicate before passing a state to the
 * base class, and ForceStateTransition goes through the same gate. Each pointer and select handler
 * runs the base behaviour first and then raises its event; the pointer handlers raise a fixed
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using UnityEngine.EventSystems;


namespace CS.GUI
{
	public class CustomHighlightButton : Button
	{
		public event Action<ButtonSelectionState> SelectionStateChanged;
		/// <summary>
		/// With several subscribers, invoking this Func event returns only the last subscriber's
		/// answer, so only that one decides.
		/// </summary>
		public event Func<ButtonSelectionState, bool> StateTransitionPredicate;

		public ButtonSelectionState SelectionState => (ButtonSelectionState)base.currentSelectionState;


		public event Action<BaseEventData> OnSelectEvent;
		public event Action<BaseEventData> OnDeselectEvent;


		protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
		{
			// The cast between the two enums maps by underlying integer value.
			ButtonSelectionState newSelectionState = (ButtonSelectionState)state;

			if (StateTransitionPredicate != null)
			{
				bool canChangeState = StateTransitionPredicate.Invoke(newSelectionState);

				if (canChangeState)
				{
					base.DoStateTransition(state, instant);
				}
			}
			else
			{
				base.DoStateTransition(state, instant);
			}
		}

		public void ForceStateTransition(ButtonSelectionState newState, bool instant)
		{
			// Not a bypass: a subscribed predicate that returns false blocks this transition as
			// well.
			this.DoStateTransition((Selectable.SelectionState)newState, instant);
		}

		public void SetTargetGraphicsSprite(Sprite newSprite, bool isEnabled = true)
		{
			// Does nothing unless the target graphic is an Image; enabled is only written when it
			// differs.
			if (!(this.targetGraphic is Image graphicImage))
			{
				return;
			}

			graphicImage.sprite = newSprite;

			if (graphicImage.enabled != isEnabled)
			{
				graphicImage.enabled = isEnabled;
			}
		}

		public void SetTargetGraphicsEnabled(bool newState)
		{
			if (this.targetGraphic == null || !(this.targetGraphic is Image graphicImage))
			{
				return;
			}

			graphicImage.enabled = newState;
		}

		#region PointerHandling

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);

			// Reports the state this pointer event implies, even when the predicate refused the
			// visual change.
			this.SelectionStateChanged?.Invoke(ButtonSelectionState.Highlighted);
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			this.SelectionStateChanged?.Invoke(ButtonSelectionState.Pressed);
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);

			this.SelectionStateChanged?.Invoke(ButtonSelectionState.Normal);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);

			this.OnSelectEvent?.Invoke(eventData);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			base.OnDeselect(eventData);

			this.OnDeselectEvent?.Invoke(eventData);
		}

		#endregion
	}
}
