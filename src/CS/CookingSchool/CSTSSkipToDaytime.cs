/*
 * Setup step that sets the current classic game's standard-time day phase directly to the
 * configured value.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSSkipToDaytime : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] DayTimeType dayTime;

        public void Apply()
        {
            Game.CurrentClassicGameService.StandardTime.currentDayTime = dayTime;
        }
    }
}
