/*
 * Shows an end-of-day overlay that fades queued messages in and out one after another. Awake
 * gathers the example-hint keys from the localization dictionary. ShowDayEnd queues optional
 * random hints plus the closing hint and starts Showcommunicates. That coroutine shows the head of
 * the list, fades the group up over 2 seconds and back down over 2, then removes that entry.
 * IsShowing stays true until the list is empty.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using LanleTix;
using WI;

namespace CS.GUI
{
	public class DayendFader : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedText dayText;
		[SerializeField] private bool showExampleTexts;
		[SerializeField] private CanvasGroup group;

		private string dayendHint = "DAYEND_HINTEND";
		private List<string> hints = new List<string>();
		private List<string> communicates = new List<string>();
		private Coroutine showing;

		private void Awake()
		{
			Regex hintRegex = new Regex("DAYEND_HINTEXAMPLE_[0-9]*$");
			foreach (var entry in Localization.BaseDictionary)
			{
				if (hintRegex.IsMatch(entry.Key))
				{
					if (!hints.Contains(entry.Key))
					{
						hints.Add(entry.Key);
					}
				}
			}
		}

		public bool IsShowing
		{
			get { return showing != null; }
		}

		public void QueueEndDayCommunicate(string messege)
		{
			// Falls back to the raw string when localization yields null or empty.
			string finalText = Localization.Get(messege);
			if (!string.IsNullOrEmpty(finalText))
			{
				communicates.Add(finalText);
			}
			else
			{
				communicates.Add(messege);
			}
		}

		private IEnumerator Showcommunicates()
		{
			yield return null;
			bool communicateBeingShown = false;
			while (communicates.Count > 0)
			{
				if (!communicateBeingShown)
				{
					if (communicates.Count > 0)
					{
						dayText.text = communicates[0];
						if (communicates.Count == 1)
						{
							// Only the final message gets [X] replaced by the next day number,
							// e.g. DayNum 4 gives 5.
							dayText.text = dayText.text.Replace("[X]", (PlayerStats.Me.DayNum + 1).ToString());
						}
						communicateBeingShown = true;

						group.DOFade(1, 2).OnComplete(() =>
						{
							group.DOFade(0, 2).OnComplete(() =>
							{
								communicates.RemoveAt(0);
								communicateBeingShown = false;
							});
						});
					}
				}

				yield return null;
			}
			showing = null;
			communicates.Clear();
		}

		public void ShowDayEnd()
		{
			group.alpha = 0;
			gameObject.SetActive(true);
			if (showExampleTexts)
			{
				// Adds one hint per 0.26 step: v = 0.6 passes at 0.6, 0.34 and 0.08, so three
				// hints. The count runs from zero to four.
				for (float v = Random.value; v > 0; v -= 0.26f)
				{
					communicates.Add(hints.RandomElement());
				}
				communicates.Add("DAYEND_HINT_0");
			}
			communicates.Add(dayendHint);

			showing = StartCoroutine(Showcommunicates());
		}

		public void HideDayEnd()
		{
			this.gameObject.SetActive(false);
		}
	}
}
