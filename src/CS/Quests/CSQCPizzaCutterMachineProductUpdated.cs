/*
 * Completes a quest step once a cutter machine with the configured cutting mode holds at least
 * requiredQuantity grams after a product is set or added. The check can be limited to one product
 * ID. The ProductSet and ProductAdded events of each matching machine feed the same handler. The
 * handler filters on product and weight, and on success unsubscribes from all machines before
 * finishing. With no matching machine, the step finishes inside Apply.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaCutterMachineProductUpdated : CSQuestCondition
    {
        private List<CutterMachine> CutterMachines { get; set; } = new List<CutterMachine>();

        [UnityEngine.SerializeField]
        private Pizza.BemarInsidesType cutType;

        /// <summary>
        /// When false, any product ID passes and only the weight test applies.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool requireConcreteProduct;
        [UnityEngine.SerializeField]
        private int requiredProductID;
        /// <summary>
        /// Compared against CurrentProductGramsWeight, so it is a weight in grams and the test is
        /// inclusive.
        /// </summary>
        [UnityEngine.SerializeField]
        private float requiredQuantity;

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            CutterMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(x => x.ProductCuttingMode == cutType) ?? new List<CutterMachine>();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            if (CutterMachines.Count > 0)
            {
                // Both events share one handler because each passes the machine and the product
                // ID.
                CutterMachines.ForEach(x => x.ProductSet += HandleOnProductSet);
                CutterMachines.ForEach(x => x.ProductAdded += HandleOnProductSet);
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

        private void HandleOnProductSet(CutterMachine cutterMachine, int productID)
        {
            if (requireConcreteProduct == true && productID != requiredProductID)
            {
                return;
            }

            // The weight is read from the machine when the event fires. For example, with
            // requiredQuantity 200 and 150 g present, the handler returns and waits for a later
            // ProductAdded that brings the total to 200 or more.
            if (cutterMachine.CurrentProductGramsWeight < requiredQuantity)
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
                // Removes both subscriptions, mirroring the two made in Apply.
                CutterMachines.ForEach(x => x.ProductSet -= HandleOnProductSet);
                CutterMachines.ForEach(x => x.ProductAdded -= HandleOnProductSet);
            }

            CutterMachines.Clear();
        }
    }
}
