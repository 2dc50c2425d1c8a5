/*
 * Pick-item quest that shows an attached faction requirement's localized description instead of
 * its own text, and falls back to the base description when none is attached.
 */
using Shelter;

namespace CS.Quests
{
    public class QIShelterPickItem : QIPickItem, ShelterQI
    {
        protected override void ReloadDescription(string lang)
        {
            if (AttachedRequirement != null)
            {
                SetDescription(AttachedRequirement.LocalizedDescription);
            }
            else
            {
                base.ReloadDescription(lang);
            }
        }

        public FactionQuestRequirement AttachedRequirement { get; set; }
	}
}
