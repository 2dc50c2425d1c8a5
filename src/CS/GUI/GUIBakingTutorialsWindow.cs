/*
 * A browsable list of baking tutorials, with a view that shows the selected one. OpenWindow stores
 * a close callback and attaches the selection and exit handlers. It then fills the list and
 * selects the last unlocked tutorial from the saved baking data. Each selection presents that
 * tutorial's configuration and, if the saved tutorial is completed, marks it as shown in this
 * window. Update scrolls the content and closes on UI cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIBakingTutorialsWindow : GUIGenericWindow
    {
        #region Fields

        [SerializeField]
        private UIBakingTutorialsElementsList tutorialElementsList;
        [SerializeField]
        private GUIBakingTutorialView tutorialView;
        [SerializeField]
        private Button exitButton;
        [SerializeField]
        private Scrollbar contentScrollbar;
        [SerializeField]
        private float scrollSpeed;

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the pop-up, this callback is not cleared after use, so each CloseWindow invokes
        /// whatever was stored by the last OpenWindow.
        /// </summary>
        private Action ClosedCallbackToInvoke { get; set; }

        /// <summary>
        /// Overrides the base setting so the cursor is hidden while a joystick is in use.
        /// </summary>
        protected override bool ShouldHideCursorForJoystick => true;

        #endregion

        #region Methods

        public void OpenWindow(Action closedCallbackToInvoke)
        {
            base.OpenWindow();

            ClosedCallbackToInvoke = closedCallbackToInvoke;

            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            // Handlers are attached before the list is filled and an element selected, so any
            // ElementSelected raised during those calls reaches HandleOnElementSelected.
            AttachToEvents();
            tutorialElementsList.Populate();
            tutorialElementsList.SetSelectedElement(Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.LastUnlockedTutorialID);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            DetachFromEvents();
            ClosedCallbackToInvoke?.Invoke();
        }

        protected virtual void Update()
        {
            // Runs every frame while the window updates and scrolls the content scrollbar at
            // scrollSpeed.
            FakeCanvasPointer.ControlVerticalScroll(contentScrollbar, scrollSpeed);

            if (Game.Input.UICancel.GetButtonDown())
            {
                CloseWindow();
            }
        }

        private void AttachToEvents()
        {
            tutorialElementsList.ElementSelected += HandleOnElementSelected;
            exitButton?.onClick.AddListener(CloseWindow);
        }

        private void DetachFromEvents()
        {
            tutorialElementsList.ElementSelected -= HandleOnElementSelected;
            exitButton?.onClick.RemoveListener(CloseWindow);
        }

        private void HandleOnElementSelected(UIBakingTutorialListElement selectedElement)
        {
            // A null selection is passed on as an empty ID instead of null.
            PresentTutorial(selectedElement?.TutorialID ?? string.Empty);
        }

        private void PresentTutorial(string tutorialID)
        {
            Baking.BakingTutorialConfigurationData tutorialData = Game.Configurations.Baking.Tutorial.FindTutorialData(tutorialID);

            // The tutorial view is hidden whenever no configuration is found for the ID, and shown
            // otherwise.
            tutorialView.gameObject.SetActive(tutorialData != null);

            if (tutorialData != null)
            {
                tutorialView.Present(tutorialData, true);
            }

            Baking.Data.BakingTutorialData data = Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.FindDataForTutorial(tutorialID);

            // Only completed tutorials are marked as shown; saved entries that are missing or not
            // completed are left alone.
            if (data != null && data.Completed)
            {
                data.SetShownInTutorialsWindow();
            }
        }

        #endregion
    }
}
