/*
 * Shows or hides a panel by toggling its active state; subclasses may override either method.
 */
using UnityEngine;

public class UIContentPanelWrapper : MonoBehaviour
{
	public virtual void Show()
	{
		base.gameObject.SetActive(value: true);
	}

	public virtual void Hide()
	{
		base.gameObject.SetActive(value: false);
	}
}
