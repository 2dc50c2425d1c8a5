/*
 * Completes a quest step when the pizza dough machine reaches the configured state, either exactly
 * or as contained flags. Apply looks up the machine, can report a visible quest, and subscribes to
 * StateChanged. It then immediately evaluates the current MachineState, so a state already reached
 * counts. A successful match and OnDisable both unsubscribe through DetachFromEvents.
 */
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDoughMachineState : CSQuestCondition
    {
        private Pizza.PizzaDoughMachine DoughMachine { get; set; }

        [UnityEngine.SerializeField]
        private bool requireExactState;
        [UnityEngine.SerializeField]
        private PizzaDoughMachineState requiredMachineState;

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            DoughMachine = Game.KitchenServices?.ObjectContainer?.GetObject<Pizza.PizzaDoughMachine>();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            // Without a dough machine, nothing is subscribed and the step is not finished here.
            if (DoughMachine != null)
            {
                // Subscribing before the immediate check means that a match on that check also
                // removes the handler again.
                DoughMachine.StateChanged += HandleOnStateChanged;
                HandleOnStateChanged(DoughMachine.MachineState);
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        /// <summary>
        /// Runs on every StateChanged and once from Apply. Under HasFlag, every bit of
        /// requiredMachineState must be set in machineState and extra bits are allowed, so a
        /// required value of zero matches any state.
        /// </summary>
        private void HandleOnStateChanged(PizzaDoughMachineState machineState)
        {
            // The exact comparison applies when requireExactState is true; otherwise the HasFlag
            // test applies.
            if(requireExactState == true ? machineState == requiredMachineState : machineState.HasFlag(requiredMachineState))
            {
                DetachFromEvents();
                FinishQuests();
            }
        }

        private void DetachFromEvents()
        {
            if(DoughMachine != null)
            {
                DoughMachine.StateChanged -= HandleOnStateChanged;
            }
        }
    }
}
