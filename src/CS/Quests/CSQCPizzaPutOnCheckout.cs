/*
 * Quest condition that finishes the first time the player begins focusing the pizza checkout
 * window. Apply may post the quest text, then finds the window and subscribes to its focus event.
 * The handler unsubscribes and finishes the quests, and OnDisable drops the subscription if the
 * object is disabled first. If no window is found, the step finishes at once.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPizzaPutOnCheckout : CSQuestCondition
	{
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private PizzaCheckoutWindow PizzaCheckoutWindow { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			// Create quest if required.
			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			// Try find checkout window in object container.
			PizzaCheckoutWindow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();

			if (PizzaCheckoutWindow == null)
			{
				// Finish quests and do not subscribe to events if checkout window wasn' found.
				FinishQuests();

				return;
			}

			PizzaCheckoutWindow.OnPlayerFocusBegin += HandleOnPlayerFocusBegin;
		}

		protected virtual void OnDisable()
		{
			if (PizzaCheckoutWindow != null)
			{
				PizzaCheckoutWindow.OnPlayerFocusBegin -= HandleOnPlayerFocusBegin;
			}
		}

		/// <summary>
		/// Unsubscribing before finishing means a later focus can't run FinishQuests again through
		/// this handler.
		/// </summary>
		private void HandleOnPlayerFocusBegin()
		{
			if (PizzaCheckoutWindow != null)
			{
				PizzaCheckoutWindow.OnPlayerFocusBegin -= HandleOnPlayerFocusBegin;
			}

			FinishQuests();
		}
	}
}
