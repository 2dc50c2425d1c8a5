/*
 * Quest item for having empty hands. Init advances it at once if the player holds nothing, and
 * otherwise each drop event reported by the actions manager advances it.
 */
using UnityEngine;

namespace CS.Quests
{
    public class QIEmptyHands : QuestItem
    {
        [SerializeField] [ReadOnly] private string questId;

        protected override void ReloadDescription(string lang)
        {
            // The 1/1 completion marker is shown only once the item is done.
            string completeState = Done ? CompleteState(1, 1) : "";
            var result = Localization.Get(questId) + completeState;
            base.ReloadDescription(result);
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            ActionsManager.OnDrop += OnDrop;
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();
            ActionsManager.OnDrop -= OnDrop;
        }

        public void Init(string questId)
        {
            this.questId = questId;
            Init();

            if (Player.Me.ActiveMovable == null)
            {
                UpdateQuest(1);
            }
        }

        private void OnDrop()
        {
            UpdateQuest(1);
        }
    }
}
