/*
 * Opens the world map details for one faction, found by matching factionId among the faction
 * buttons, or closes faction details when show is false. An unknown ID opens nothing.
 */
using System.Linq;
using CS.CookingSchool;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterShowFactionDetails : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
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
            if (show)
            {
                var factionButton = TemporalSingleton<GUIShelter>.Me.WorldMap.FactionButtons.FirstOrDefault(b=>b.FactionId == factionId);
                if (factionButton != null)
                {
                    TemporalSingleton<GUIShelter>.Me.WorldMap.TriggerFactionDetails(factionButton);
                }
            }
            else
            {
                // Closing does not look at factionId.
                TemporalSingleton<GUIShelter>.Me.WorldMap.CloseFactionDetails();
            }
        }
    }
}
