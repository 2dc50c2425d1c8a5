/*
 * Shows one tutorial's localized description and image in the handbook and remembers which
 * tutorial is on display. Each frame it lets FakeCanvasPointer drive the vertical scrollbar of its
 * scroll view at scrollSpeed.
 */
using CS.GUI;
using Shelter.GUI;
using Shelter.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook {
    
    public class GUIHandbookTutorialPresentation : MonoBehaviour {
        
        [SerializeField] private Image tutorialIconImage;
        
        [SerializeField] private AutoLocalizedTextMeshProUGUI tutorialDescriptionLabel;
        
        [SerializeField] private ScrollRect gridScrollRect;
        
        [SerializeField] private float scrollSpeed = 10;


        public ShelterTutorialConfigurationData DisplayingTutorialData { get; private set; }

        public void ShowTutorial(ShelterTutorialConfigurationData tutorialConfigurationData) {
            // Stored first, so DisplayingTutorialData names the new tutorial even if a later step
            // fails.
            DisplayingTutorialData = tutorialConfigurationData;

            // The message ID is localized first, and sprite markup is then filled into that text.
            tutorialDescriptionLabel.text =
                LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(tutorialConfigurationData
                    .TutorialMsgLocalizationID));

            // The sprite is loaded from the tutorial's asset reference on every call.
            tutorialIconImage.sprite = tutorialConfigurationData.AttachedImage.LoadAsset<Sprite>();
        }


        #region MonoBehaviour

        /// <summary>
        /// Scrolling is skipped when the scroll rect or its vertical scrollbar is not assigned.
        /// </summary>
        protected virtual void Update() {
            if (Extensions.IsNull(gridScrollRect) ||
                Extensions.IsNull(gridScrollRect.verticalScrollbar)) {
                return;
            }

            FakeCanvasPointer.ControlVerticalScroll(gridScrollRect.verticalScrollbar, scrollSpeed);
        }
        #endregion
        
    }
}
