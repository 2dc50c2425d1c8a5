/*
 * Quest item for reaching a place. It advances when the linked go-to condition raises its finish
 * event, which Init subscribes to.
 */
namespace CS.Quests
{
    public class QIGoTo : QuestItem
    {
        private string CustomLocalizationKey { get; set; }

        public void Init(CSQCGoTo condition, string customLocalizationKey)
        {
            condition.OnFinish += Finish;
            CustomLocalizationKey = customLocalizationKey;
            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            // A custom key replaces the whole text, so no completion marker is shown in that case.
            if (!string.IsNullOrEmpty(CustomLocalizationKey))
            {
                // The custom key is looked up in Localization.
                base.ReloadDescription(Localization.Get(CustomLocalizationKey));
                return;
            }

            string completeState = Done ? CompleteState(1, 1) : "";
            var result = Localization.Get("quest_go_to") + completeState;
            base.ReloadDescription(result);
        }

        public void Finish()
        {
            UpdateQuest(1);
        }
    }
}
