/*
 * Shows a now-playing panel with station, title and author, faded in and out through a
 * CanvasGroup. Each Show fills the texts, increments the shared id and starts FadeInAndOut with
 * it. An older fade stops once the id has moved on, so only the latest Show drives the alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUINowPlaying : MonoBehaviour
{
	[SerializeField]
	private Text stationText;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text authorText;

	[SerializeField]
	private CanvasGroup canvasGroup;

	private uint currentAlphingID;

	public void Hide()
	{
		canvasGroup.alpha = 0f;
		StopAllCoroutines();
	}

	public virtual void Show(string station, string title, string author)
	{
		stationText.text = Localization.Get("radio_nowplaying") + " " + station;
		titleText.text = title;
		// A null author leaves a single space in the author text. When the localized "by" word is
		// empty, the author name is shown alone.
		if (author != null)
		{
			string text = Localization.Get("by");
			if (text.Length > 0)
			{
				authorText.text = text + " " + author;
			}
			else
			{
				authorText.text = author;
			}
		}
		else
		{
			authorText.text = " ";
		}
		currentAlphingID++;
		StartCoroutine(FadeInAndOut(currentAlphingID));
	}

	private IEnumerator FadeInAndOut(uint id)
	{
		float timePassed = 0f;
		float showingTime = 0.2f;
		float stableTime = 3f;
		float vanishingTime = 0.6f;
		// The fade totals 3.8 s: 0.2 s fading in, 3 s fully visible and 0.6 s fading out.
		float totalTime = showingTime + stableTime + vanishingTime;
		while (currentAlphingID == id && timePassed < totalTime)
		{
			timePassed += Time.unscaledDeltaTime;
			if (timePassed < showingTime)
			{
				canvasGroup.alpha = timePassed / showingTime;
			}
			else if (timePassed < showingTime + stableTime)
			{
				canvasGroup.alpha = 1f;
			}
			else if (timePassed < totalTime)
			{
				// For example, at 3.5 s the fade-out has run 0.3 s, so alpha = (0.6 - 0.3) / 0.6 =
				// 0.5.
				canvasGroup.alpha = (vanishingTime - (timePassed - showingTime - stableTime)) / vanishingTime;
			}
			yield return null;
		}
		// Only the fade that still owns the id zeroes the alpha; a superseded fade leaves the
		// alpha to the newer one.
		if (currentAlphingID == id)
		{
			canvasGroup.alpha = 0f;
		}
	}
}
