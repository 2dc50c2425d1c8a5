/*
 * Invokes onMiddle when a middle-button click reaches this object through the EventSystem; other
 * buttons are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MiddleClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Middle)
		{
			onMiddle.Invoke();
		}
	}

	public UnityEvent onMiddle;
}
