/*
 * Passes while the day summary shows one of the required screens.
 */
using CS.Quests;
using Shelter;
using Shelter.GUI;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionDaySummaryScreen : CSQuestCondition
    {
        [SerializeField]
        private ShelterDaySummaryViewType requiredDaySummaryScreen;

        public override bool Check()
        {
            if (GUIShelter.Me.DaySummary == null || GUIShelter.Me.DaySummary.CurrentScreen == null)
                return false;

            // HasFlag is true when all of the current type's bits are in the required value, so
            // one setting can allow several screens.
            return requiredDaySummaryScreen.HasFlag(GUIShelter.Me.DaySummary.CurrentScreen.ViewType);
        }
    }
}
