using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

// Token: 0x02000071 RID: 113
public class LeftClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	// Token: 0x06000212 RID: 530 RVA: 0x000147D6 File Offset: 0x000129D6
	public void OnPointerClick(PointerEventData eventData)
	{
		// Other buttons are ignored, so middle and right clicks on this object do nothing here.
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			onLeft.Invoke();
		}
	}

	// Token: 0x040002E3 RID: 739
	public UnityEvent onLeft;
}
