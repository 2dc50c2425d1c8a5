/*
 * Drives the mastery progress bar in the contacts app. The slider shows how far the player's
 * experience has moved from the level where the current belt was awarded toward the level that
 * awards the next belt. The front bar takes the next belt's colour and the back bar the achieved
 * belt's colour. Nothing refreshes the bar on its own; UpdateState must be called.
 */
using System;
using Sushi.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Contacts
{
	[Serializable]
	public class GUIMasteryProgressBar
	{
		[SerializeField]
		private Image underlayBar;
		
		[SerializeField]
		private Image underlayBarOverlay;
		
		[SerializeField]
		private Image overlayBar;
		
		[SerializeField]
		private Slider slider;

		[SerializeField]
		private Vector2 sliderMinMax;
		
		
		public void UpdateState()
		{
			SushiPlayerStats playerStats = Game.CurrentSushiGameService.PlayerStats;
			int currentLevel = playerStats.CurrentLevel;
			MasteryBelt achievedBelt = playerStats.AchievedBelt;
			
			// Black is treated as the top belt: the bar is full, the front is coloured black and
			// the back bar gets None's colour.
			if (achievedBelt == MasteryBelt.Black)
			{
				SetGUI(1f, MasteryBelt.None, MasteryBelt.Black);
			}
			else
			{
				SushiProgressionConfiguration configuration = Game.Configurations.Sushi.Progression;
				
				int currentBeltLevel = GetCurrentBeltLevel(configuration, currentLevel);
				GetNextBelt(configuration, currentBeltLevel, out int nextBeltLevel, out MasteryBelt nextBelt);
				
				// Example: belt awarded at level 5, player at level 7, next belt at level 10, with
				// 100 XP needed to leave each of levels 5 and 6 and 200 for each of 7, 8 and 9.
				// Then xpAfterPreviousBelt is 200, and 100 accumulated XP makes 300. The goal is
				// 200 + 600 = 800, so progress is 0.375.
				int xpAfterPreviousBelt = SumLevelXp(configuration, currentBeltLevel, currentLevel);
				int totalCurrentXp = xpAfterPreviousBelt + playerStats.AccumulatedExp;
				int totalGoalXp = xpAfterPreviousBelt + SumLevelXp(configuration, currentLevel, nextBeltLevel);
				
				float progress = (float)totalCurrentXp / totalGoalXp;
				
				SetGUI(progress, achievedBelt, nextBelt);
			}
		}

		private void SetGUI(float progress, MasteryBelt backBelt, MasteryBelt frontBelt)
		{
			// Mathf.Lerp clamps progress to 0–1, so the slider stays within sliderMinMax.
			slider.value = Mathf.Lerp(sliderMinMax.x, sliderMinMax.y, progress);

			overlayBar.color = GetBeltColor(frontBelt);

			underlayBar.color = GetBeltColor(backBelt);
			// The overlay image is shown only when the back colour is mostly opaque.
			underlayBarOverlay.enabled = underlayBar.color.a > 0.5f;
		}

		private Color GetBeltColor(MasteryBelt belt)
		{
			return Game.Configurations.Sushi.Progression.GetBeltColor(belt);
		}
		
		private static int SumLevelXp(SushiProgressionConfiguration configuration, int startLevel, int endLevel)
		{
			int xpSum = 0;

			// The end level is excluded: this sums the XP needed to leave each level from
			// startLevel to endLevel - 1. Levels without a configured requirement add nothing.
			for (int level = startLevel; level < endLevel; level++)
			{
				if (configuration.TryGetRequiredExpForNext(level, out int xpRequired))
				{
					xpSum += xpRequired;
				}
			}

			return xpSum;
		}
		
		private static int GetCurrentBeltLevel(SushiProgressionConfiguration configuration, int currentLevel)
		{
			// Searches downward, including the current level, for the latest level that awards a
			// belt. Returns 0 when none does.
			for (int level = currentLevel; level >= 0; level--)
			{
				if (configuration.TryGetRewards(level, out LevelUpRewards rewards))
				{
					if (rewards.AwardedBelt != MasteryBelt.None)
					{
						return level;
					}
				}
			}

			return 0;
		}

		private static void GetNextBelt(SushiProgressionConfiguration configuration, int previousBeltLevel, out int level, out MasteryBelt belt)
		{
			// Searches upward from the level after the last belt. If no later level awards a belt,
			// falls back to MaxLevel and MaxBelt.
			for (int levelIterator = previousBeltLevel + 1; levelIterator <= configuration.MaxLevel; levelIterator++)
			{
				if (configuration.TryGetRewards(levelIterator, out LevelUpRewards rewards))
				{
					if (rewards.AwardedBelt != MasteryBelt.None)
					{
						level = levelIterator;
						belt = rewards.AwardedBelt;
						return;
					}
				}
			}

			level = configuration.MaxLevel;
			belt = configuration.MaxBelt;
		}
	}
}
