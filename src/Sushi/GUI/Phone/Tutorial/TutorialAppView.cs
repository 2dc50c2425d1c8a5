/*
 * Runs the phone's tutorial app, which switches between a list of tutorial blocks and a full view
 * that plays one tutorial video. InitView creates one video player and one playback controller
 * that it shares with the full view, and every change of view is reported to that controller. Game
 * time is paused when a full view is requested, or inside the callback given to fullView.Show.
 * TryResumeTime unpauses it before leaving the full view. Update pushes the video time to the full
 * view and routes joystick input to whichever panel is open.
 */
using Baking.GUI.PhoneUI;
using Sushi.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using LanleTix;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App View")]
    public class TutorialAppView : MobileAppView, ITutorialBlockEventsListener
    {
        [SerializeField] private VideoPlayer videoPlayer;

        [Header("Tutorial View")]
        [SerializeField] private GUIListView listView;
        [SerializeField] private GUIFullView fullView;

        private TutorialAppVideoPlayer player;
        private VideoPlaybackController playbackController;

        protected override bool ShouldDisplayVirtualCursor => false;

        protected override void InitView()
        {
            base.InitView();

            // The player must exist before the controller, and the controller before fullView.Init
            // receives it.
            player = new TutorialAppVideoPlayer(videoPlayer);
            playbackController = new VideoPlaybackController(player);

            listView.Init(this);
            // Closing the full view returns to the list with animation.
            fullView.Init(() => ShowListView(false), playbackController);
        }

        private void Update()
        {
            if (!Active)
            {
                return;
            }

            if (fullView.IsOpen)
            {
                fullView.UpdateVideoTime(player.Time);
            }

            if (Game.Input.JoystickControl)
            {
                if (fullView.IsOpen && listView.IsOpen)
                {
                    // this situation should never happen
                    return;
                }

                if (fullView.IsOpen)
                {
                    fullView.HandleJoystickInput();
                }
                else if (listView.IsOpen)
                {
                    listView.HandleJoystickInput();
                }
            }
        }

        protected override void OnHideView()
        {
            base.OnHideView();

            // Stops the video and clears the block references, then resumes time if the full view
            // was open.
            playbackController.OnApplicationClosed();
            TryResumeTime();
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            // Reopening the app always starts on the list, without animation.
            ShowListView(true);

            listView.UpdateTutorialUnlockStatus();
            listView.SelectFirstItem();
            playbackController.OnPhoneShown();
        }

        public override void OnPhoneHidden()
        {
            TryResumeTime();

            playbackController.OnPhoneHidden();
        }

        public override bool Back()
        {
            // Back first closes the full view, then collapses an open category, and only then
            // leaves the app.
            TryResumeTime();

            if (fullView.IsOpen)
            {
                ShowListView(false);
                return true;
            }

            if (listView.IsOpen && listView.TryCollapseActiveCategory())
            {
                return true;
            }

            return base.Back();
        }

        /// <summary>
        /// Shows the list of tutorials.
        /// </summary>
        /// <param name="instant">If set to true no animation will be played.</param>
        private void ShowListView(bool instant)
        {
            // Must run before fullView.Hide, because TryResumeTime checks fullView.IsOpen.
            TryResumeTime();

            fullView.Hide(instant);
            listView.Show();
            playbackController.OnShowListView();
        }

        public void ShowFullView(TutorialConfiguration tutorialData)
        {
            Singleton<GameManager>.Me.PauseTime();

            // listView.Hide is passed as the callback, so the list hides when the full view calls
            // it.
            fullView.Show(tutorialData, listView.Hide);
            playbackController.OnShowFullView(tutorialData);
        }

        private void ShowFullView(GUITutorialBlock source)
        {
            // For block clicks, hiding the list and pausing time both wait for the full view's
            // callback.
            fullView.Show(source, () =>
            {
                listView.Hide();
                Singleton<GameManager>.Me.PauseTime();
            });

            playbackController.OnShowFullView(source);
        }

        public void OnTutorialBlockClicked(GUITutorialBlock block)
        {
            ShowFullView(block);
        }

        public void OnBlockHoverStart(GUITutorialBlock block)
        {
            playbackController.OnBlockHoverStart(block);
        }

        public void OnBlockHoverEnd(GUITutorialBlock block)
        {
            playbackController.OnBlockHoverEnd(block);
        }

        /// <summary>
        /// Unpauses only while the full view is open, matching the pause made for it.
        /// </summary>
        private void TryResumeTime()
        {
            if (fullView.IsOpen)
            {
                Singleton<GameManager>.Me.UnpauseTime();
            }
        }
    }
}
