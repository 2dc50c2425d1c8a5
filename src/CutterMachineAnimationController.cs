/*
 * Drives the cutter machine's cap animator between open and closed, keeping one pending callback
 * per direction. TryLiftTopBase and TryLowerTopBase fire the animator trigger and set isOpened
 * right away, but their callback waits until OnLiftComplete or OnLowerComplete is called from
 * outside. If the cap is already in the requested state, the completion runs at once. The open
 * sound plays when lifting starts and the close sound when lowering completes.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class CutterMachineAnimationController : MonoBehaviour
{
	[SerializeField]
	private Animator cutterMachineCapAnimator;

	[SerializeField]
	private string openSound;

	[SerializeField]
	private string closeSound;

	[SerializeField]
	private Collider lidCollider;

	private const string openAnimationTriggerName = "OpenAnimationTrigger";

	private const string closeAnimationTriggerName = "CloseAnimationTrigger";

	private Action cutterMachineLiftCallback;

	private Action cutterMachineLowerCallback;

	private bool isOpened;

	public bool IsOpened => isOpened;

	public void TryLiftTopBase(Action callback)
	{
		// While a lift is still waiting for completion, further requests return and their
		// callbacks are dropped; the same holds for lowering.
		if (cutterMachineLiftCallback != null)
		{
			return;
		}
		if (callback != null)
		{
			cutterMachineLiftCallback = callback;
		}
		if (isOpened)
		{
			OnLiftComplete();
			return;
		}
		cutterMachineCapAnimator.SetTrigger(openAnimationTriggerName);
		MasterAudio.PlaySound3DAtTransformAndForget(openSound, base.transform);
		isOpened = true;
	}

	public void OnLiftComplete()
	{
		cutterMachineLiftCallback?.Invoke();
		cutterMachineLiftCallback = null;
		// After every lift completion the lid collider is switched off, and a delayed coroutine
		// switches it back on 2 seconds later.
		if (lidCollider != null)
		{
			lidCollider.enabled = false;
			Game.Coroutines.StartWaitForSeconds(delegate
			{
				lidCollider.enabled = true;
			}, 2f);
		}
	}

	public void TryLowerTopBase(Action callback)
	{
		if (cutterMachineLowerCallback != null)
		{
			return;
		}
		if (callback != null)
		{
			cutterMachineLowerCallback = callback;
		}
		if (!IsOpened)
		{
			OnLowerComplete();
			return;
		}
		cutterMachineCapAnimator.SetTrigger(closeAnimationTriggerName);
		isOpened = false;
	}

	public void OnLowerComplete()
	{
		cutterMachineLowerCallback?.Invoke();
		cutterMachineLowerCallback = null;
		MasterAudio.PlaySound3DAtTransformAndForget(closeSound, base.transform);
	}
}
