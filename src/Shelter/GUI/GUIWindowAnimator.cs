/*
 * Animator for a GUI window with one show and one hide clip. In the editor it keeps both clips in
 * the inherited clips list. It offers instant jumps to a clip's final pose and animated plays that
 * take optional finished and interrupted callbacks.
 */
using UnityEngine;

namespace Shelter.GUI
{
    public class GUIWindowAnimator : SimpleAnimator
    {
        [SerializeField]
        private AnimationClip showClip;

        [SerializeField]
        private AnimationClip hideClip;

        protected override void OnValidate()
        {
            base.OnValidate();
            // Each assigned clip is added only once, so repeated validation does not grow the
            // list.
            if (showClip != null && !clips.Contains(showClip))
            {
                clips.Add(showClip);
            }
            if (hideClip != null && !clips.Contains(hideClip))
            {
                clips.Add(hideClip);
            }
        }

        public void ShowInstant()
        {
            // Stopping first keeps a running clip from overwriting the sampled pose on later
            // frames.
            StopAnimation();
            showClip.SampleAnimation(base.gameObject, showClip.length);
        }

        public void HideInstant()
        {
            StopAnimation();
            hideClip.SampleAnimation(base.gameObject, hideClip.length);
        }

        public void PlayShow(System.Action finishedCallback = null, System.Action interruptedCallback = null)
        {
            Play(showClip, finishedCallback, interruptedCallback);
        }

        public void PlayHide(System.Action finishedCallback = null, System.Action interruptedCallback = null)
        {
            Play(hideClip, finishedCallback, interruptedCallback);
        }
    }
}
