/*
 * Quests screen of the phone app. On init it collects the category elements below it and
 * initializes the battle pass bar. While shown, it refreshes quests and prestige and subscribes to
 * quest manager events, prestige changes and reroll perk events; OnHideView removes the same
 * handlers under the same checks. Every event goes through Refresh, which reads the quests manager
 * again from the service. It also keeps a flag for pushed notifications.
 */
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Quests View")]
    public class QuestsView : MobileAppView, IPushNotification
    {
        [SerializeField]
        private GameObject mainHintGameObject;
        [SerializeField]
        private GameObject hintsGameObjects;
        [SerializeField]
        private GameObject rerollHintGameObject;
        [SerializeField]
        private TMP_Text expValue;
        [SerializeField]
        private TMP_Text rerollRemainingValue;

        [SerializeField]
        private BattlePassBar battlePassBar;

        /// <summary>
        /// Set by OnPushNotification and cleared by MarkAsRead.
        /// </summary>
        public bool PushedNotification { get; private set; }

        private List<PizzaQuestCategoryElement> questCategories;

        protected override void InitView()
        {
            base.InitView();

            // Collected once at init; by default only active category elements are found.
            questCategories = transform.GetComponentsInChildren<PizzaQuestCategoryElement>().ToList();
            battlePassBar.Init();
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            // Handlers are added only when the service and its members exist, which matches the
            // checks in OnHideView so each added handler is removed.
            if (Game.Services.TryGetService(out PizzaService pizzaService))
            {
                if (pizzaService.QuestsManager != null)
                {
                    RefreshQuests(pizzaService.QuestsManager);
                    pizzaService.QuestsManager.QuestActivated += Refresh;
                    pizzaService.QuestsManager.QuestCompleted += Refresh;
                    pizzaService.QuestsManager.QuestDeactivated += Refresh;
                }

                if (pizzaService.PlayerStats != null)
                {
                    RefreshExp(pizzaService.PlayerStats.Prestige);
                    pizzaService.PlayerStats.PrestigeChanged += RefreshExp;
                }
            }

            if (SkillSystem.TryGetPerkStatic(out RerollQuestPizzaPerk rerollQuestPerk))
            {
                rerollQuestPerk.OnPerkUnlock += Refresh;
                rerollQuestPerk.PerkReset += Refresh;
                rerollQuestPerk.PerkUsed += Refresh;
            }
        }

        protected override void OnHideView()
        {
            base.OnHideView();

            if (Game.Services.TryGetService(out PizzaService pizzaService))
            {
                if (pizzaService.QuestsManager != null)
                {
                    pizzaService.QuestsManager.QuestActivated -= Refresh;
                    pizzaService.QuestsManager.QuestCompleted -= Refresh;
                    pizzaService.QuestsManager.QuestDeactivated -= Refresh;
                }

                if (pizzaService.PlayerStats != null)
                {
                    pizzaService.PlayerStats.PrestigeChanged -= RefreshExp;
                }
            }

            if (SkillSystem.TryGetPerkStatic(out RerollQuestPizzaPerk rerollQuestPerk))
            {
                rerollQuestPerk.OnPerkUnlock -= Refresh;
                rerollQuestPerk.PerkReset -= Refresh;
                rerollQuestPerk.PerkUsed -= Refresh;
            }
        }

        /// <summary>
        /// Adapters matching the event signatures; the argument is ignored and a full refresh runs.
        /// </summary>
        private void Refresh(bool canBeUsed) => Refresh();
        private void Refresh(PizzaQuest pizzaQuest) => Refresh();

        private void Refresh()
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService))
            {
                if (pizzaService.QuestsManager != null)
                {
                    RefreshQuests(pizzaService.QuestsManager);
                }
            }
        }

        private void RefreshQuests(QuestsManager questsManager)
        {
            // Despite its name, this is true while the Base category is not yet completed; a null
            // manager yields false.
            bool allBaseCompleted = !questsManager?.IsCategoryCompleted(PizzaQuestCategory.Base) ?? false;

            if (mainHintGameObject != null)
            {
                mainHintGameObject.SetActive(allBaseCompleted);
            }
            if (hintsGameObjects != null)
            {
                hintsGameObjects.SetActive(allBaseCompleted);
            }
            if (SkillSystem.TryGetPerkStatic(out RerollQuestPizzaPerk rerollQuestPerk) && rerollQuestPerk.IsUnlock)
            {
                if (rerollHintGameObject != null)
                {
                    // With the perk unlocked, the reroll hint shows only when Base is completed
                    // and at least one category is still incomplete.
                    rerollHintGameObject.SetActive(!allBaseCompleted
                        && !questsManager.IsAllCategoriesCompleted());
                }

                if (rerollRemainingValue != null)
                {
                    rerollRemainingValue.SetText(rerollQuestPerk.UsageLeft.ToString());
                }

                // Returns before the layout rebuild, which also skips the category refresh at the
                // end.
                if (this.IsNull())
                {
                    Debug.LogError("QuestsView is null, early return.");
                    return;
                }
                if (rerollHintGameObject != null)
                {
                    // Rebuilt so the hint resizes to fit the new remaining-uses text.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rerollHintGameObject.transform as RectTransform);
                }
            }
            else
            {
                // A missing or locked reroll perk always hides the reroll hint.
                if (rerollHintGameObject != null)
                {
                    rerollHintGameObject.SetActive(false);
                }
            }

            // Every collected category element refreshes from the same manager.
            questCategories.ForEach(c => c.Refresh(questsManager));
        }

        private void RefreshExp(int prestige)
        {
            expValue.SetText(prestige.ToString());
        }

        public void OnPushNotification()
        {
            PushedNotification = true;
        }

        public void MarkAsRead()
        {
            PushedNotification = false;
        }
    }
}
