/*
 * Completes a quest step when a cutter machine with the configured cutting mode begins a cut,
 * optionally only for one product ID. Apply collects the matching machines, can report a visible
 * quest, and subscribes HandleOnCutBegan to each CutBegan event. It finishes at once if there are
 * no machines. The handler and OnDisable unsubscribe through DetachFromEvents, which here leaves
 * the machine list filled.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaCutterMachineUse : CSQuestCondition
    {
        private List<CutterMachine> CutterMachines { get; set; } = new List<CutterMachine>();

        [UnityEngine.SerializeField]
        private Pizza.BemarInsidesType cutType;

        [UnityEngine.SerializeField]
        private bool requireConcreteProduct;
        [UnityEngine.SerializeField]
        private int requiredProductID;

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            // Only machines whose ProductCuttingMode equals cutType are watched; a null lookup
            // gives an empty list.
            CutterMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(x => x.ProductCuttingMode == cutType) ?? new List<CutterMachine>();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            if (CutterMachines.Count > 0)
            {
                // Only cuts started after Apply count; a cut already running is not detected.
                CutterMachines.ForEach(x => x.CutBegan += HandleOnCutBegan);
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

        private void HandleOnCutBegan(int productID)
        {
            // For example, with requireConcreteProduct true and requiredProductID 5, a cut of
            // product 7 is ignored and listening continues.
            if (requireConcreteProduct == true && productID != requiredProductID)
            {
                return;
            }

            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (CutterMachines.Count > 0)
            {
                CutterMachines.ForEach(x => x.CutBegan -= HandleOnCutBegan);
            }
        }
    }
}
