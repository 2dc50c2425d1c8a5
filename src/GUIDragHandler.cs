/*
 * Drags this element by the pointer's delta and clamps it to the screen inset by margins. It
 * compares transform.position with Screen pixels, so it expects pixel-space positions. For
 * example, with a left margin of 20, x = 10 becomes 20.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIDragHandler : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	public void OnDrag(PointerEventData eventData)
	{
		Vector3 position = base.transform.position;
		position += new Vector3(eventData.delta.x, eventData.delta.y);
		if (position.x < this.margins.left)
		{
			position.x = this.margins.left;
		}
		if (position.x > Screen.width - this.margins.right)
		{
			position.x = Screen.width - this.margins.right;
		}
		if (position.y < this.margins.bottom)
		{
			position.y = this.margins.bottom;
		}
		if (position.y > Screen.height - this.margins.top)
		{
			position.y = Screen.height - this.margins.top;
		}
		base.transform.position = position;
	}

	public RectOffset margins;
}
