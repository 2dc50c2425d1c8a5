/*
 * Quest condition that passes once the reward selection window has been found and is no longer
 * active. Apply looks the window up and may post a standard quest text. Check, called afterwards,
 * finishes the created quests when the window is inactive.
 */
using Pizza.GUI;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCPizzaProgressRewardsWindowHidden : CSQuestCondition
	{
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private RewardSelectionWindow RewardSelectionWindow { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			// Try find RewardSelectionWindow in object container.
			RewardSelectionWindow = Game.KitchenServices?.ObjectContainer?.GetObject<RewardSelectionWindow>();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}
		}

		public override bool Check()
		{
			// The window is only looked up in Apply, so if it was missing then, this stays false.
			if (RewardSelectionWindow != null && RewardSelectionWindow.IsActive == false)
			{
				FinishQuests();
				return true;
			}

			return false;
		}
	}
}
