/*
 * Decides what the shared tutorial video player plays. In list mode it plays the hovered block's
 * clip muted and stops when nothing is hovered. In full view it plays the chosen clip with sound
 * unless force-muted, and pauses and resumes with phone visibility. The view reports hover, list,
 * full-view and phone events in order, and the controller keeps the hovered and clicked blocks
 * between them.
 */
using Sushi.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Time = UnityEngine.Time;

namespace Sushi.GUI.Phone.Tutorial
{
    public class VideoPlaybackController : IFullViewModel, IAudioMutable
    {
        private readonly TutorialAppVideoPlayer player;

        private GUITutorialBlock hoveredBlock;
        private GUITutorialBlock clickedBlock;
        private bool isForceMuted;
        private bool isFullView;

        /// <summary>
        /// Exposes only the force-mute flag; the player's real mute state also depends on whether
        /// the full view is open.
        /// </summary>
        public bool IsAudioMuted
        {
            get => isForceMuted;
            set
            {
                isForceMuted = value;
                UpdateAudioState();
            }
        }

        public bool IsPaused
        {
            get => player.IsPaused;
            set
            {
                // Pause or Resume is called only when the state changes, so repeated sets do
                // nothing.
                if (player.IsPaused != value)
                {
                    if (value)
                    {
                        player.Pause();
                    }
                    else
                    {
                        player.Resume();
                    }
                }
            }
        }

        public VideoPlaybackController(TutorialAppVideoPlayer player)
        {
            this.player = player;
        }

        public void OnPhoneHidden()
        {
            hoveredBlock = null;

            // Hover is always cleared, but playback pauses only in full view; a list preview is
            // left as it is.
            if (isFullView)
            {
                player.Pause();
            }
        }

        public void OnPhoneShown()
        {
            if (isFullView)
            {
                player.Resume();
            }
        }

        public void OnApplicationClosed()
        {
            hoveredBlock = null;
            clickedBlock = null;

            player.Stop();
        }

        public void OnBlockHoverStart(GUITutorialBlock block)
        {
            hoveredBlock = block;
            CheckHoveredBlockPlayback();
        }

        public void OnBlockHoverEnd(GUITutorialBlock block)
        {
            // An end event for a block that is no longer hovered is ignored, so it cannot stop the
            // newer preview.
            if (hoveredBlock == block)
            {
                hoveredBlock = null;
                CheckHoveredBlockPlayback();
            }
        }

        public void OnShowListView()
        {
            isFullView = false;
            clickedBlock = null;

            UpdateAudioState();
            // Replaces the full-view clip with the hovered block's clip, or stops playback, and
            // then unpauses in case the full view was paused.
            CheckHoveredBlockPlayback();

            IsPaused = false;
        }

        public void OnShowFullView(TutorialConfiguration tutorialData)
        {
            OnShowFullView(tutorialData.Video);
        }

        public void OnShowFullView(GUITutorialBlock source)
        {
            clickedBlock = source;

            OnShowFullView(source.Data.Clip);
        }

        private void OnShowFullView(VideoClip clip)
        {
            IsPaused = false;
            isFullView = true;

            UpdateAudioState();
            player.Play(clip, OnPlaybackStart);
        }

        private void UpdateAudioState()
        {
            // The player is muted when force-muted or outside the full view. In the list view with
            // no force-mute it is muted; in full view with no force-mute it has sound.
            player.IsAudioMuted = isForceMuted || !isFullView;
        }

        private void CheckHoveredBlockPlayback()
        {
            // Hover changes are ignored while the full view owns the player.
            if (isFullView)
            {
                return;
            }

            VideoClip desiredClip = null;

            if (hoveredBlock != null)
            {
                desiredClip = hoveredBlock.Data.Clip;
            }

            if (desiredClip == null)
            {
                if (!player.IsStopped)
                {
                    player.Stop();
                }
            }
            else if (!player.IsPlaying(desiredClip))
            {
                // Starts the clip only when it is not already playing, so repeated hovers do not
                // restart it.
                player.Play(desiredClip, OnPlaybackStart);
            }
        }

        private void OnPlaybackStart()
        {
            // The clicked block takes priority over the hovered block for the start notification.
            if (clickedBlock != null)
            {
                clickedBlock.OnVideoStarted();
            }
            else if (hoveredBlock != null)
            {
                hoveredBlock.OnVideoStarted();
            }
        }
    }
}
