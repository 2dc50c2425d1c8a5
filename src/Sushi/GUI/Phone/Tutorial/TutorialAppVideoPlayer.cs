/*
 * Wraps a Unity VideoPlayer for the tutorial app and keeps pause and mute state across clip
 * changes. Play prepares a new clip asynchronously; when preparation completes, it starts the clip
 * unless paused and runs the start callback once. Replaying the current clip rewinds it instead.
 * Stop clears the clip, which is what IsStopped reports.
 */
using System;
using Shelter;
using UnityEngine;
using UnityEngine.Video;

namespace Sushi.GUI.Phone.Tutorial
{
    public class TutorialAppVideoPlayer : IAudioMutable
    {
        private readonly VideoPlayer videoPlayer;

        private Action onStartAction;
        private bool isPaused;
        private bool isMuted;

        public bool IsStopped => videoPlayer.clip == null;
        public float Time => (float) videoPlayer.time;

        public bool IsAudioMuted
        {
            get => isMuted;
            set
            {
                isMuted = value;
                UpdateAudio();
            }
        }
        public bool IsPaused => isPaused;

        public TutorialAppVideoPlayer(VideoPlayer videoPlayer)
        {
            this.videoPlayer = videoPlayer;
            videoPlayer.prepareCompleted += VideoPlayerOnPrepareCompleted;
        }

        private void VideoPlayerOnPrepareCompleted(VideoPlayer source)
        {
            // If Pause came while preparing, the clip is prepared but not started, and Resume
            // starts it later.
            if (!isPaused)
            {
                videoPlayer.Play();
            }
            
            onStartAction?.Invoke();
            // Cleared so the callback runs once per Play.
            onStartAction = null;
        }

        public bool IsPlaying(VideoClip clip)
        {
            return videoPlayer.isPlaying && videoPlayer.clip == clip;
        }

        public void Play(VideoClip clip, Action onStart)
        {
            // The same clip is not prepared again, and onStart runs at once rather than on
            // preparation.
            if (videoPlayer.clip == clip)
            {
                // play the same one
                RestartCurrentClip();

                onStart?.Invoke();
                return;
            }

            // A new clip always starts unpaused.
            isPaused = false;
            videoPlayer.Stop();
            
            onStartAction = onStart;
            videoPlayer.clip = clip;
            
            // Mute and volume are applied before Prepare, so the clip starts with them.
            UpdateAudio();
            
            videoPlayer.Prepare();
        }

        public void Stop()
        {
            videoPlayer.Stop();
            // Drops any pending start callback. A null clip makes IsStopped true and Resume a
            // no-op.
            onStartAction = null;
            videoPlayer.clip = null;
        }

        public void Pause()
        {
            isPaused = true;
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Pause();
            }
        }

        public void Resume()
        {
            isPaused = false;
            
            if (!videoPlayer.isPlaying && videoPlayer.clip != null)
            {
                videoPlayer.Play();
            }
        }

        private void UpdateAudio()
        {
            // Only audio track 0 is muted and set.
            videoPlayer.SetDirectAudioMute(0, isMuted);
            
            // Volume is read from the global "audio"/"sounds" setting, 0 if absent, each time
            // UpdateAudio runs: on every new clip and every mute change.
            float soundVolume = CS.Settings.INI.GlobalConfig.GetFloat("audio", "sounds", 0f);
            videoPlayer.SetDirectAudioVolume(0, soundVolume);
        }

        private void RestartCurrentClip()
        {
            // Rewinds to the first frame, and resumes if paused so the replay actually plays.
            videoPlayer.frame = 0;
            if (isPaused)
            {
                Resume();
            }
        }
    }
}
