/*
 * A setup step that sets the simulation tick time modifier of the kitchen stands to newTimeScale.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSChangeTimeSpeed : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public float newTimeScale;

        public void Apply()
        {
            Game.KitchenServices.Stands.simTickTimeMod = newTimeScale;
        }
    }
}
