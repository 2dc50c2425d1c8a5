/*
 * Sets whether the day summary's next and previous buttons are shown and clickable, applying all
 * four Inspector flags at setup or at the finale. Each flag defaults to true, so a freshly added
 * component leaves both buttons visible and interactable.
 */
using CS.CookingSchool;
using Shelter.GUI;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterDaySummaryCustomize : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;

        [SerializeField]
        private bool nextButtonInteractable = true;
        [SerializeField]
        private bool nextButtonActive = true;
        [SerializeField]
        private bool previousButtonInteractable = true;
        [SerializeField]
        private bool previousButtonActive = true;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            GUIShelter.Me.DaySummary.SetNextButtonInteractable(nextButtonInteractable);
            GUIShelter.Me.DaySummary.SetNextButtonActive(nextButtonActive);
            GUIShelter.Me.DaySummary.SetPreviousButtonInteractable(previousButtonInteractable);
            GUIShelter.Me.DaySummary.SetPreviousButtonActive(previousButtonActive);
        }
    }
}
