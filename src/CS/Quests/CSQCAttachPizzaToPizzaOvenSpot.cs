/*
 * Quest condition that can report a standard quest with localized text. It then listens to the
 * static PizzaOvenSpot.PizzaAttached event and finishes its quests the first time any pizza is
 * attached to any oven spot. The handler unsubscribes before finishing so it reacts only once.
 * OnDisable also unsubscribes, so a disabled condition stops reacting to the static event.
 */
namespace CS.Quests
{
    using Pizza;
    using UnityEngine;
    
    public class CSQCAttachPizzaToPizzaOvenSpot : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;
        
        public override void Apply()
        {
            base.Apply();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(
                                      TargetStep,
                                      new []{textLocalizationKey},
                                      textParametersLocalizationKeys));
            }
            
            PizzaOvenSpot.PizzaAttached += HandleOnPizzaAttached;
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        /// <summary>
        /// Neither the pizza nor the spot is checked, so any attachment counts.
        /// </summary>
        private void HandleOnPizzaAttached(PizzaBase pizzaBase, PizzaOvenSpot spot)
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            PizzaOvenSpot.PizzaAttached -= HandleOnPizzaAttached;
        }
    }
}
