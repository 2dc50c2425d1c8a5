using System.Collections;
using Recipes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI
{
	/// <summary>
	/// Shows what one dish or one day did to the player's fame: the fame and cooking point changes
	/// as text, and the progress bar to the next fame level filling from the old fame to the new
	/// one. Time is real time, as the windows that use it pause the game.
	/// </summary>
	public class GUIFameSummary : MonoBehaviour
	{
		public class Args
		{
			public int fameDelta;
			public int pointsDelta;
			public int previousFame;
		}

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private TMP_Text fameDeltaText;

		[SerializeField]
		private TMP_Text pointsDeltaText;

		[SerializeField]
		private Image fameProgressBar;

		[SerializeField]
		private TMP_Text fameProgressText;

		[SerializeField]
		private float fadeTime = 0.2f;

		[SerializeField]
		private float fillTime = 0.5f;

		public void Reset()
		{
			SetTexts(0, 0);
			if (fameProgressBar != null)
			{
				fameProgressBar.fillAmount = 0f;
			}
		}

		public void HideImmediate()
		{
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 0f;
			}
		}

		/// <summary>
		/// The fame delta of the dish is already counted in the player's fame, so the old fame is
		/// the current one less the delta.
		/// </summary>
		public Coroutine Show(RecipeScoreData rh)
		{
			var args = new Args()
			{
				fameDelta = rh.fameDelta,
				pointsDelta = rh.expDelta,
				previousFame = PlayerStats.Me.fame - rh.fameDelta
			};
			return StartCoroutine(ShowFame(args, 0f));
		}

		public IEnumerator ShowFame(Args args, float delay)
		{
			gameObject.SetActive(true);
			if (delay > 0f)
			{
				yield return new WaitForSecondsRealtime(delay);
			}

			SetTexts(args.fameDelta, args.pointsDelta);

			float time = 0f;
			float startAlpha = canvasGroup != null ? canvasGroup.alpha : 1f;
			while (time < fadeTime)
			{
				time += Time.unscaledDeltaTime;
				if (canvasGroup != null)
				{
					canvasGroup.alpha = Mathf.Lerp(startAlpha, 1f, time / fadeTime);
				}
				yield return null;
			}
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 1f;
			}

			int newFame = args.previousFame + args.fameDelta;
			int level = Constants.Me.GetFameLevelNumber(newFame);
			float from = Mathf.Clamp01(PlayerStats.Me.GetNextFameLevelProgress(args.previousFame, level));
			float to = Mathf.Clamp01(PlayerStats.Me.GetNextFameLevelProgress(newFame, level));
			if (fameProgressText != null)
			{
				fameProgressText.text = PlayerStats.Me.GetNextFameLevelProgressString(newFame, level);
			}

			time = 0f;
			while (time < fillTime)
			{
				time += Time.unscaledDeltaTime;
				if (fameProgressBar != null)
				{
					fameProgressBar.fillAmount = Mathf.Lerp(from, to, time / fillTime);
				}
				yield return null;
			}
			if (fameProgressBar != null)
			{
				fameProgressBar.fillAmount = to;
			}
		}

		private void SetTexts(int fameDelta, int pointsDelta)
		{
			if (fameDeltaText != null)
			{
				fameDeltaText.text = (fameDelta > 0 ? "+" : string.Empty) + fameDelta;
			}
			if (pointsDeltaText != null)
			{
				pointsDeltaText.text = (pointsDelta > 0 ? "+" : string.Empty) + pointsDelta;
			}
		}
	}
}
