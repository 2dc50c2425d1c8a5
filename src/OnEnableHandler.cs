using UnityEngine;
using UnityEngine.Events;

// Token: 0x0200007F RID: 127
public class OnEnableHandler : MonoBehaviour
{
	// Token: 0x06000233 RID: 563 RVA: 0x000164AB File Offset: 0x000146AB
	private void OnEnable()
	{
		// Fires every time the object becomes active, not only the first time.
		onEnable.Invoke();
	}

	// Token: 0x06000234 RID: 564 RVA: 0x000164B8 File Offset: 0x000146B8
	private void OnDisable()
	{
		onDisable.Invoke();
	}

	// Token: 0x04000335 RID: 821
	public UnityEvent onEnable;

	// Token: 0x04000336 RID: 822
	public UnityEvent onDisable;
}
