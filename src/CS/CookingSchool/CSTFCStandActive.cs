/*
 * A condition that checks whether a kind of heating stand is on or off. Start looks things up
 * once. For hot plates or friers it collects every matching heater; for ovens it finds the switch
 * with a fixed tutorial ID. Check passes when any collected heater's Heat matches the wanted
 * state, or, for ovens, when that switch's Mode is nonzero. Check relies on Start having run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTFCStandActive : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        public enum StandType
        {
            HotPlateHeater,
            FrierHeater,
            BakingOvens
        }

        public bool active;

        public StandType stand;

        /// <summary>
        /// Start fills this only for the two heater kinds; for ovens it stays null.
        /// </summary>
        private List<IHeater> heaters;

        /// <summary>
        /// Start sets this only for ovens. It is null if no switch carries the ID.
        /// </summary>
        private Switch swi;

        private void Start()
        {
            switch (stand)
            {
                case StandType.HotPlateHeater:
                    heaters = (from x in Object.FindObjectsOfType<HotPlateHeater>()
                               select x).ToList<IHeater>();
                    break;
                case StandType.FrierHeater:
                    heaters = (from x in Object.FindObjectsOfType<FrierHeater>()
                               select x).ToList<IHeater>();
                    break;
                case StandType.BakingOvens:
                    swi = (from x in Object.FindObjectsOfType<Switch>()
                           where x.UniqueTutorialId == 629613
                           select x).FirstOrDefault();
                    break;
            }
        }

        public bool Check()
        {
            switch (stand)
            {
                case StandType.HotPlateHeater:
                case StandType.FrierHeater:
                {
                    foreach (IHeater heater in heaters)
                    {
                        // One matching heater is enough. With active set, a single heater above
                        // zero passes even if the others are cold. Heat of exactly 0 counts as
                        // off.
                        if ((heater.Heat > 0f && active) || (heater.Heat <= 0f && !active))
                        {
                            return true;
                        }
                    }
                    break;
                }
                case StandType.BakingOvens:
                    // The active flag plays no part for ovens; any nonzero Mode passes.
                    return swi.Mode != 0;
            }
            // Reached when no heater matched, including when the heater list is empty.
            return false;
        }
    }
}
