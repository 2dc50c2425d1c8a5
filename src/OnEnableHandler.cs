/*
 * Raises the assigned onEnable and onDisable UnityEvents whenever this component is enabled or
 * disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnEnableHandler : MonoBehaviour
{
	private void OnEnable()
	{
		onEnable.Invoke();
	}

	private void OnDisable()
	{
		onDisable.Invoke();
	}

	public UnityEvent onEnable;

	public UnityEvent onDisable;
}
