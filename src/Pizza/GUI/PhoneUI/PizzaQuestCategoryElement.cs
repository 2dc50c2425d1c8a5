/*
 * Shows one quest category. A parent passes a QuestsManager to Refresh, which keeps it for the
 * reroll button. Each refresh shows the active quest, an empty state or a completed state, and
 * shows the reroll button only when there is an active quest and the reroll perk is unlocked with
 * uses left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    /// <summary>
    /// One category row of the quests view: shows the category's active quest with its tier bar,
    /// a completed state once the category is done, and a reroll button while the reroll perk has
    /// uses left.
    /// </summary>
    public class PizzaQuestCategoryElement : MonoBehaviour
    {
        [SerializeField]
        private PizzaQuestCategory category;
        [SerializeField]
        private PizzaQuestNotificationElement questElement;
        [SerializeField]
        private GameObject noQuestGameObject;
        [SerializeField]
        private GameObject completedGameObject;
        [SerializeField]
        private Button rerollButton;

        private QuestsManager questsManager;

        public PizzaQuestCategory Category => category;

        private void Awake()
        {
            if (rerollButton != null)
            {
                rerollButton.onClick.AddListener(Reroll);
            }
        }

        private void OnDestroy()
        {
            if (rerollButton != null)
            {
                rerollButton.onClick.RemoveListener(Reroll);
            }
        }

        public void Refresh(QuestsManager manager)
        {
            questsManager = manager;
            // A null manager is stored but stops the refresh, so the view keeps its previous state
            // and Reroll does nothing.
            if (questsManager == null)
            {
                return;
            }

            PizzaQuest activeQuest = questsManager.GetActiveQuest(category);
            bool completed = questsManager.IsCategoryCompleted(category);

            if (questElement != null)
            {
                questElement.gameObject.SetActive(activeQuest != null);
                if (activeQuest != null)
                {
                    questElement.Refresh(questsManager, activeQuest);
                }
            }
            if (noQuestGameObject != null)
            {
                // The empty state is hidden once the category is completed, so a completed
                // category without an active quest shows only the completed object.
                noQuestGameObject.SetActive(activeQuest == null && !completed);
            }
            if (completedGameObject != null)
            {
                completedGameObject.SetActive(completed);
            }
            if (rerollButton != null)
            {
                // The perk is looked up only when there is an active quest to reroll.
                bool canReroll = activeQuest != null
                    && SkillSystem.TryGetPerkStatic(out RerollQuestPizzaPerk rerollQuestPerk)
                    && rerollQuestPerk.IsUnlock && rerollQuestPerk.UsageLeft > 0;
                rerollButton.gameObject.SetActive(canReroll);
            }
        }

        private void Reroll()
        {
            if (questsManager == null)
            {
                return;
            }

            questsManager.RerollQuest(category);
            // Redrawn right away so the new quest and the perk's remaining uses show at once.
            Refresh(questsManager);
        }
    }
}
