/*
 * Renders one quest card: category icon, normal or challenge look, quest and reward texts, a
 * delayed tick animation, tier badges and a progress bar. RefreshBar rebuilds the separator marks
 * and a width table with one entry per progress step. Refresh then looks up the current step,
 * starts the bar at the previous step's width and tweens it to the current one. Per-tier quest
 * counts come from the game's pizza quest configuration.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable 0649

namespace Pizza.GUI.PhoneUI
{
	public class PizzaQuestNotificationElement : MonoBehaviour
	{
		[SerializeField]
		private Image background;
		[SerializeField]
		private Image categoryIcon;
		[SerializeField]
		private Sprite normalBackground;
		[SerializeField]
		private Sprite challengeBackground;
		[SerializeField]
		private Sprite completeBackground;
		[SerializeField]
		private CategoryIcons categoryIcons;
		[SerializeField]
		private GameObject activeGameObject;
		[SerializeField]
		private GameObject challengeGameObject;
		[SerializeField]
		private List<AutoLocalizedTextMeshProUGUI> questTexts;
		[SerializeField]
		private List<AutoLocalizedTextMeshProUGUI> rewardExpValue;
		[SerializeField]
		private Animator tickAnimator;
		[SerializeField]
		private float tickAnimationDelay = 0.7f;

		//tier
		[Header("Tier Info")]
		[SerializeField]
		private GameObject tiersGameObject;
		[SerializeField]
		private Image tierLeft;
		[SerializeField]
		private Image tierRight;
		[SerializeField]
		private Image tierChallenge;
		[SerializeField]
		private List<Sprite> tierSprites;
		[SerializeField]
		private List<Sprite> tierSpritesWhite;

		//bar fill
		[Header("Bar Params")]
		[SerializeField]
		private Image barFill;
		[SerializeField]
		private List<BarFillSize> barFillSizes;
		[SerializeField]
		private int barPixels = 775;
		[SerializeField]
		private GameObject barMarkTemplate;
		[SerializeField]
		private int barMarkXOffset = 10;

		/// <summary>
		/// Rebuilt on every RefreshBar; the entry at index i has progress i, which Refresh relies
		/// on when it indexes by progress - 1.
		/// </summary>
		private List<BarFillSize> newBarFillSizes = new List<BarFillSize>();

		private static PizzaQuestsConstants Constants => Game.Configurations.Pizza.Quests.Constants;

		/// <summary>
		/// Pairs a progress step with the bar width, in pixels, for that step.
		/// </summary>
		[System.Serializable]
		private class BarFillSize
		{
			public int progress;
			public int size;
		}

		[System.Serializable]
		private class CategoryIcons
		{
			public Sprite Base;
			public Sprite Quality;
			public Sprite Quantity;
			public Sprite Speed;

			public Sprite BarBase;
			public Sprite BarQuality;
			public Sprite BarQuantity;
			public Sprite BarSpeed;
		}

		/// <summary>
		/// Separator clones made from barMarkTemplate, destroyed and recreated on each refresh.
		/// </summary>
		private List<GameObject> marks = new List<GameObject>();

		private void RefreshBar(PizzaQuest quest)
		{
			var categoryCompleted = Constants.GetCompletedQuestsPerTier(quest.Category); //quests per tier
			// Integer division: with 775 pixels and 4 quests per tier each step is 193 px, and the
			// remainder is dropped. A zero count would throw.
			var partDistance = barPixels / categoryCompleted;

			switch (quest.Category)
			{
				case PizzaQuestCategory.Base:
					barFill.sprite = categoryIcons.BarBase;
					break;
				case PizzaQuestCategory.Quality:
					barFill.sprite = categoryIcons.BarQuality;
					break;
				case PizzaQuestCategory.Quantity:
					barFill.sprite = categoryIcons.BarQuantity;
					break;
				case PizzaQuestCategory.Speed:
					barFill.sprite = categoryIcons.BarSpeed;
					break;
				default:
					categoryIcon.sprite = categoryIcons.Base;
					break;
			}

			for (var i=0;i<marks.Count;i++)
			{
				Destroy(marks[i]);
			}
			marks.Clear();

			newBarFillSizes.Clear();
			var progress = 0;

			// For 4 quests per tier with 193 px steps and an offset of 10, marks go at x = 203,
			// 396 and 589, and widths 0, 193, 386 and 579 are recorded.
			for (progress = 0; progress < categoryCompleted; progress++)
			{
				if (progress < categoryCompleted - 1)
				{
					var go = Instantiate(barMarkTemplate);
					marks.Add(go);
					go.SetActive(true);
					go.transform.SetParent(barMarkTemplate.transform.parent);
					// Placed first among siblings, so the marks draw behind the later children of
					// the bar.
					go.transform.SetAsFirstSibling();
					var goRT = go.transform as RectTransform;
					go.transform.localScale = Vector3.one; //fix for 4:3 resolution
					goRT.anchoredPosition = new Vector2(barMarkXOffset + (progress + 1) * partDistance, 0f);
				}

				var barFillSize = new BarFillSize();
				barFillSize.progress = progress;
				barFillSize.size = (progress * partDistance);
				newBarFillSizes.Add(barFillSize);
			}

			// After the loop, progress equals the per-tier count, so this adds the full-tier entry
			// (772 px in the example above).
			newBarFillSizes.Add(new BarFillSize()
			{
				progress = progress,
				size = (progress * partDistance)
			});
		}

		public void Refresh(QuestsManager questsManager, PizzaQuest quest)
		{
			if (quest == null)
				return;

			RefreshBar(quest);

			var category = quest.Category;

			switch (category)
			{
				case PizzaQuestCategory.Base:
					categoryIcon.sprite = categoryIcons.Base;
					break;
				case PizzaQuestCategory.Quality:
					categoryIcon.sprite = categoryIcons.Quality;
					break;
				case PizzaQuestCategory.Quantity:
					categoryIcon.sprite = categoryIcons.Quantity;
					break;
				case PizzaQuestCategory.Speed:
					categoryIcon.sprite = categoryIcons.Speed;
					break;
				default:
					categoryIcon.sprite = categoryIcons.Base;
					break;
			}

			var challenge = quest != null && quest.Challenge;

			activeGameObject.SetActive(!challenge);
			challengeGameObject.SetActive(challenge);
			background.sprite = challenge ? challengeBackground : normalBackground;

			questTexts.ForEach(t =>
			{
				t.text = quest.GetLocalization();
			});

			rewardExpValue.ForEach(t =>
			{
				// A perk reward adds the localized perk label in front of the prestige value. The
				// layout is rebuilt so the parent fits the new text at once.
				t.text = (quest.Reward.PerkId > 0 ? Localization.Get("DLC_Pizza_quests_perk") + " + " : "") + quest.Reward.Prestige.ToString();
				LayoutRebuilder.ForceRebuildLayoutImmediate(t.transform.parent as RectTransform);
			});

			// Hiding the tick and re-enabling it after the delay restarts its animator each time
			// the card refreshes.
			tickAnimator.gameObject.SetActive(false);
			Game.Coroutines.StartWaitForSeconds(() =>
			{
				tickAnimator.gameObject.SetActive(true);
			}, tickAnimationDelay);


			var currentTier = questsManager.GetQuestCategoryTier(category);
			var progressInTier = questsManager.GetQuestCategoryProgressInTier(category);
			// Progress 0 above tier zero is treated as a just-finished tier: the left badge shows
			// the previous tier and the bar is drawn full.
			var completed = progressInTier == 0 && currentTier > 0;

			// Both badge lookups are bounds-checked, and out-of-range tiers keep the old sprite.
			// For example, tier 2 with progress 0 is "completed", giving left tierSprites[1] and
			// right tierSpritesWhite[2].
			if (tierSprites.Count > (completed ? currentTier - 1 : currentTier))
			{
				tierLeft.sprite = tierSprites[completed ? currentTier - 1 : currentTier];
			}

			if (tierSpritesWhite.Count > (completed ? currentTier : currentTier + 1))
			{
				tierRight.sprite = tierSpritesWhite[completed ? currentTier : currentTier + 1];
			}

			// The right badge is shown only up to tier 2; from tier 3 on, the challenge badge
			// replaces it.
			tierRight.enabled = currentTier <= 2;
			tierChallenge.enabled = currentTier > 2;

			// A just-finished tier maps to the per-tier count, so the lookup finds the full-width
			// entry.
			progressInTier = completed ? Constants.GetCompletedQuestsPerTier(category) : progressInTier;

			var size = newBarFillSizes.FirstOrDefault(b => b.progress == progressInTier);

			if (size != null)
			{
				barFill.enabled = true;
				// Stops any running size tween first, so repeated refreshes don't animate over
				// each other.
				barFill.rectTransform.DOKill();
				// Starts at the previous step's width, clamped to entry 0 for progress 0. For
				// progress 2 with 193 px steps, it starts at 193 and tweens to 386 over one
				// second; a smaller or equal target is set at once.
				barFill.rectTransform.sizeDelta = new Vector2(
					newBarFillSizes[Mathf.Clamp(size.progress - 1, 0, size.progress)].size,
					barFill.rectTransform.sizeDelta.y);

				if (size.size > barFill.rectTransform.sizeDelta.x)
				{
					barFill.rectTransform.DOSizeDelta(new Vector2(size.size, barFill.rectTransform.sizeDelta.y), 1f, false);
				}
				else
				{
					barFill.rectTransform.sizeDelta = new Vector2(
						size.size,
						barFill.rectTransform.sizeDelta.y);
				}
			}
			else
			{
				// Progress with no table entry hides the bar entirely.
				barFill.enabled = false;
			}

			// Tier badges are hidden for the Base category.
			tiersGameObject.SetActive(category != PizzaQuestCategory.Base);
		}
	}
}
