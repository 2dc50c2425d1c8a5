using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

// Token: 0x02000078 RID: 120
public class MiddleClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	// Token: 0x0600021F RID: 543 RVA: 0x00015078 File Offset: 0x00013278
	public void OnPointerClick(PointerEventData eventData)
	{
		// Only the middle button fires; left and right clicks pass through with no effect.
		if (eventData.button == PointerEventData.InputButton.Middle)
		{
			onMiddle.Invoke();
		}
	}

	// Token: 0x04000312 RID: 786
	public UnityEvent onMiddle;
}
