/*
 * Forwards the drag and scroll events received on this object to the assigned ScrollRect, so that
 * input over this object moves that scroll view as if it had been aimed at it directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesScrollRectEventsRepeater : MonoBehaviour, 
		IInitializePotentialDragHandler, 
		IBeginDragHandler, 
		IEndDragHandler, 
		IDragHandler,
		IScrollHandler
	{
		/// <summary>
		/// This must be assigned, because every handler calls into it without a null check.
		/// </summary>
		[SerializeField] private ScrollRect scrollRectToRepeatEvents;

		public void OnInitializePotentialDrag(PointerEventData eventData)
		{
			scrollRectToRepeatEvents.OnInitializePotentialDrag(eventData);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			scrollRectToRepeatEvents.OnBeginDrag(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			scrollRectToRepeatEvents.OnEndDrag(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			scrollRectToRepeatEvents.OnDrag(eventData);
		}

		public void OnScroll(PointerEventData eventData)
		{
			scrollRectToRepeatEvents.OnScroll(eventData);
		}
	}
}
