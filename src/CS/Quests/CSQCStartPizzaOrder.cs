/*
 * Quest condition that finishes when the pizza orders manager reports the first order started
 * after Apply. Apply may post the quest text and subscribes. The handler unsubscribes before
 * finishing, and OnDisable unsubscribes if the service and manager can still be reached.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCStartPizzaOrder : CSQuestCondition
	{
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

			Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted += HandleOnOrderStarted;
		}

		protected virtual void OnDisable()
		{
			if (Game.Services.GetService<PizzaService>()?.OrdersManager != null)
			{
				Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted -= HandleOnOrderStarted;
			}
		}

		/// <summary>
		/// Any order qualifies; the order argument is not inspected.
		/// </summary>
		private void HandleOnOrderStarted(PizzaOrder order)
		{
			if (Game.Services.GetService<PizzaService>()?.OrdersManager != null)
			{
				Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted -= HandleOnOrderStarted;
			}

			FinishQuests();
		}
	}
}
