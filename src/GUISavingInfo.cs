/*
 * Saving indicator that fades a CanvasGroup in and out and chains another coroutine after each
 * fade. ShowRoutine and HideRoutine start a DOTween fade, wait in real time, invoke the callback
 * and then yield the next routine. ShowHideRoutine nests Hide inside Show, giving the order: fade
 * in, shown callback, fade out, hidden callback, then nextRoutine. A static instance, set in Awake
 * or found in the scene on first access, gives access to it.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GUISavingInfo : MonoBehaviour
{
	[SerializeField]
	private float fadeDuration = 0.5f;

	[SerializeField]
	private CanvasGroup fader;

	private static GUISavingInfo me;

	public static GUISavingInfo Me
	{
		get
		{
			if (!me)
			{
				me = UnityEngine.Object.FindObjectOfType<GUISavingInfo>();
			}
			return me;
		}
	}

	public bool IsVisible { get; private set; }

	private void Awake()
	{
		me = this;
	}

	public IEnumerator ShowRoutine(IEnumerator nextRoutine, Action onEnd = null)
	{
		IsVisible = true;
		fader.DOFade(1f, fadeDuration);
		// The wait uses real time, so it runs while the time scale is zero, and it lasts 0.1 s
		// past the fade length.
		yield return new WaitForSecondsRealtime(fadeDuration + 0.1f);
		onEnd?.Invoke();
		yield return nextRoutine;
	}

	public IEnumerator HideRoutine(IEnumerator nextRoutine, Action onEnd = null)
	{
		fader.DOFade(0f, fadeDuration);
		yield return new WaitForSecondsRealtime(fadeDuration);
		// IsVisible becomes true when the fade in starts but false only after the fade out has
		// finished.
		IsVisible = false;
		onEnd?.Invoke();
		yield return nextRoutine;
	}

	public IEnumerator ShowHideRoutine(IEnumerator nextRoutine, Action shownCallback = null, Action hiddenCallback = null)
	{
		yield return ShowRoutine(HideRoutine(nextRoutine, hiddenCallback), shownCallback);
	}
}
