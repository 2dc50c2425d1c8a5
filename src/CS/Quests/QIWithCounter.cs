/*
 * Shows a description followed by a "[Counter/TargetQuantity]" bracket. Progress comes from the
 * base class's counter methods.
 */
namespace CS.Quests
{
    public class QIWithCounter : QuestItem
    {
        string Description { get; set; }
        bool TranslateDescription { get; set; }

        public void Init(bool translateDescription, string descriptionLocalizationKey, int targetQuantity)
        {
            TranslateDescription = translateDescription;
            Description = descriptionLocalizationKey;
            TargetQuantity = targetQuantity;
            Counter = 0;
            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            // When the flag is false, the stored key is shown as literal text.
            string description = TranslateDescription ? Localization.Get(Description) : Description;
            description = description + " " + GetCounter();
            base.ReloadDescription(description);
        }

        protected string GetCounter()
        {
            // For example, Counter 2 and TargetQuantity 5 give "[2/5]". The bracket stays visible
            // after completion, for example "[5/5]".
            return string.Format("[{0}/{1}]", Counter, TargetQuantity);
        }
    }
}
