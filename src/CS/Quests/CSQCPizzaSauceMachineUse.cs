using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	/// <summary>
	/// Tutorial condition that completes the first time the sauce machine starts making sauce.
	/// </summary>
	public class CSQCPizzaSauceMachineUse : CSQuestCondition
	{
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private PizzaSauceMachine SauceMachine { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			// Try find sauce machine in object container.
			SauceMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			// Don't finish if sauce machine is null just in case sauce machine might be set later.
			if (SauceMachine != null)
			{
				SauceMachine.MakeSauceBegan += HandleOnMakeSauceBegan;
			}
		}

		protected virtual void OnDisable()
		{
			if (SauceMachine != null)
			{
				SauceMachine.MakeSauceBegan -= HandleOnMakeSauceBegan;
			}
		}

		/// <summary>
		/// Unsubscribes first so a second sauce run cannot finish the quests again.
		/// </summary>
		private void HandleOnMakeSauceBegan()
		{
			if (SauceMachine != null)
			{
				SauceMachine.MakeSauceBegan -= HandleOnMakeSauceBegan;
			}

			FinishQuests();
		}
	}
}
