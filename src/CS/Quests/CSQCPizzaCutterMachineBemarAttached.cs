/*
 * Completes a quest step when a bemar gets attached to a cutter machine whose ProductCuttingMode
 * equals cutType. Apply collects the matching machines from the kitchen object container and can
 * report a visible quest. It then either finishes at once or subscribes HandleOnBemarAttached to
 * every machine it found. The handler and OnDisable both go through DetachFromEvents, which
 * unsubscribes from the collected machines and empties the list, so a later call finds nothing
 * left to undo.
 */
using System.Collections.Generic;
using System.Linq;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaCutterMachineBemarAttached : CSQuestCondition
    {
        /// <summary>
        /// Holds the machines subscribed to during Apply; DetachFromEvents empties it.
        /// </summary>
        private List<CutterMachine> CutterMachines { get; set; } = new List<CutterMachine>();

        [UnityEngine.SerializeField]
        private Pizza.BemarInsidesType cutType;

        [UnityEngine.SerializeField]
        private bool emptyBemarOnly;

        /// <summary>
        /// When true, Apply reports a standard quest built from textLocalizationKey and the
        /// parameter keys, and adds it to createdQuests.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            // Falls back to an empty list when the services, the container or the result is null,
            // so the Count checks below never meet null.
            CutterMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(x => x.ProductCuttingMode == cutType) ?? new List<CutterMachine>();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            // A machine that already holds a bemar finishes the step without subscribing, and
            // emptyBemarOnly is not consulted on this path.
            if (CutterMachines.Any(x => x.bemarAttached) == true)
            {
                FinishQuests();
            }
            else
            {
                if (CutterMachines.Count > 0)
                {
                    CutterMachines.ForEach(x => x.BemarAttached += HandleOnBemarAttached);
                }
                else
                {
                    // With no matching machine the event could never be raised, so the step
                    // finishes immediately.
                    FinishQuests();
                }
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnBemarAttached(BemarBase bemarBase)
        {
            // With emptyBemarOnly set, a non-empty bemar is ignored and the subscriptions stay
            // live for the next attachment.
            if (bemarBase == null || (bemarBase.IsEmpty == false && emptyBemarOnly == true))
            {
                return;
            }

            // Unsubscribes first, so later attachments on any machine no longer reach this
            // handler.
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (CutterMachines.Count > 0)
            {
                CutterMachines.ForEach(x => x.BemarAttached -= HandleOnBemarAttached);
            }

            CutterMachines.Clear();
        }
    }
}
