/*
 * Completes a quest step the first time a bemar is detached from a cutter machine whose
 * ProductCuttingMode equals cutType. Apply collects the matching machines, can report a visible
 * quest, and subscribes HandleOnBemarDetached to each one. When there are no matching machines, it
 * finishes immediately. The handler and OnDisable share DetachFromEvents, which unsubscribes and
 * clears the list.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaCutterMachineBemarDetached : CSQuestCondition
    {
        private List<CutterMachine> CutterMachines { get; set; } = new List<CutterMachine>();

        [UnityEngine.SerializeField]
        private Pizza.BemarInsidesType cutType;

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            // Any null along the lookup chain yields an empty list, which sends Apply to the
            // immediate finish below.
            CutterMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(x => x.ProductCuttingMode == cutType) ?? new List<CutterMachine>();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            if (CutterMachines.Count > 0)
            {
                // The current state is not checked: a bemar detached before Apply does not count,
                // only a later BemarDetached event.
                CutterMachines.ForEach(x => x.BemarDetached += HandleOnBemarDetached);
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

        private void HandleOnBemarDetached()
        {
            // The handler takes no argument, so any detachment on any subscribed machine completes
            // the step.
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (CutterMachines.Count > 0)
            {
                CutterMachines.ForEach(x => x.BemarDetached -= HandleOnBemarDetached);
            }

            CutterMachines.Clear();
        }
    }
}
