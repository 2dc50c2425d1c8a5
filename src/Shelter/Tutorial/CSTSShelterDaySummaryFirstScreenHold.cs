/*
 * A tutorial step that, when applied, either holds back or releases the showing of the first
 * screen of the day summary owned by the current GUIShelter. The serialized action picks which of
 * the two calls is made.
 */
using CS.CookingSchool;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterDaySummaryFirstScreenHold : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        private enum ActionType
        {
            HoldShowFirstScreen,
            UnHoldShowFirstScreen
        }

        [Header("Action to perform")]
        [SerializeField]
        private ActionType typeOfActionToPerform;

        /// <summary>
        /// Reported through AtFinale and never changed at runtime.
        /// </summary>
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        public void Apply()
        {
            switch (typeOfActionToPerform)
            {
                case ActionType.HoldShowFirstScreen:
                    TemporalSingleton<GUIShelter>.Me.DaySummary.HoldFirstScreenShow();
                    break;
                case ActionType.UnHoldShowFirstScreen:
                    TemporalSingleton<GUIShelter>.Me.DaySummary.UnHoldFirstScreenShow();
                    break;
            }
        }
    }
}
