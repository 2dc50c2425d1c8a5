using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	/// <summary>
	/// Tutorial condition that completes when a bemar is attached to the sauce machine.
	/// </summary>
	public class CSQCPizzaSauceMachineBemarAttached : CSQuestCondition
	{
		[SerializeField] private bool requireEmptyBemar = false;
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

			// Check if bemar is already attached to sauce machine or not.
			if (PizzaSauceMachine.IsNotNull() && PizzaSauceMachine.CurrentAttachedBemar.IsNotNull())
			{
				FinishQuests();

				return;
			}

			// If sauce machine exists, subscribe to events.
			if (PizzaSauceMachine.IsNotNull())
			{
				PizzaSauceMachine.BemarAttached += HandleOnBemarAttached;
			}
			else
			{
				FinishQuests();
			}
		}

		protected virtual void OnDisable()
		{
			DetachFromEvents();
		}

		private void HandleOnBemarAttached(Pizza.BemarBase bemarBase)
		{
			// When an empty bemar is required, a filled one keeps the step waiting.
			if (bemarBase.IsNull())
			{
				return;
			}

			if (requireEmptyBemar == true && bemarBase.IsEmpty == false)
			{
				return;
			}

			DetachFromEvents();
			FinishQuests();
		}

		private void DetachFromEvents()
		{
			if (PizzaSauceMachine.IsNotNull())
			{
				PizzaSauceMachine.BemarAttached -= HandleOnBemarAttached;
			}

			// Clearing the reference makes a later OnDisable a no-op.
			PizzaSauceMachine = null;
		}
	}
}
