/*
 * Finishes once the shelter clock has been clicked after Apply. Apply subscribes Complete to the
 * clock's ClockClicked event, Complete sets a flag that is never cleared, and OnDisable
 * unsubscribes. With no clock in the scene the step never completes.
 */
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionClockClicked : CSQuestCondition
    {
        private bool completed = false;
        private ShelterClock clock;

        public override void Apply()
        {
            base.Apply();
            clock = FindObjectOfType<ShelterClock>();

            if (clock != null)
            {
                clock.ClockClicked += Complete;
            }
        }

        public override bool Check()
        {
            if (completed)
                InvokeOnAnyQuestFinished();

            return completed;
        }

        private void OnDisable()
        {
            if(clock != null)
            {
                clock.ClockClicked -= Complete;
            }
        }

        private void Complete()
        {
            completed = true;
        }
    }
}
