/*
 * Loading-screen overlay that shows a random localized hint and animates a trail of dots. Show
 * turns on the scene objects chosen for the current game state and starts the dot coroutine. Hide
 * stops every coroutine and turns those objects off. Enabling or disabling the component also
 * calls Hide. Hint keys are gathered once from the localization dictionary and reused on later
 * shows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUILoad : Singleton<GUILoad>
	{
		[SerializeField]
		private Image[] dots;

		[SerializeField]
		private AutoLocalizedText hint;

		[SerializeField]
		private List<GameObject> visibleGameObjects;

		[SerializeField]
		private List<int> basicLoadingVisibleIndexes;

		[SerializeField]
		private List<int> shelterLoadingVisibleIndexes;

		private int currentDotIndex;

		/// <summary>
		/// Set from the serialized hint in Init. Show and ShowNewHint both go through this field.
		/// </summary>
		private AutoLocalizedText Hint;

		private string lastHintId = "";

		private List<string> loadingHintsIds = new List<string>();

		private void OnEnable()
		{
			// Resets the screen on enable so a freshly enabled overlay stays hidden until Show is
			// called.
			Hide();
		}

		private void OnDisable()
		{
			Hide();
		}

		public void Show(bool showNewHint, bool hideHint = false)
		{
			SetVisibleObjectsState(state: true);
			if (showNewHint)
			{
				if (!Hint.gameObject.activeSelf)
				{
					Hint.gameObject.SetActive(value: true);
					// The keys are collected only once. The pattern is unanchored at the start, so
					// any key ending in "loading_hint_" plus digits matches, and so does
					// "loading_hint_" with no digits.
					if (loadingHintsIds.Count == 0)
					{
						Regex regex = new Regex("loading_hint_[0-9]*$");
						foreach (KeyValuePair<string, string[]> item in Localization.Dictionary)
						{
							if (regex.IsMatch(item.Key) && !loadingHintsIds.Contains(item.Key))
							{
								loadingHintsIds.Add(item.Key);
							}
						}
					}
				}
				ShowNewHint();
			}
			else if (hideHint)
			{
				Hint.gameObject.SetActive(value: false);
			}
			// AnimateDots increments before drawing, so the first frame highlights from index 3
			// (wrapped by the dot count).
			currentDotIndex = 2;
			StartCoroutine(AnimateDots());
			// The single-space placeholder that ShowNewHint writes when no hint keys exist is
			// replaced by lastHintId.
			if ((bool)hint && hint.text == " ")
			{
				hint.text = lastHintId;
			}
		}

		public void Hide()
		{
			StopAllCoroutines();
			SetVisibleObjectsState(state: false);
		}

		public void ShowNewHint()
		{
			if (!(Hint == null))
			{
				// The hint starts fully transparent and fades in over 0.5 s. The text is set to a
				// hint key picked at random.
				PresentationUtils.SetAlpha(Hint, 0f);
				Hint.DOFade(1f, 0.5f);
				if (loadingHintsIds.Count == 0)
				{
					Hint.text = " ";
				}
				else
				{
					Hint.text = loadingHintsIds.RandomElement();
				}
			}
		}

		public Image GetHighlightedDot(int indexInProcession)
		{
			if (dots.Length == 0)
			{
				return null;
			}
			// The dot index walks backwards from the current dot and wraps once. For example, with
			// 8 dots, current index 1 and procession 3: 1 - 3 = -2, and -2 + 8 = 6. The clamps
			// below then keep larger offsets inside the array.
			int dotIndex = currentDotIndex - indexInProcession;
			if (dotIndex < 0)
			{
				dotIndex += dots.Length;
			}
			if (dotIndex < 0)
			{
				dotIndex = 0;
			}
			if (dotIndex > dots.Length - 1)
			{
				dotIndex = dots.Length - 1;
			}
			return dots[dotIndex];
		}

		protected override void Init()
		{
			if (!(hint == null))
			{
				Hint = hint;
			}
		}

		private void SetVisibleObjectsState(bool state)
		{
			// Without a GameManager, no objects are toggled at all.
			if (GameManager.Me == null)
			{
				return;
			}
			GameState gameState = GameManager.Me.GameState;
			// In the two shelter states Show swaps the basic objects for the shelter ones. Every
			// other case hides the shelter objects and sets the basic ones to the requested state.
			if (state && (gameState == GameState.Shelter || gameState == GameState.ShelterSandbox))
			{
				foreach (int basicLoadingVisibleIndex in basicLoadingVisibleIndexes)
				{
					visibleGameObjects[basicLoadingVisibleIndex].SetActive(value: false);
				}
				foreach (int shelterLoadingVisibleIndex in shelterLoadingVisibleIndexes)
				{
					visibleGameObjects[shelterLoadingVisibleIndex].SetActive(value: true);
				}
				return;
			}
			foreach (int shelterLoadingVisibleIndex2 in shelterLoadingVisibleIndexes)
			{
				visibleGameObjects[shelterLoadingVisibleIndex2].SetActive(value: false);
			}
			foreach (int basicLoadingVisibleIndex2 in basicLoadingVisibleIndexes)
			{
				visibleGameObjects[basicLoadingVisibleIndex2].SetActive(state);
			}
		}

		private IEnumerator AnimateDots()
		{
			while (true)
			{
				// Each 0.08 s real-time step first resets every dot to scale 1 and alpha 0.5. It
				// then advances the head and enlarges the five trailing dots from 1.6 down to
				// 1.16. Only the first four trailing dots get higher alphas: 1, 0.9, 0.8 and 0.7.
				foreach (Image image in dots)
				{
					image.transform.localScale = Vector3.one;
					PresentationUtils.SetAlpha(image, 0.5f);
				}
				currentDotIndex++;
				currentDotIndex %= dots.Length;
				Image[] highlightedDots = new Image[5]
				{
					GetHighlightedDot(0),
					GetHighlightedDot(1),
					GetHighlightedDot(2),
					GetHighlightedDot(3),
					GetHighlightedDot(4)
				};
				highlightedDots[0].transform.localScale = TripleScale(1.6f);
				highlightedDots[1].transform.localScale = TripleScale(1.4f);
				highlightedDots[2].transform.localScale = TripleScale(1.32f);
				highlightedDots[3].transform.localScale = TripleScale(1.24f);
				highlightedDots[4].transform.localScale = TripleScale(1.16f);
				for (int j = 0; j < 4; j++)
				{
					PresentationUtils.SetAlpha(highlightedDots[j], 1f - j * 0.1f);
				}
				yield return new WaitForSecondsRealtime(0.08f);
			}
		}

		private Vector3 TripleScale(float scale)
		{
			return new Vector3(scale, scale, scale);
		}
	}
}
