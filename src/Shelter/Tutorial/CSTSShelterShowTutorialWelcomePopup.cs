/*
 * A setup step that shows the GUIShelter welcome popup with the configured title and message,
 * passing null as the third argument.
 */
using CS.CookingSchool;
using UnityEngine;
using LanleTix;
using Shelter.GUI;
namespace Shelter.Tutorial
{
    public class CSTSShelterShowTutorialWelcomePopup : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private string popupTitle;
        [SerializeField]
        private string popupMsg;

        public void Apply()
        {
            TemporalSingleton<GUIShelter>.Me.WelcomePopup.Show(popupTitle, popupMsg, null);
        }
    }
}
