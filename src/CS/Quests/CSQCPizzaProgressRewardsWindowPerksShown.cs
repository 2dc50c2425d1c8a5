/*
 * Quest condition that passes once the reward selection window shows its perk reward panel. Apply
 * resolves the window from the kitchen object container and may post a standard quest. Check then
 * finishes the quests when the current panel is a PerkRewardPanel.
 */
using Pizza.GUI;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCPizzaProgressRewardsWindowPerksShown : CSQuestCondition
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
			// The type test is false for a null panel. A window missing at Apply keeps this false
			// for good.
			if (RewardSelectionWindow != null && RewardSelectionWindow.CurrentPanel is PerkRewardPanel)
			{
				FinishQuests();
				return true;
			}

			return false;
		}
	}
}
