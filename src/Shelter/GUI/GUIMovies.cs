/*
 * Plays a cutscene video from an asset bundle with subtitles, a skip hint and two faders. Play
 * refuses while a movie is active; otherwise one coroutine loads the bundle, prepares the clip,
 * fades to black, locks input, audio and time, and loops until the clip ends or is skipped.
 * Afterwards it releases its bundle reference, restores the game state and calls onEnd. If the
 * clip fails to load, onEnd runs without anything being locked. Locking and restoring are both
 * skipped during the next-day coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using CS.Settings.INI;
using UnityEngine;
using UnityEngine.Video;

namespace Shelter.GUI
{
    public class GUIMovies : MonoBehaviour
    {
        [Header("Movies")]
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private GUISubtitles subtitles;
        [SerializeField] private int smallJump = 1;
        [SerializeField] private int bigJump = 5;
        [SerializeField] private CanvasGroup skipHintCanvasGroup;
        [SerializeField] private float skipHintVisibilityTime;
        [SerializeField] private GUIFader totalFader;
        [SerializeField] private GUIFader movieFader;

        [Header("Debug")]
        [SerializeField] private bool displayDebug = false;


        private float skipHintTimeCounter;
        private Coroutine playbackCoroutine;

        public bool IsActive => IsPlaying || IsPreparing;
        /// <summary>
        /// Frame 0 counts as playing, so a started clip that has not yet advanced still counts.
        /// </summary>
        public bool IsPlaying => videoPlayer.clip != null && (videoPlayer.frame == 0 || videoPlayer.isPlaying);
        /// <summary>
        /// True from Play until the clip counts as playing, i.e. while the bundle loads or the clip
        /// prepares.
        /// </summary>
        public bool IsPreparing => playbackCoroutine != null && !IsPlaying;

        /// <summary>
        /// For example 30 s into a 120 s clip gives 0.25; with no clip it is 0.
        /// </summary>
        private float TimeElapsedPercentage => videoPlayer.clip == null ? 0 : (float)(videoPlayer.time / videoPlayer.clip.length);

        void Start()
        {
            if(!IsActive)
            {
                totalFader.InstantFadeOut();
                movieFader.InstantFadeOut();
                skipHintCanvasGroup.alpha = 0;
            }       
        }

        public void Play(MovieSettings movieSettings, Action onEnd, bool shouldHideLoadingScreen = false, bool kitchenFadeActive = false)
        {
            // A second Play while one is active is logged and dropped, and its onEnd is never
            // called.
            if (IsActive)
            {
                Debug.LogError("A movie is already playing!", this);
                return;
            }

            subtitles.SetData(movieSettings.Subtitles);

            skipHintTimeCounter = 0;
            skipHintCanvasGroup.alpha = 0;
            totalFader.InstantFadeOut();
            movieFader.InstantFadeOut();
            playbackCoroutine = StartCoroutine(LoadAndPlayVideo(movieSettings, onEnd, shouldHideLoadingScreen, kitchenFadeActive));
        }

        IEnumerator LoadAndPlayVideo(MovieSettings movieSettings, Action onEnd, bool shouldHideLoadingScreen = false, bool kitchenFadeActive = false)
        {
            // Loads the bundle only if needed, then waits until no bundle at all is loading, not
            // just this one.
            if (!Game.AssetBundles.IsAssetBundleLoaded(movieSettings.VideoClip.AssetBundleName))
            {
                Game.AssetBundles.LoadAssetBundle(movieSettings.VideoClip.AssetBundleName);
            }

            while (Game.AssetBundles.IsLoadingAnyAssetBundle)
            {
                yield return null;
            }

            var movieClip = Game.AssetBundles.LoadAsset<VideoClip>(movieSettings.VideoClip.AssetBundleName, movieSettings.VideoClip.AssetName);

            // If the clip is missing, the bundle reference is released and onEnd is still called.
            if (movieClip == null)
            {
                Game.AssetBundles.DecreaseAssetBundleReferenceCount(movieSettings.VideoClip.AssetBundleName);
                Game.AssetBundles.UnloadUnusedAssetBundles();
                playbackCoroutine = null;
                onEnd?.Invoke();
                yield break;
            }

            videoPlayer.clip = movieClip;
            videoPlayer.Prepare();
            // Track 0 takes the saved "sounds" volume, or 0 when it is absent.
            videoPlayer.SetDirectAudioVolume(0, GlobalConfig.GetFloat("audio", "sounds", 0.0f));
            while (!videoPlayer.isPrepared)
            {
                yield return null;
            }

            //Full black wait
            totalFader.FadeIn();

            // Playback starts only once the black overlay is almost opaque, hiding the switch.
            while (totalFader.Alpha < 0.99f)
            {
                yield return null;
            }

            OnPlaybackStart();
            videoPlayer.Play();

            movieFader.FadeIn();

            if (shouldHideLoadingScreen == true)
                Game.UIFacade.HideLoadingScreen();

            if(kitchenFadeActive == true)
            {
                bool fadeFinished = false;
                // Playback handling, including skip input, waits until the kitchen fade reports
                // completion.
                GUIKitchen.Me.FadeController.FadeOut(() => { fadeFinished = true; });

                while (fadeFinished == false)
                    yield return null;
            }

            //Play
            while (videoPlayer.frame == 0 || videoPlayer.isPlaying)
            {
                
                // A skip stops the player, which makes isPlaying false with a nonzero frame and
                // ends the loop.
                UpdatePlayback();
                yield return null;
            }

            videoPlayer.Stop();
            // Clearing the clip makes IsPlaying false; IsActive drops once playbackCoroutine is
            // nulled below.
            videoPlayer.clip = null;

            Game.AssetBundles.DecreaseAssetBundleReferenceCount(movieSettings.VideoClip.AssetBundleName);
            Game.AssetBundles.UnloadUnusedAssetBundles();

            movieFader.InstantFadeOut();
            totalFader.FadeOut();

            // Cleared before onEnd, so onEnd may start another movie.
            playbackCoroutine = null;
            OnPlaybackFinished();
            onEnd?.Invoke();
        }

        void UpdatePlayback()
        {

            // Skipping takes two presses: the first shows the hint, a second while it is visible
            // stops the video.
            if(Game.Input.UICancel.GetButtonDown(false))
            {
                if(skipHintCanvasGroup.alpha == 0)
                {
                    skipHintTimeCounter = 0;
                    skipHintCanvasGroup.alpha = 1;
                }            
                else
                {
                    videoPlayer.Stop();
                    return;
                }

            }            

            // The hint hides after skipHintVisibilityTime of unscaled time, which ignores the time
            // scale.
            if(skipHintTimeCounter > skipHintVisibilityTime && skipHintCanvasGroup.alpha == 1)
            {
                skipHintCanvasGroup.alpha = 0;
            }
            else
            {
                skipHintTimeCounter += Time.unscaledDeltaTime;
            }

            // Subtitles follow the video clock, so seeking moves them too.
            subtitles.UpdateTime((float)videoPlayer.time);
        }

        void OnPlaybackFinished()
        {
            // Both this and OnPlaybackStart bail out during the next-day coroutine.
            if (Game.CurrentShelterGameService.ShelterDayFlowManager.DuringNextDayCoroutine)
                return;

            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
            PhotoModeEffects.Me.BlockPhotomode = false;
            ActionsManager.Me.StandardActionsAreLocked = false;
            Game.KitchenServices.KitchenInput.EnableClick();
            GUIKitchen.Me.BlockPauseMenu(false);

            GameManager.Me.UnpauseTime();
        }

        void OnPlaybackStart()
        {
            if (Game.CurrentShelterGameService.ShelterDayFlowManager.DuringNextDayCoroutine)
                return;

            GUIKitchen.Me.BlockPauseMenu(true);
            Game.KitchenServices.KitchenInput.DisableClick();
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            PhotoModeEffects.Me.BlockPhotomode = true;
            ActionsManager.Me.StandardActionsAreLocked = true;
            DarkTonic.MasterAudio.MasterAudio.MuteEverything();
            MusicManager.Me.InstantMute(MusicManager.MusicMode.Radio);

            GameManager.Me.PauseTime();
        }

        void Pause()
        {
            videoPlayer.playbackSpeed = 0;
        }

        void Resume()
        {
            videoPlayer.playbackSpeed = 1;
        }

        /// <summary>
        /// Does nothing unless a clip counts as playing; clamped at 0, so rewinding 5 s from 3 s
        /// lands on 0.
        /// </summary>
        void Rewind(int seconds)
        {
            if (!IsPlaying)
                return;

            videoPlayer.time = Mathf.Max(0, (float)videoPlayer.time - seconds);
        }

        void FastForward(int seconds)
        {
            if (!IsPlaying)
                return;

            // Clamped to the clip length.
            videoPlayer.time = Mathf.Min((float)videoPlayer.clip.length, (float)videoPlayer.time + seconds);
        }

        void JumpTo(float clipLengthPercentage)
        {
            if (!IsPlaying)
                return;

            // 0.5 on a 120 s clip seeks to 60 s; values outside 0–1 are clamped first.
            clipLengthPercentage = Mathf.Clamp01(clipLengthPercentage);
            videoPlayer.time = (videoPlayer.clip.length * clipLengthPercentage);
        }
    }
}
