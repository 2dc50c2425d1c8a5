/*
 * Sets Completed on the first fame-change event with a negative value, then stops listening;
 * Completed is then read by the inverse-completion base class.
 */
using UnityEngine;
using WI;


namespace CS.DailyQuests
{
    public class DontLooseFameQuest : InverseCompletionDailyQuest
    {
        public override void StartQuest()
        {
            PlayerStats.Me.OnFameChange += CheckCompletionOnFameChange;
            base.StartQuest();
        }

        void CheckCompletionOnFameChange(float fame)
        {
            if (fame < 0)
            {
                Completed = true;
                PlayerStats.Me.OnFameChange -= CheckCompletionOnFameChange;
            }
        }
    }
}
