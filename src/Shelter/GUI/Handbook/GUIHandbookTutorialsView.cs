/*
 * Runs the handbook's tutorials page by wiring a tutorials grid, a search field, sort controls and
 * a presentation panel together, and drives them while the page is active. Opening the handbook
 * spawns the grid and subscribes to grid, search and sort events; closing the handbook
 * unsubscribes them. Becoming the active view also hooks the search field to a gamepad text-entry
 * window, and the text that window returns is written back into the field. Search text and sort
 * clicks go to the grid, and the navigation setters are refreshed after changes to the shown
 * entries.
 */
namespace Shelter.GUI.Handbook
{
    using System.Collections.Generic;
    using CS.GUI;
    using Shelter.Tutorial;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using LanleTix;

    public class GUIHandbookTutorialsView : GUIHandbookViewBase
    {
        private GUISteamGamepadInputHandler gamepadInputHandler;
        /// <summary>
        /// The handler is created and initialized on first access, so every caller gets one,
        /// including OnDestroy, even if Initialize never ran.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                if (gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }

                return gamepadInputHandler;
            }
        }

        [SerializeField]
        private GUIHandbookTutorialsGrid tutorialsGrid;

        [SerializeField]
        private GUIHandbookTutorialPresentation tutorialPresentation;

        [SerializeField]
        private TMPro.TMP_InputField searchInputField;

        [SerializeField]
        private List<GUIHandbookSortControl> recipesGridContentSortControls;

        [SerializeField]
        private GameObject selectInputHint;

        [SerializeField]
        private List<GUINavigationSetter> navigationSetters;

        /// <summary>
        /// Reports keyboard use while the search field holds the event system's selection.
        /// </summary>
        public override bool IsUsingKeyboardInput => EventSystem.current?.currentSelectedGameObject == this.searchInputField?.gameObject;

        public override void Initialize()
        {
            base.Initialize();

            this.tutorialsGrid.Initialize();
            GamepadInputHandler.Init();
        }

        private void OnDestroy()
        {
            this.GamepadInputHandler.Deinit();
        }

        public override void BecameActiveView()
        {
            base.BecameActiveView();

            this.UpdateGridSortControlsSelectedState();
            // Selecting the search field opens the gamepad text-entry window. The matching
            // removals in BecameInactiveView limit these two subscriptions to the time the page is
            // active.
            this.searchInputField.onSelect.AddListener(this.GamepadInputHandler.OpenWindow);
            this.GamepadInputHandler.WindowClosed += this.OnGamepadInputReceived;
            // Clearing the selection leaves the search field unselected when the page becomes
            // active, so IsUsingKeyboardInput starts out false.
            EventSystem.current.SetSelectedGameObject(null);

            this.selectInputHint.SetActiveWithNullCheck(true);
        }

        public override void BecameInactiveView()
        {
            base.BecameInactiveView();

            this.selectInputHint.SetActiveWithNullCheck(false);
            this.searchInputField.onSelect.RemoveListener(this.GamepadInputHandler.OpenWindow);
            this.GamepadInputHandler.WindowClosed -= this.OnGamepadInputReceived;
        }

        public override void HandbookBeforeOpen()
        {
            base.HandbookBeforeOpen();

            this.tutorialsGrid.TutorialPresentationRequested += this.HandleOnTutorialPresentationRequested;
            this.tutorialsGrid.SpawnTutorials();
            this.tutorialsGrid.ConfirmFirstElement();
            this.searchInputField.onValueChanged.AddListener(this.SearchInputFieldOnValueChanged);
            // The navigation refresh is put off until the next frame, after the tutorials spawned
            // above exist.
            Game.Coroutines.StartWaitForNextFrame(this.UpdateNavigationSetters);

            foreach (var sortControl in this.recipesGridContentSortControls)
            {
                sortControl.Clicked += this.TutorialsSortControlOnClicked;
            }
        }

        /// <summary>
        /// Called when the gamepad window closes; the text it returns replaces the contents of the
        /// search field.
        /// </summary>
        private void OnGamepadInputReceived(string desiredText)
        {
            this.searchInputField.text = desiredText;
            this.UpdateNavigationSetters();
        }

        private void UpdateNavigationSetters()
        {
            foreach (var navigationSetter in navigationSetters)
            {
                navigationSetter.UpdateNavigation();
            }
        }

        public override void HandbookAfterClose()
        {
            base.HandbookAfterClose();

            this.tutorialsGrid.TutorialPresentationRequested -= this.HandleOnTutorialPresentationRequested;
            this.searchInputField.onValueChanged.RemoveListener(this.SearchInputFieldOnValueChanged);

            foreach (var sortControl in this.recipesGridContentSortControls)
            {
                sortControl.Clicked -= this.TutorialsSortControlOnClicked;
            }
        }

        public override void HandleUpdate()
        {
            if (this.IsActiveView)
            {
                this.HandleInput();

                this.tutorialsGrid.HandleUpdate();
            }
        }

        private void HandleOnTutorialPresentationRequested(ShelterTutorialConfigurationData tutorialConfigurationData)
        {
            this.tutorialPresentation.ShowTutorial(tutorialConfigurationData);
        }

        /// <summary>
        /// Applying the sort and then re-marking the controls leaves only the control whose
        /// SortType equals the grid's current sort shown as selected.
        /// </summary>
        private void TutorialsSortControlOnClicked(GUIHandbookSortControl<GenericGridContentSortType> control)
        {
            this.tutorialsGrid.ApplySortType(control.SortType);
            this.UpdateGridSortControlsSelectedState();
        }

        /// <summary>
        /// Each edit of the search text refilters the grid, which can change the entries shown, so
        /// the navigation links are rebuilt after it.
        /// </summary>
        private void SearchInputFieldOnValueChanged(string searchValue)
        {
            this.tutorialsGrid.ApplySearch(searchValue);
            this.UpdateNavigationSetters();
        }

        private void UpdateGridSortControlsSelectedState()
        {
            foreach (var sortControl in this.recipesGridContentSortControls)
            {
                sortControl.SetSelected(sortControl.SortType == this.tutorialsGrid.CurrentSortType);
            }
        }

        /// <summary>
        /// When joystick control is on and a grid element is selected, each update asks
        /// GUISelectionUtils to make that element the joystick's default selection.
        /// </summary>
        private void HandleInput()
        {
            if (Game.Input.JoystickControl && !this.tutorialsGrid.SelectedElement.IsNull())
            {
                GUISelectionUtils.TrySelectDefaultElementForJoystick(this.tutorialsGrid.SelectedElement.gameObject);
            }
        }
    }
}
