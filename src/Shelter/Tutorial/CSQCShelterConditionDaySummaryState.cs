/*
 * Finishes when the day summary's active state equals the configured value, so the step can wait
 * for the summary either to open or to close; with no shelter GUI it stays unfinished.
 */
using CS.Quests;
using Shelter.GUI;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionDaySummaryState : CSQuestCondition
    {
        [SerializeField]
        private bool active = false;

        public override bool Check()
        {
            var result = false;

            if (GUIShelter.Me != null)
            {
                result = GUIShelter.Me.DaySummary.IsActive == active;
            }

            if (result)
                InvokeOnAnyQuestFinished();

            return result;
        }
    }
}
