/*
 * Simulates the pointer entering or leaving a world map faction button, found by faction ID, so
 * its hover state appears without real input. An unknown ID does nothing.
 */
using System.Linq;
using CS.CookingSchool;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterShowFactionHover : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool show = true;
        [SerializeField]
        private int factionId;
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        public void Apply()
        {
            var factionButton = TemporalSingleton<GUIShelter>.Me.WorldMap.FactionButtons.FirstOrDefault(b => b.FactionId == factionId)?.Button;
            if (factionButton == null) return;
            
            if (show)
            {
                // The handlers receive null event data, since no real pointer event exists here.
                factionButton.OnPointerEnter(null);
            }
            else
            {
                factionButton.OnPointerExit(null);
            }
        }
    }
}
