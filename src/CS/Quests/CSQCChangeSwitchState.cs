/*
 * Completes a quest step once every switch whose tutorial ID is listed is in ModeToSet. Check
 * reads what Apply gathered, so Apply has to run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCChangeSwitchState : CSQuestCondition
    {
        [SerializeField] int ModeToSet;
        [SerializeField] int[] SwitchUniqueTutorialID;

        IEnumerable<Switch> switches;

        public override void Apply()
        {
            base.Apply();

            // The scene's switches are fetched once here. The ID filter is lazy, so it is
            // re-applied to that fixed set on every enumeration in Check.
            switches = FindObjectsOfType<Switch>().Where(switchdata => SwitchUniqueTutorialID.Contains(switchdata.UniqueTutorialId));
        }

        public override bool Check()
        {
            // If no switch matches, the loop never runs and the result stays true.
            var result = true;
            foreach (var item in switches)
            {
                result &= result & (item.Mode == ModeToSet);
            }

            if (result)
            {
                InvokeOnAnyQuestFinished();
            }

            return result;
        }
    }
}
