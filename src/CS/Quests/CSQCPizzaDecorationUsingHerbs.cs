/*
 * Completes a quest step while a herbs product is the decoration flow's current input provider,
 * optionally only one herb ID. Apply can report a visible quest and fetches the decoration flow
 * manager. Check, polled afterwards, matches CurrentInputProvider against PizzaHerbsProduct and
 * validates it. A missing manager or any other provider defers to base.Check.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDecorationUsingHerbs : CSQuestCondition
    {
        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        /// <summary>
        /// When false, any herbs product qualifies and requiredHerbID is ignored.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool requireConcreteHerb;
        [UnityEngine.SerializeField]
        private int requiredHerbID;

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if (DecorationFlowManager != null && DecorationFlowManager.CurrentInputProvider is PizzaHerbsProduct herbsProduct && IsHerbProductValidForCompletion(herbsProduct) == true)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }

        private bool IsHerbProductValidForCompletion(PizzaHerbsProduct herbsProduct)
        {
            if(herbsProduct == null)
            {
                return false;
            }

            // Compares against DecorationProductId; for example, requiredHerbID 2 rejects a herbs
            // product whose ID is 6.
            if(requireConcreteHerb == true && herbsProduct.DecorationProductId != requiredHerbID)
            {
                return false;
            }

            return true;
        }
    }
}
