/*
 * Shelter quest item that shows an attached faction requirement's localized text. Without one, it
 * shows a localized description with a progress counter. Init stores the keys and the target,
 * resets the counter and then runs the base Init.
 */
using Shelter;

namespace CS.Quests
{
    public class QIShelterCaravanTrade : QuestItem, ShelterQI
    {
        private string DescriptionLocalizationKey { get; set; }
        private string NameLocalizationKey { get; set; }

        public void Init(string descriptionLocalizationKey, string nameLocalizationKey, int targetQuantity)
        {
            DescriptionLocalizationKey = descriptionLocalizationKey;
            NameLocalizationKey = nameLocalizationKey;
            TargetQuantity = targetQuantity;
            Counter = 0;

            Init();
        }

        protected override void ReloadDescription(string lang)
        {
            string description = string.Empty;

            if (AttachedRequirement != null)
            {
                description = AttachedRequirement.LocalizedDescription;
            }
            else
            {
                description = Localization.Get(DescriptionLocalizationKey);
                // The localized name fills the description's {0}, then the counter is appended.
                // With Counter 2 and TargetQuantity 5, the text ends with " [2/5]".
                string counterText = $" [{Counter}/{TargetQuantity}]";

                description = string.Format(description, Localization.Get(NameLocalizationKey)) + counterText;
            }

            base.ReloadDescription(description);
        }

        public FactionQuestRequirement AttachedRequirement { get; set; }
    }
}
