/*
 * Blocks or unblocks the shelter ladder through the tutorial service; nothing happens when the
 * game service or its tutorial is null.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterChangeLadderState : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool blockLadder = true;
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            Game.CurrentShelterGameService?.Tutorial?.BlockLadder(blockLadder);
        }
    }
}
