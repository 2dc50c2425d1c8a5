/*
 * Counts repairs of the workstand with TargetId. It listens to RepairMode.OnRepair, and each
 * matching repair calls UpdateQuest, adding one to Counter. With the base's default target of 1, a
 * single repair completes it.
 */
using LanleTix;

namespace CS.Quests
{
    public class QIRepairStands : QuestItem
    {
        [ReadOnly] public int TargetId;

        public void Init(int id)
        {
            TargetId = id;
            Init();
        }

        public string LocalizedTargetName()
        {
            return Localization.Get("workstand_" + TargetId);
        }

        void OnRepair(int id)
        {
            // Repairs of other stands are ignored.
            if (id == TargetId)
            {
                UpdateQuest();
            }
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            RepairMode.OnRepair += OnRepair;
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();
            RepairMode.OnRepair -= OnRepair;
        }

        protected override void ReloadDescription(string lang)
        {
            string target = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // Shows "Counter/TargetQuantity" until reached, then the completion word.
            string complete = CompleteState(Counter, TargetQuantity);
            string quest = Localization.Get("quest_repair_stands").Replace("[A]", target) + complete;
            base.ReloadDescription(quest);
        }
    }
}
