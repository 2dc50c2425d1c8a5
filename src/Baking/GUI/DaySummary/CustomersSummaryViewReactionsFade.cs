/*
 * Alternates emphasis between a quality label and a decorations label by text color, using the
 * same up-and-down timer as the row items; each time the timer falls below zero the emphasized
 * label swaps. The emphasized label is lerped from faded to selected by timer times fadeSpeed,
 * which Color.Lerp clamps to 0 to 1, while the other label stays faded. The timer starts at zero,
 * so quality is emphasized first.
 */
using TMPro;
using UnityEngine;

namespace Baking.GUI.DaySummary
{
	public class CustomersSummaryViewReactionsFade : MonoBehaviour
	{
		[SerializeField]
		private float timeBetweenFade = 4f;
		
		[SerializeField]
		private float fadeSpeed = 2f;

		[SerializeField]
		private TextMeshProUGUI quality;
		
		[SerializeField]
		private TextMeshProUGUI decorations;
		
		[SerializeField]
		private Color faded;
		
		[SerializeField]
		private Color selected;

		private float timer;
		private bool isShowDecorationPhase = false;
		private int timerMultipler = 1;

		private void Update()
		{
			ProcessReactionFade();
		}

		private void ProcessReactionFade()
		{
			ProcessTimer();

			if (isShowDecorationPhase)
			{
				decorations.color = Color.Lerp(faded, selected, timer * fadeSpeed);
				quality.color = faded;
			}
			else
			{
				quality.color = Color.Lerp(faded, selected, timer * fadeSpeed);
				decorations.color = faded;
			}
		}

		private void ProcessTimer()
		{
			timer += Time.deltaTime * timerMultipler;

			if (timer < 0 && timerMultipler == -1)
			{
				timerMultipler = 1;
				isShowDecorationPhase = !isShowDecorationPhase;
			}

			if (timer > timeBetweenFade / 2 && timerMultipler == 1)
			{
				timerMultipler = -1;
			}
		}
	}
}
