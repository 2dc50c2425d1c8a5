/*
 * Quest condition that finishes when dough is rolled, optionally only to a required pizza size.
 * Apply may post the quest text and subscribes one handler to two static roll events. The handler
 * ignores wrong sizes, then unsubscribes from both events and finishes. OnDisable removes both
 * static subscriptions.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCUseRollingPin : CSQuestCondition
	{
		[SerializeField] private bool requirePizzaSize = false;
		[SerializeField] private PizzaSize requiredPizzaSize = default;
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		public override void Apply()
		{
			base.Apply();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			// Subscribe to two events (used depending on pizza shape strategy).
			RollingDoughStrategy.PizzaRolled += HandleOnPizzaRolled;
			RollingPin.PizzaRolled += HandleOnPizzaRolled;
		}

		protected virtual void OnDisable()
		{
			RollingDoughStrategy.PizzaRolled -= HandleOnPizzaRolled;
			RollingPin.PizzaRolled -= HandleOnPizzaRolled;
		}

		/// <summary>
		/// The int argument is unused; only the size is compared. A wrong size returns early, and
		/// the handler stays subscribed for the next roll.
		/// </summary>
		private void HandleOnPizzaRolled(int arg1, PizzaSize pizzaSize)
		{
			if (requirePizzaSize == true)
			{
				if (pizzaSize != requiredPizzaSize)
				{
					return;
				}
			}

			RollingDoughStrategy.PizzaRolled -= HandleOnPizzaRolled;
			RollingPin.PizzaRolled -= HandleOnPizzaRolled;

			FinishQuests();
		}
	}
}
