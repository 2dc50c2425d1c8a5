/*
 * Routes each pointer click to the UnityEvent matching the button: left, middle or right. Any
 * other button value does nothing. Each of the three events must be assigned, or a matching click
 * throws.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MouseClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		switch (eventData.button)
		{
		case PointerEventData.InputButton.Left:
			onLeft.Invoke();
			return;
		case PointerEventData.InputButton.Middle:
			onMiddle.Invoke();
			return;
		case PointerEventData.InputButton.Right:
			onRight.Invoke();
			return;
		default:
			return;
		}
	}

	public UnityEvent onLeft;

	public UnityEvent onRight;

	public UnityEvent onMiddle;
}
