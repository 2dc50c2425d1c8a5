using UnityEngine;
using UnityEngine.EventSystems;

public class GUIDragHandler : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	public void OnDrag(PointerEventData eventData)
	{
		Vector3 position = base.transform.position;
		// The pointer delta is in screen pixels, so this assumes the canvas maps world positions
		// to screen pixels.
		position += new Vector3(eventData.delta.x, eventData.delta.y);
		// The position is kept inside the screen minus the margins on each side.
		if (position.x < (float)this.margins.left)
		{
			position.x = (float)this.margins.left;
		}
		if (position.x > (float)(Screen.width - this.margins.right))
		{
			position.x = (float)(Screen.width - this.margins.right);
		}
		if (position.y < (float)this.margins.bottom)
		{
			position.y = (float)this.margins.bottom;
		}
		if (position.y > (float)(Screen.height - this.margins.top))
		{
			position.y = (float)(Screen.height - this.margins.top);
		}
		base.transform.position = position;
	}

	public RectOffset margins;
}
