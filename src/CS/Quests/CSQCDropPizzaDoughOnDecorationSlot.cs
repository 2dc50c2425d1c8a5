/*
 * Completes the step when pizza dough lies on any decoration spot, optionally only dough whose
 * VolumeLevel equals requiredVolumeLevel. Apply reports the optional quest and resolves the
 * decoration flow manager. Check scans the spots, finishes on the first match and otherwise
 * returns base.Check.
 */
using Pizza.Decoration;
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCDropPizzaDoughOnDecorationSlot : CSQuestCondition
    {
        [SerializeField]
        private bool requireVolumeLevel;

        [SerializeField]
        private int requiredVolumeLevel;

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


            // Unlike the sibling conditions, this lookup has no null-conditional steps, so it
            // needs KitchenServices and its ObjectContainer to be present.
            DecorationFlowManager = Game.KitchenServices.ObjectContainer.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if (DecorationFlowManager != null)
            {
                foreach (PizzaDecorationSpot spot in DecorationFlowManager.DecorationSpots)
                {
                    // Example: with requireVolumeLevel set and requiredVolumeLevel at 2, dough at
                    // level 1 is skipped. With requireVolumeLevel unset, any dough matches.
                    if (spot.CurrentPizzaDough != null &&
                       (!requireVolumeLevel || spot.CurrentPizzaDough.VolumeLevel == requiredVolumeLevel))
                    {
                        FinishQuests();
                        return true;
                    }
                }
            }

            return base.Check();
        }
    }
}
