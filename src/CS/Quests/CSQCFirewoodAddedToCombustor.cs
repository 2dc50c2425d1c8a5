/*
 * Completes the step once firewood is added to a pizza oven combustor, skipping the wait when it
 * is not needed. Apply finishes at once if no oven is found or the oven's CurrentHeat already
 * reaches optimalTemperatureThreshold. Otherwise it subscribes to FirewoodAdded on every combustor
 * tool, and finishes if there are none. The first addition detaches all subscriptions and clears
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class CSQCFirewoodAddedToCombustor : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        /// <summary>
        /// This threshold is compared with the oven's CurrentHeat using &gt;=; with the default of
        /// 0.25, a heat of 0.3 finishes the step in Apply.
        /// </summary>
        [SerializeField]
        private float optimalTemperatureThreshold = 0.25f;

        private List<PizzaOvenCombustor> TargetCombustors { get; set; }

        private PizzaOven pizzaOven { get; set; }

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            pizzaOven = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOven>();

            if (pizzaOven.IsNull())
            {
                FinishQuests();
                return;
            }

            if (pizzaOven.CurrentHeat >= optimalTemperatureThreshold)
            {
                FinishQuests();
                return;
            }

            TargetCombustors = Game.KitchenServices.Tools.FindTools<PizzaOvenCombustor>();

            TargetCombustors.ForEach(element =>
            {
                element.FirewoodAdded += HandleOnFirewoodAdded;
            });

            // The subscription loop does nothing on an empty list, so without combustors the step
            // finishes here instead of waiting on an event that has no source.
            if (TargetCombustors.Count < 1)
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnFirewoodAdded()
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (TargetCombustors.IsNotNull())
            {
                TargetCombustors.ForEach(element =>
                {
                    element.FirewoodAdded -= HandleOnFirewoodAdded;
                });

                // Clearing the list makes a second call, such as from OnDisable after the handler
                // has run, do nothing.
                TargetCombustors.Clear();
            }
        }
    }
}
