/*
 * Singleton intercom banner that shows one localized message at a time for a set duration, counted
 * in unscaled time. Requests that arrive while a message is showing are queued. A coroutine
 * started in Init shows the oldest queued message once the notice is free, checking every frame
 * while the game is playing. ShowRoutine sets IsShowingMessage and fires the Exit triggers when
 * time runs out, but only SetHidden clears the flag and hides the root.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

using LanleTix;

public class PizzaIntercomNotice : TemporalSingleton<PizzaIntercomNotice>
{
	[SerializeField] Animator root;
	[SerializeField] Animator avatar;
	[SerializeField] AutoLocalizedTextMeshProUGUI noticeLabel;

	public bool IsShowingMessage { get; private set; } = false;
	public string CurrentMessageLocalizationKey { get; private set; }

	List<(string messageLocID, float duration)> queuedMessages = new List<(string, float)>();


	public void ShowMessage(string messageLocID, float duration)
	{
		// Queued messages keep their arrival order, and CurrentMessageLocalizationKey changes only
		// when one is actually shown.
		if(IsShowingMessage)
		{
			queuedMessages.Add((messageLocID, duration));
			return;
		}

		CurrentMessageLocalizationKey = messageLocID;

		// Runs on the shared Game.Coroutines runner, not on this component.
		Game.Coroutines.StartCoroutine(ShowRoutine(messageLocID, duration));
	}


	protected override void Init()
	{
		base.Init();

		root.gameObject.SetActive(false);

		Game.Coroutines.StartCoroutine(UpdateRoutine());
	}

	private IEnumerator ShowRoutine(string messageLocID, float duration)
	{
		IsShowingMessage = true;

		root.gameObject.SetActive(true);
		noticeLabel.text = messageLocID;

		// Unscaled time keeps the countdown going when time scale changes. A duration of 0 or less
		// skips the wait, so the Exit triggers fire at once.
		for (float timeLeft = duration; timeLeft > 0f; timeLeft -= Time.unscaledDeltaTime)
		{
			yield return null;
		}

		// start exit animations
		root.SetTrigger("Exit");
		avatar.SetTrigger("Exit");
	}

	private IEnumerator UpdateRoutine()
	{
		// Once IsPlaying turns false the loop ends, and queued messages are no longer shown.
		while (GameManager.Me.IsPlaying)
		{
			if(!IsShowingMessage && queuedMessages.Count > 0)
			{
				ShowMessage(queuedMessages[0].Item1, queuedMessages[0].Item2);
				// The entry is removed only after ShowMessage, which started it because the flag
				// was false and so did not queue it again.
				queuedMessages.RemoveAt(0);
			}

			yield return null;
		}
	}

	void SetHidden()
	{
		IsShowingMessage = false;
		CurrentMessageLocalizationKey = string.Empty;
		root.gameObject.SetActive(false);
	}
}
