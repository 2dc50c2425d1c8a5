/*
 * Completes a quest step while the decoration flow's current input provider is a bemar that passes
 * the configured filters. Apply can report a visible quest and fetches the decoration flow
 * manager. Check, polled afterwards, matches CurrentInputProvider against BemarBase and hands it
 * to IsBemarValidForCompletion. Any other input provider, or a missing manager, falls through to
 * base.Check.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDecorationUsingBemar : CSQuestCondition
    {
        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        /// <summary>
        /// When false, requiredInsidesType is ignored.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool requireInsidesType;
        [UnityEngine.SerializeField]
        private BemarInsidesType requiredInsidesType;

        /// <summary>
        /// Optional filter on the contents' CurrentContainsIDToCreate, independent of the
        /// insides-type filter.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool requireConcreteID;
        [UnityEngine.SerializeField]
        private int requiredConcreteID;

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

        /// <summary>
        /// Every enabled filter must pass, and with no filter enabled any non-null bemar qualifies.
        /// For example, if the insides type matches but concrete ID 3 is required while the bemar
        /// holds 4, the result is false.
        /// </summary>
        private bool IsBemarValidForCompletion(BemarBase bemarBase)
        {
            if(bemarBase == null)
            {
                return false;
            }

            if(requireInsidesType == true && bemarBase.BemarContains.CurrentInsidesType != requiredInsidesType)
            {
                return false;
            }

            if(requireConcreteID == true && bemarBase.BemarContains.CurrentContainsIDToCreate != requiredConcreteID)
            {
                return false;
            }

            return true;
        }
    }
}
