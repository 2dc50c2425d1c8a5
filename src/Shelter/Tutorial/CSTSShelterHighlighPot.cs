/*
 * Turns the tutorial outline on or off for every active plant pot whose current state equals
 * potState. Pots in other states are not touched, so an outline they already have is not cleared.
 */
using CS.CookingSchool;
using Shelter.Farm;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlighPot : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {

        [SerializeField] private bool onOff;
        [SerializeField] private bool atFinale;
        public bool AtFinale => atFinale;
        [SerializeField] private Farm.PlantPot.PlantPotStates potState;

        public void Apply()
        {
            foreach (var pot in FindObjectsOfType<Farm.PlantPot>().Where(potData => potData.CurrentState == potState))
            {
                pot.ShowTutorialOutline(onOff);
            }
        }
    }
}
