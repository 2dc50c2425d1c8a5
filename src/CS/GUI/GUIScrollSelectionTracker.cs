/*
 * Follows EventSystem selection within a list of indexed elements whenever the current controller
 * is not a mouse. Init must succeed first. When the selected object belongs to an element with a
 * new index, the scrollbar glides toward that index and the callback fires. When selection is
 * lost, the first element is reselected, subject to RetakeControlCondition.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIScrollSelectionTracker<T> : MonoBehaviour where T : IndexedGameObject
	{
		private int previousSelectedIndex = -1;
		private ulong currentScrollInterpolationID;
		[SerializeField] private Scrollbar Scroll;
		private System.Func<List<T>> ElementsGetter;
		private System.Action<T> NewSelectionAction;
		public bool RetakeControl = false;
		public System.Func<bool> RetakeControlCondition = null;

		private bool initialized;

		public bool Init(System.Func<List<T>> elementsGetter, System.Action<T> newSelectionAction, Scrollbar scroll)
		{
			ElementsGetter = elementsGetter;
			NewSelectionAction = newSelectionAction;
			Scroll = scroll;
			if(ElementsGetter != null && Scroll != null)
			{
				initialized = true;
			}
			return initialized;
		}

		private void Update()
		{
			if(!initialized || Game.Input.CurrentControllerType == Rewired.ControllerType.Mouse)
			{
				return;
			}

			var selected = EventSystem.current.currentSelectedGameObject;
			// GetComponentInParent lets a selectable child inside an element count as selecting
			// that element.
			var currentlySelected = selected ? selected.GetComponentInParent<T>() : null;

			if(currentlySelected && currentlySelected.isActiveAndEnabled)
			{
				int trueIndex = currentlySelected.Index;
				if(previousSelectedIndex != trueIndex)
				{
					scrollToIndex(trueIndex);
					NewSelectionAction?.Invoke(currentlySelected);
				}
				previousSelectedIndex = trueIndex;
			}
			else
			{
				// if we lost selected object, refocus it
				if(ElementsGetter.Invoke().Count > 0)
				{
					// Refocusing happens when no condition is set or when the condition returns
					// true.
					if(RetakeControlCondition == null || RetakeControlCondition != null && RetakeControlCondition.Invoke())
					{
						EventSystem.current.SetSelectedGameObject(ElementsGetter.Invoke()[0].gameObject);
					}
				}
			}
		}

		public void RefreshScroll()
		{
			scrollToIndex(previousSelectedIndex);
		}

		private void scrollToIndex(int i)
		{
			var newValue = PresentationUtils.GetNormalizedPositionOnListScroll(i, ElementsGetter.Invoke().Count);
			// Incrementing the ID makes any older ScrollMove coroutine stop at its next loop
			// check, so only the newest scroll continues.
			this.StartCoroutine(ScrollMove(++currentScrollInterpolationID, newValue));
		}

		private IEnumerator ScrollMove(ulong id, float newValue)
		{
			var startScrollValue = Scroll.value;
			float progress = 0.0f;
			while(currentScrollInterpolationID == id && progress < 1.0f)
			{
				// Progress advances at 5 per unscaled second, so a scroll takes about 0.2 s.
				progress += Time.unscaledDeltaTime * 5.0f;
				if (progress > 1f)
				{
					progress = 1f;
				}
				Scroll.value = Mathf.Lerp(startScrollValue, newValue, progress);
				yield return null;
			}
		}

		public void NegatePreviousSelected()
		{
			// Resetting the index to -1 makes the next Update treat the current selection as new,
			// which scrolls again and re-invokes the callback.
			previousSelectedIndex = -1;
		}
	}
}
