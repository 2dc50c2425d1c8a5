/*
 * Counter quest item that, with a faction requirement attached, shows the requirement's localized
 * text, a space and the counter. Without one it uses the base description.
 */
using Shelter;

namespace CS.Quests
{
    public class QIShelterWithCounter : QIWithCounter, ShelterQI
    {
        protected override void ReloadDescription(string lang)
        {
            if (AttachedRequirement != null)
            {
                SetDescription(AttachedRequirement.LocalizedDescription + " " + GetCounter());
            }
            else
            {
                base.ReloadDescription(lang);
            }
        }

        public FactionQuestRequirement AttachedRequirement { get; set; }
    }
}
