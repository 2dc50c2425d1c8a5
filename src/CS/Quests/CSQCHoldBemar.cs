/*
 * Accepts a held object only if it is a bemar that meets the configured filters; it plugs into
 * CSQCHoldObjectBase by overriding IsObjectCorrect. The as-cast turns a non-bemar object into
 * null, which is then rejected.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldBemar : CSQCHoldObjectBase
    {
        [SerializeField]
        private bool emptyBemarOnly;

        [SerializeField]
        private bool requireInsidesType;

        [SerializeField]
        private BemarInsidesType requiredInsidesType;

        [SerializeField]
        private bool requireConcreteID;

        [SerializeField]
        private int requiredConcreteID;

        protected override bool IsObjectCorrect(object targetObject)
        {
            return IsBemarValidForHighlight(targetObject as BemarBase);
        }

        private bool IsBemarValidForHighlight(BemarBase bemarBase)
        {
            if (bemarBase == null)
            {
                return false;
            }
            // An empty bemar passes straight away when emptyBemarOnly is set; a non-empty one
            // is rejected.
            if (emptyBemarOnly)
            {
                if (bemarBase.IsEmpty)
                {
                    return true;
                }

                return false;
            }
            // The insides type and concrete id filters apply only when emptyBemarOnly is off, and
            // each is checked only if its require flag is set. With all flags off, any bemar
            // passes.
            if (requireInsidesType && bemarBase.BemarContains.CurrentInsidesType != requiredInsidesType)
            {
                return false;
            }
            if (requireConcreteID && bemarBase.BemarContains.CurrentContainsIDToCreate != requiredConcreteID)
            {
                return false;
            }

            return true;
        }
    }
}
