/*
 * Setup-or-finale element that completes the active pizza quest of the configured category, but
 * only when that quest's ID equals the configured one.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSTryCompleteActivePizzaQuest : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private PizzaQuestCategory questCategory;
        [SerializeField]
        private int questID;
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            if (Game.Services.TryGetService<PizzaService>(out PizzaService pizzaService) && pizzaService.QuestsManager != null)
            {
                PizzaQuest activeQuest = pizzaService.QuestsManager.GetActiveQuest(this.questCategory);
                // A different active quest or no active quest, like a missing PizzaService, leaves
                // the quests untouched.
                if (activeQuest != null && activeQuest.Id == this.questID)
                {
                    activeQuest.Complete();
                }
            }
        }
    }
}
