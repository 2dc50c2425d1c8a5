/*
 * Plays one AnimationClip on its GameObject by sampling it by hand each frame, forward or in
 * reverse, with scaled or unscaled time and optional looping. Any Animator on the object only
 * serves clip editing in the editor and is disabled in Start and OnValidate. Play and PlayReverse
 * start a clip and record finished and interrupted callbacks, and starting another clip during
 * playback fires the interrupted ones first. The component enables itself so Update runs while
 * playing and disables itself when the clip ends, stops or is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    public class SimpleAnimator : MonoBehaviour, IAnimationClipSource
    {
        [HelpBox("Add an Animator component and fill clips list to edit animations through Animation window. " +
            "It is not needed and will be disabled/removed at runtime.",
            HelpBoxMessageType.Info)]
        [Header("Editor only")]
        [SerializeField] private Animator animator;
        [SerializeField] protected List<AnimationClip> clips;

        [Header("Runtime settings")]
        [SerializeField] private bool useUnscaledTime;
        [Tooltip("Default clip to be played on Start.")]
        [SerializeField] private AnimationClip defaultClip;
        [SerializeField] private bool loopAnimation;

        private List<Action> finishedCallbacks = new List<Action>();
        private List<Action> interruptedCallbacks = new List<Action>();

        private float animationTime = 0f;
        private AnimationClip currentClip;

        private int lastUpdateFrame;
        private bool delayFrame;
        private bool isReversed;

        /// <summary>
        /// Requires the component to be enabled, so a clip counts as not playing once completion or
        /// StopAnimation has disabled it.
        /// </summary>
        public bool IsPlaying => enabled && currentClip != null && currentClip.length > animationTime;

        protected virtual void Start()
        {
            if (animator != null)
                animator.enabled = false;

            if (defaultClip)
                Play(defaultClip);
        }

        protected virtual void OnValidate()
        {
            if (animator == null)
                animator = GetComponent<Animator>();

            if (animator != null)
                animator.enabled = false;

            // Keeps the default clip in the editor clip list so it shows in the Animation window.
            if (defaultClip != null && !clips.Contains(defaultClip))
                clips.Add(defaultClip);
        }

        public void Play(AnimationClip clip, Action finishedCallback = null, Action interruptedCallback = null)
        {
            PlayInternal(clip, false, finishedCallback, interruptedCallback);
        }

        public void PlayReverse(AnimationClip clip, Action finishedCallback = null, Action interruptedCallback = null)
        {
            PlayInternal(clip, true, finishedCallback, interruptedCallback);
        }

        private void PlayInternal(AnimationClip clip, bool reversed, Action finishedCallback = null, Action interruptedCallback = null)
        {
            // Replaying the same clip in the same direction keeps its progress and only adds
            // callbacks not registered yet, a null one included.
            if(currentClip == clip && IsPlaying && isReversed == reversed)
            {
                if (!finishedCallbacks.Contains(finishedCallback))
                    finishedCallbacks.Add(finishedCallback);

                if (!interruptedCallbacks.Contains(interruptedCallback))
                    interruptedCallbacks.Add(interruptedCallback);

                return;
            }

            // Interrupted callbacks fire only if the old clip was still playing; both lists are
            // then reset for the new clip. Null entries are stored but skipped when invoked.
            if (IsPlaying)
                InvokeCallbacks(interruptedCallbacks);

            ClearCallbacks();
            finishedCallbacks.Add(finishedCallback);
            interruptedCallbacks.Add(interruptedCallback);

            currentClip = clip;
            // Reverse playback starts at the clip's end and counts down to 0.
            animationTime = reversed ? clip.length : 0f;
            isReversed = reversed;
            enabled = true;

            // The starting pose is sampled at once, so it shows before the first Update.
            currentClip.SampleAnimation(gameObject, animationTime);
            // If this object has not updated yet this frame, its coming Update is skipped. Either
            // way, the clip holds its starting pose for the frame in which it was started.
            delayFrame = lastUpdateFrame < Time.frameCount;
        }

        public void StopAnimation()
        {
            if (IsPlaying)
            {
                InvokeCallbacks(interruptedCallbacks);
                ClearCallbacks();
            }

            currentClip = null;
            enabled = false;
        }

        private void InvokeCallbacks(List<Action> callbacks)
        {
            // Iterates over a copy, so a callback that changes the lists by playing or stopping
            // does not break the loop.
            foreach (var callback in callbacks.ToArray())
            {
                callback?.Invoke();
            }
        }

        private void ClearCallbacks()
        {
            interruptedCallbacks.Clear();
            finishedCallbacks.Clear();
        }

        private void Update()
        {
            lastUpdateFrame = Time.frameCount;

            if (delayFrame)
            {
                delayFrame = false;
                return;
            }

            if(currentClip == null)
            {
                enabled = false;
                return;
            }

            float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

            if (isReversed)
                deltaTime = -deltaTime;

            // Clamped to the range 0 to length, so a big step lands exactly on the end: with
            // length 1.0, time 0.95 and delta 0.1, time becomes 1.0 and playback completes.
            animationTime = Mathf.Clamp(animationTime + deltaTime, 0, currentClip.length);
            currentClip.SampleAnimation(gameObject, animationTime);

            if (IsPlaybackComplete())
            {
                // When looping, time is reset for the next frame and the finished callbacks never
                // fire.
                if (loopAnimation)
                {
                    OnLoopCompleted();
                    return;
                }

                OnAnimationCompleted();
            }
        }

        private void OnAnimationCompleted()
        {
            enabled = false;
            // The callbacks are copied and the lists cleared before invoking, so a callback that
            // calls Play keeps the callbacks it registers.
            var callbacks = new List<Action>(finishedCallbacks);
            ClearCallbacks();
            InvokeCallbacks(callbacks);
        }

        private bool IsPlaybackComplete()
        {
            if (isReversed)
                return animationTime <= 0;

            return currentClip.length <= animationTime;
        }

        private void OnLoopCompleted()
        {
            if (isReversed)
            {
                animationTime = currentClip.length;
                return;
            }

            animationTime = 0f;
        }

        /// <summary>
        /// Gives Unity's Animation window the editor clip list, without nulls and without clips
        /// already in the results.
        /// </summary>
        public void GetAnimationClips(List<AnimationClip> results)
        {
            foreach (var clip in clips)
            {
                if (clip != null && !results.Contains(clip))
                    results.Add(clip);
            }
        }
    }
}
