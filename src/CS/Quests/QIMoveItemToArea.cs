/*
 * Completes when the given area condition raises OnFinish. Finish adds one to Counter, which
 * reaches the base's default target of 1 and marks the quest done.
 */
namespace CS.Quests
{
    public class QIMoveItemToArea : QuestItem
    {
        public void Init(CSQCObjectInArea condition)
        {
            condition.OnFinish += Finish;
            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            // The completion suffix is shown only after Done.
            string complete = Done ? CompleteState() : "";
            string quest = Localization.Get("quest_move_item") + complete;
            base.ReloadDescription(quest);
        }

        public void Finish()
        {
            UpdateQuest();
        }
    }
}
