/*
 * Passes the configured set of day summary windows to the current GUIShelter's day summary. The
 * set is an enum flag value, so several windows can be combined. The step is skipped when no
 * GUIShelter exists.
 */
using CS.CookingSchool;
using Shelter;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterPrepareSummaryView : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [EnumFlag]
        [SerializeField]
        private ShelterDaySummaryViewType wantedWindows;
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        public void Apply()
        {
            if (TemporalSingleton<GUIShelter>.Me != null)
            {
                TemporalSingleton<GUIShelter>.Me.DaySummary.SetSummaryWindows(wantedWindows);
            }
        }
    }
}
