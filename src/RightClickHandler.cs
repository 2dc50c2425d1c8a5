using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class RightClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		// Only the right button raises onRight.
		if (eventData.button == PointerEventData.InputButton.Right)
		{
			onRight.Invoke();
		}
	}

	public UnityEvent onRight;
}
