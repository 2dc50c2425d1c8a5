/*
 * Implements only the setup interface and has no AtFinale. It shows a tutorial popup with a title,
 * a message and an attached image. This happens only if a ShelterTutorialController exists and the
 * tutorial global data allows tutorialID during the tutorial.
 */
using CS.CookingSchool;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterShowPopup : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private string tutorialID;

        public void Apply()
        {
            if (TemporalSingleton<ShelterTutorialController>.Me == null)
            {
                return;
            }

            if (Game.CurrentShelterGameService.Tutorial.GlobalData
                .CanShowTutorialDuringTutorial(tutorialID, out var tutorialData))
            {
                // The sprite is loaded from the attached asset reference at the moment the popup
                // opens.
                TemporalSingleton<ShelterTutorialController>.Me.ShowPopup(tutorialData.TutorialTitleID,
                    tutorialData.TutorialMsgLocalizationID, tutorialData.AttachedImage.LoadAsset<Sprite>());
            }
        }
    }
}
