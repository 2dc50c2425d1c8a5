/*
 * One tutorial entry in the handbook grid: it shows the tutorial's title, colors its background
 * and label by selected and confirmed state, and raises ViewTutorialClicked from its button or
 * from joystick accept while selected. Pointer enter and exit, and UI select and deselect, all go
 * through SetSelected, which raises Selected when an element becomes selected. It also keeps a
 * lowercased translated name, refreshed on setup and on language change, which the grid uses for
 * search and name sorting.
 */
using System;
using Rewired;
using Shelter.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook {

    public class GUIHandbookTutorialsGridElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {
        [SerializeField] private AutoLocalizedTextMeshProUGUI tutorialNameLabel;
        [SerializeField] private Color confirmedNameLabelColor;
        [SerializeField] private Color normalNameLabelColor;
        
        [SerializeField] private Button viewTutorialButton;
        [SerializeField] private Selectable targetSelectable;

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Color defaultBackgroundColor;
        [SerializeField] private Color selectedBackgroundColor;
        [SerializeField] private Color confirmedBackgroundColor;
        
        public event Action<GUIHandbookTutorialsGridElement> ViewTutorialClicked;
        public event Action<GUIHandbookTutorialsGridElement> Selected;

        public bool IsSelected { get; private set; }
        public bool IsConfirmed { get; private set; }
        
        public Selectable Selectable => targetSelectable;
        public ShelterTutorialConfigurationData TutorialConfigurationData { get; private set; }
        /// <summary>
        /// Lowercased localized title; it stays null until Setup has data to look up.
        /// </summary>
        public string TranslatedName { get; private set; }

        #region Mouse handling
        public void OnSelect(BaseEventData eventData) {
            SetSelected(true);
        }
        
        public void OnDeselect(BaseEventData eventData) {
            SetSelected(false);
        }
        
        public void OnPointerEnter(PointerEventData eventData) {
            SetSelected(true);
        }

        public void OnPointerExit(PointerEventData eventData) {
            SetSelected(false);
        }
        #endregion
        
        public void Setup(ShelterTutorialConfigurationData tutorialConfigurationData) {
            // Given the data it already holds, it returns at once, so reusing a pooled element for
            // the same tutorial skips the lookups.
            if (this.TutorialConfigurationData == tutorialConfigurationData) {
                return;
            }
            
            this.TutorialConfigurationData = tutorialConfigurationData;
            // The label receives the localization ID itself, not the translated text.
            tutorialNameLabel.text = tutorialConfigurationData.TutorialTitleID;

            // Computes TranslatedName right away instead of waiting for a language-change event.
            HandleOnLanguageChange(Localization.language);
        }

        /// <summary>
        /// Every call refreshes the background, and Selected fires on each call with true, even
        /// when the element was already selected.
        /// </summary>
        public void SetSelected(bool selected) {
           IsSelected = selected;
           
           UpdateBackground();
           
           if (IsSelected == true) {
               Selected?.Invoke(this);
           }
        }
        
        public void SetConfirmed(bool confirmed) {
            tutorialNameLabel.color = confirmed ? confirmedNameLabelColor : normalNameLabelColor;
            IsConfirmed = confirmed;

            UpdateBackground();
        }

        private void UpdateBackground() {
            // Confirmed outranks selected, so a confirmed element keeps its color on hover or
            // deselect.
            if (IsConfirmed == true) {
                backgroundImage.color = confirmedBackgroundColor;
            }
            else if (IsSelected == true) {
                backgroundImage.color = selectedBackgroundColor;
            }
            else {
                backgroundImage.color = defaultBackgroundColor;
            }
        }

        #region Monobehaviour
        /// <summary>
        /// The listeners exist only while the element is enabled, so hidden pooled elements ignore
        /// language changes and button clicks.
        /// </summary>
        protected virtual void OnEnable() {
            Localization.OnLanguageChange += HandleOnLanguageChange;
            viewTutorialButton.onClick.AddListener(ViewTutorialButtonHandleOnClick);
        }

        protected virtual void OnDisable() {
            Localization.OnLanguageChange -= HandleOnLanguageChange;
            viewTutorialButton.onClick.RemoveListener(ViewTutorialButtonHandleOnClick);
        }

        /// <summary>
        /// Called by the grid each frame; a joystick accept counts as a click only on a selected
        /// element.
        /// </summary>
        public void HandleUpdate() {
            if (IsSelected == true && Game.Input.JoystickControl == true &&
                Game.Input.ShelterHandbookAccept.GetButtonDown()) {
                ViewTutorialButtonHandleOnClick();
            }
        }

        #endregion

        private void ViewTutorialButtonHandleOnClick() {
            ViewTutorialClicked?.Invoke(this);
        }

        private void HandleOnLanguageChange(string newLanguage) {
            // Logs an error and returns when there is no data, for example if the language changes
            // before Setup.
            if (Extensions.IsNull(TutorialConfigurationData) == true) {
                Debug.LogError("TutorialConfigurationData is null, early return.", this);
                return;
            }
            
            TranslatedName = Localization.Get(TutorialConfigurationData.TutorialTitleID).ToLowerInvariant();
        }
    }
}
