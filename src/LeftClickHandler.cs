/*
 * Invokes onLeft when a left-button click reaches this object through the EventSystem; other
 * buttons are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LeftClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			onLeft.Invoke();
		}
	}

	public UnityEvent onLeft;
}
