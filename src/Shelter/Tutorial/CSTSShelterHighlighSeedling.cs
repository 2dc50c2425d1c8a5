/*
 * Turns the tutorial outline on or off for every active seedling whose current state appears in
 * availableSeedlingStates. An empty list matches no seedling. The ContextMenu attribute lets Apply
 * be run from the component's inspector menu.
 */
using CS.CookingSchool;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlighSeedling : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool onOff;
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private List<Farm.Seedling.SeedlingState> availableSeedlingStates;

        [ContextMenu("Apply")]
        public void Apply()
        {
            foreach (var seedling in FindObjectsOfType<Farm.Seedling>().Where(seedlingData => availableSeedlingStates.Contains(seedlingData.CurrentState)))
            {
                seedling.ShowTutorialOutline(onOff);
            }
        }
    }
}
