/*
 * Tutorial list screen of the phone. On show it fills the unlocked and total counters, populates
 * the list, restores the last chosen tutorial and subscribes to selection; selecting a completed
 * tutorial hides the phone, shows that tutorial shortly after, and reopens the phone when the
 * tutorial view closes. It also carries a pushed-notification flag set and cleared through
 * IPushNotification.
 */
using Baking.Data;
using CS.GUI;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Tutori
{
    public class TutorialsListView : MobileAppView, IPushNotification
    {
        [SerializeField] private UIBakingTutorialsElementsList tutorialElementsList;
        [SerializeField] private Scrollbar contentScrollbar;
        [SerializeField] private float scrollSpeed;
        [SerializeField] private TextMeshProUGUI unlockedTutorialsCountLabel;
        [SerializeField] private TextMeshProUGUI allTutorialsCountLabel;

        /// <summary>
        /// Default selection until InitView or a user choice replaces it.
        /// </summary>
        private string lastSelectedID = "Introduction/Welcome";

        public bool PushedNotification { get; private set; } = false;

        protected override void InitView()
        {
            base.InitView();
            // Takes the first completed entry in collection order; the default ID stays when none
            // is completed.
            var lastCompletedTutorial = Game.Services.GetService<BakingService>().Data.BakingTutorialData.TutorialDataCollection.FirstOrDefault(x => x.Completed);
            lastSelectedID = lastCompletedTutorial?.ID ?? lastSelectedID;
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // Forces the layout to rebuild at once so sizes are right in the frame the view
            // appears.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

            Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);

            //Set counter
            int nrTutorialsUnlocked = Game.Services.GetService<BakingService>().Data.BakingTutorialData.TutorialDataCollection.Count(x => x.Completed);
            // The total comes from the tutorial configuration, while the unlocked count comes from
            // the saved completion data.
            int nrTutorialsAll = Game.Configurations.Baking.Tutorial.TutorialDataCollectionRead.Count;
            allTutorialsCountLabel.text = nrTutorialsAll.ToString();
            unlockedTutorialsCountLabel.text = nrTutorialsUnlocked.ToString();

            tutorialElementsList.Populate();
            // A selection is only restored when at least one tutorial is completed.
            if (nrTutorialsUnlocked > 0)
            {
                // Make sure the hidden tutorial is not selected by default
                if (!Game.Services.GetService<BakingService>().Data.BakingTutorialData.TutorialDataCollection.Any(x => x.ID == lastSelectedID))
                {
                    // Select first tutorial if last hidden one was the one selected on the list
                    lastSelectedID = Game.Services.GetService<BakingService>().Data.BakingTutorialData.TutorialDataCollection.First().ID;
                }

                tutorialElementsList.SetSelectedElement(lastSelectedID);
            }

            // Attached on every show and detached on hide or when the phone window closes;
            // DetachFromEvents also removes itself from WindowClosed, so a second detach only
            // removes handlers that are no longer there.
            AttachToEvents();
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            DetachFromEvents();
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(contentScrollbar, scrollSpeed, true, true);
            }
        }

        private void AttachToEvents()
        {
            tutorialElementsList.ElementSelected += HandleOnElementSelected;

            PhoneController.Me.WindowClosed += DetachFromEvents;
        }

        private void DetachFromEvents()
        {
            tutorialElementsList.ElementSelected -= HandleOnElementSelected;

            PhoneController.Me.WindowClosed -= DetachFromEvents;
        }

        private void HandleOnElementSelected(UIBakingTutorialListElement selectedElement)
        {
            // A null element gives an empty ID to present but keeps the previous lastSelectedID.
            string tutorialId = selectedElement?.TutorialID ?? string.Empty;

            lastSelectedID = selectedElement?.TutorialID ?? lastSelectedID;

            PresentTutorial(tutorialId);
        }

        /// <summary>
        /// Shows the tutorial invoking its manager. We need this method because any tutorial can be unlocked but is not mandatory for the user to play it and visualize it
        /// </summary>
        /// <param name="tutorialID"></param>
        private void PresentTutorial(string tutorialID)
        {
            BakingService service = Game.Services.GetService<BakingService>();
            BakingTutorialData data = service.Data.BakingTutorialData.FindDataForTutorial(tutorialID);

            // Only tutorials found in the saved data and marked completed are shown; otherwise the
            // call does nothing.
            if (data != null && data.Completed)
            {
                data.SetShownInTutorialsWindow();

                PhoneController.Me.HideWindow();
                // The tutorial appears 0.3 seconds after the phone window is hidden.
                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    Game.UIFacade.ShowBakingTutorialImmediate(tutorialID);
                }, 0.3f);
                // Subscribed each time a tutorial is presented; CallBackPhone unsubscribes itself,
                // so the phone reopens once per tutorial closed.
                LanleTix.TemporalSingleton<BakingUI>.Me.BakingTutorials.TutorialView.OnHideTutorial += CallBackPhone;
            }
        }

        private void CallBackPhone()
        {
            LanleTix.TemporalSingleton<BakingUI>.Me.BakingTutorials.TutorialView.OnHideTutorial -= CallBackPhone;
            PhoneController.Me.ForceShowPhone();
        }

        public void OnPushNotification()
        {
            // Set by the notification system; MarkAsRead clears it again.
            PushedNotification = true;
        }

        public void MarkAsRead()
        {
            PushedNotification = false;
        }
    }
}
