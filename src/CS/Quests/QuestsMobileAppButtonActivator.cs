/*
 * Keeps a phone app button's visibility in step with whether pizza quests are active. Start waits
 * until the pizza service exposes a quests manager, subscribes to QuestsActiveChanged, and applies
 * the current state at once. OnDestroy unsubscribes if the manager can still be found.
 */
using Baking.GUI.PhoneUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class QuestsMobileAppButtonActivator : MonoBehaviour
    {
        [SerializeField] private MobileAppButton mobileAppButton;
        
        protected virtual void Start()
        {
            // Waiting on a predicate covers a pizza service or quests manager that appears only
            // after this object's Start.
            Game.Coroutines.StartWaitForPredicate(
                () => Game.Services.GetService<Pizza.PizzaService>()?.QuestsManager != null,
                () =>
                {
                    Pizza.QuestsManager questManager = Game.Services.GetService<Pizza.PizzaService>().QuestsManager;
                    
                    if (questManager != null)
                    {
                        questManager.QuestsActiveChanged += HandleOnQuestsActiveChanged;
                        // Applied once straight away, so the button matches the current state
                        // before any change event arrives.
                        HandleOnQuestsActiveChanged(questManager.QuestsActive);
                    }
                });
        }

        protected virtual void OnDestroy()
        {
            // No reference is kept, so the manager is looked up again; if the service or manager
            // is already gone, the unsubscribe is skipped.
            Pizza.QuestsManager questManager = Game.Services.GetService<Pizza.PizzaService>()?.QuestsManager;
            
            if (questManager != null)
            {
                questManager.QuestsActiveChanged -= HandleOnQuestsActiveChanged;
            }
        }

        private void HandleOnQuestsActiveChanged(bool questsActive)
        {
            // Only a button whose parent app is PizzaQuestsApp is shown or hidden; other buttons
            // and a missing reference are left alone.
            if (mobileAppButton != null && mobileAppButton.ParentApp is PizzaQuestsApp)
            {
                mobileAppButton.gameObject.SetActive(questsActive);
            }
        }
    }
}
