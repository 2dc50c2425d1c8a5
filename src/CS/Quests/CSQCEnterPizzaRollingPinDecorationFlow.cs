/*
 * Completes the step when the decoration view in use is a PizzaDecorationViewController whose
 * current input system is the rolling pin component. Check finishes on that match and otherwise
 * returns base.Check. Any other view or input system, or a missing manager, falls through.
 */
using Pizza.Decoration;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCEnterPizzaRollingPinDecorationFlow : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        public override void Apply()
        {
            base.Apply();
            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            // The pattern match fails for a null view as well as for other view types.
            if (DecorationFlowManager != null && DecorationFlowManager.CurrentDecorationView is PizzaDecorationViewController modelViewController)
            {
                if (modelViewController.CurrentInputSystem is PizzaDecorationRollingPinComponent)
                {
                    FinishQuests();
                    return true;
                }
            }

            return base.Check();
        }

    }
}
