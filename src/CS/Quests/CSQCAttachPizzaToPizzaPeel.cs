/*
 * Quest condition that can report a standard quest with localized text, then finishes its quests
 * on the first static PizzaPeel.PizzaAttached event raised by any peel. The handler detaches
 * itself before finishing, so it runs only once. OnDisable detaches too, so the static event holds
 * no handler of a disabled condition.
 */
namespace CS.Quests
{
    using Pizza;
    using UnityEngine;
    
    public class CSQCAttachPizzaToPizzaPeel : CSQuestCondition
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
            
            PizzaPeel.PizzaAttached += HandleOnPizzaAttached;
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        /// <summary>
        /// The peel argument is not inspected, so an attachment to any peel counts.
        /// </summary>
        private void HandleOnPizzaAttached(PizzaPeel pizzaPeel)
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            PizzaPeel.PizzaAttached -= HandleOnPizzaAttached;
        }
    }
}
