/*
 * Quest condition that finishes the first time a bemar is detached from the pizza sauce machine.
 * Apply may post the quest text and subscribes to the machine's detach event, or finishes at once
 * when no machine is found. The handler and OnDisable both go through DetachFromEvents.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPizzaSauceMachineBemarDetached : CSQuestCondition
	{
		[SerializeField] private bool createQuest = true;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private PizzaSauceMachine PizzaSauceMachine { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			// Try find sauce machine in object container.
			PizzaSauceMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			if (PizzaSauceMachine != null)
			{
				PizzaSauceMachine.BemarDetached += HandleOnBemarDetached;
			}
			else
			{
				// If pizza sauce machine doesn't exists, than finish quests straight away.
				FinishQuests();
			}
		}

		protected virtual void OnDisable()
		{
			DetachFromEvents();
		}

		private void HandleOnBemarDetached()
		{
			DetachFromEvents();
			FinishQuests();
		}

		/// <summary>
		/// The reference is cleared after unsubscribing, so a second call does nothing. This
		/// happens when the handler runs and OnDisable follows.
		/// </summary>
		private void DetachFromEvents()
		{
			if (PizzaSauceMachine != null)
			{
				PizzaSauceMachine.BemarDetached -= HandleOnBemarDetached;
			}

			PizzaSauceMachine = null;
		}
	}
}
