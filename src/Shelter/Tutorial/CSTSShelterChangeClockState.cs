/*
 * Blocks or unblocks the shelter clock through the tutorial service, and skips silently when the
 * game service or its tutorial is null.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterChangeClockState : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool blockClock = true;
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            Game.CurrentShelterGameService?.Tutorial?.BlockClock(blockClock);
        }
    }
}
