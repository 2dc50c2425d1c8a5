/*
 * Setup element that advances game time to the next day phase when a time service exists.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSSkipDayPhase : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [ContextMenu("Apply")]
        public void Apply()
        {
            Game.CurrentGameService.Time?.SkipToNextDayPhase();
        }
    }
}
