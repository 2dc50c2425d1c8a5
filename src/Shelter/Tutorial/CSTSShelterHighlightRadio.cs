/*
 * Turns the outline of the first active fast-delivery radio on or off, but only while the shelter
 * game service reports fast delivery as active. A null service or a missing radio skips the step.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlightRadio : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;
        
        [SerializeField]
        private bool onOff;

        public void Apply()
        {
            if (Game.CurrentShelterGameService?.Trade?.IsFastDeliveryActive == true)
            {
                FindObjectOfType<FastDeliveryRadio>()?.ShowTutorialOutline(onOff);
            }
        }
    }
}
