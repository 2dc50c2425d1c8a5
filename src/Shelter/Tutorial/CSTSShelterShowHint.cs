/*
 * Shows or hides a tutorial hint through the ShelterTutorialController, and does nothing when no
 * controller exists. Showing looks up hintMsgID in the tutorial global data. The hint is shown
 * only if that data allows it during the tutorial, using the title and message IDs the lookup
 * returns.
 */
using CS.CookingSchool;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterShowHint : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool show = true;
        [SerializeField]
        private bool canHide = true;

        [SerializeField]
        private string hintMsgID;

        [SerializeField]
        private int hideAfterSeconds;

        [SerializeField]
        private bool atfinale = false;
        public bool AtFinale => atfinale;

        public void Apply()
        {
            if(TemporalSingleton<ShelterTutorialController>.Me == null)
            {
                return;
            }

            if (show)
            {
                // When the lookup refuses, no hint appears and any current hint stays as it is.
                if (Game.CurrentShelterGameService.Tutorial.GlobalData.CanShowTutorialDuringTutorial(hintMsgID, out var tutorialData))
                {
                    TemporalSingleton<ShelterTutorialController>.Me.ShowHint(tutorialData.TutorialTitleID, tutorialData.TutorialMsgLocalizationID, canHide, hideAfterSeconds);
                }
            }
            else
            {
                TemporalSingleton<ShelterTutorialController>.Me.HideHint();
            }
        }
    }
}
