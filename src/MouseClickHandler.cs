using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

// Token: 0x0200007E RID: 126
public class MouseClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	// Token: 0x06000230 RID: 560 RVA: 0x00016454 File Offset: 0x00014654
	public void OnPointerClick(PointerEventData eventData)
	{
		// Each button maps to its own event, and any other button value is ignored.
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

	// Token: 0x04000331 RID: 817
	public UnityEvent onLeft;

	// Token: 0x04000332 RID: 818
	public UnityEvent onRight;

	// Token: 0x04000333 RID: 819
	public UnityEvent onMiddle;
}
