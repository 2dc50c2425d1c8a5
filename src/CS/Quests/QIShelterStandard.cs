/*
 * Standard quest item whose description comes from an attached faction requirement when one is
 * set, and from the base class otherwise.
 */
using Shelter;

namespace CS.Quests
{
    public class QIShelterStandard : QIStandard, ShelterQI
    {
        protected override void ReloadDescription(string lang)
        {
            if(AttachedRequirement != null)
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
