/*
 * Completes a quest step while the decoration flow's current input provider is a bemar holding a
 * cheese product. Check polls the manager fetched in Apply and passes a matching BemarBase to
 * IsBemarValidForCompletion. That method rejects sauce bemars, optionally enforces one contained
 * ID, and then asks the decoration product factory for the type behind the contained ID. Only a
 * type implementing IPizzaDecorationCheeseProduct completes the step.
 */
using System;
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDecorationUsingBemarWithCheese : CSQuestCondition
    {
        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        [UnityEngine.SerializeField]
        private bool requireConcreteCheese;
        [UnityEngine.SerializeField]
        private int requiredConcreteCheeseID;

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
            if (DecorationFlowManager != null && DecorationFlowManager.CurrentInputProvider is BemarBase bemarBase && IsBemarValidForCompletion(bemarBase) == true)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }

        private bool IsBemarValidForCompletion(BemarBase bemarBase)
        {
            // Sauce bemars are rejected before any ID or type test.
            if(bemarBase == null || bemarBase.BemarContains.CurrentInsidesType == BemarInsidesType.Sauce)
            {
                return false;
            }

            // The ID filter runs before the factory lookup, so a wrong ID never reaches the
            // product-type query.
            if(requireConcreteCheese == true && bemarBase.BemarContains.CurrentContainsIDToCreate != requiredConcreteCheeseID)
            {
                return false;
            }

            // Whether the contents count as cheese is decided by the product type registered for
            // the contained ID, not by the insides type.
            Type containedType = Game.Services.GetService<PizzaService>().DecorationProductFactory.GetProductType(bemarBase.BemarContains.CurrentContainsIDToCreate);

            // A null type fails, as does any type not assignable to IPizzaDecorationCheeseProduct.
            if(containedType == null || typeof(IPizzaDecorationCheeseProduct).IsAssignableFrom(containedType) == false)
            {
                return false;
            }

            return true;
        }
    }
}
