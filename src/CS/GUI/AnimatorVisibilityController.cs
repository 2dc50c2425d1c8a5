/*
 * Carries optional animation settings and provides two visibility controllers.
 * VisibilityControllerMono is an abstract component that builds its IVisibilityController in Awake
 * and forwards every call to it. AnimatorVisibilityController shows and hides by playing or
 * sampling animation clips on a SimpleAnimator. Hiding uses either a separate hide clip or, when
 * hideIsReverseShow is set, the show clip played backward. Either way, IsVisible changes at once,
 * before any animation has finished.
 */
using Shelter;
using UnityEngine;

namespace CS.GUI
{
    public readonly struct AnimationParams
    {
        public readonly float time;
        public readonly System.Action onComplete;

        /// <summary>
        /// A time of zero or below means "use the controller's default"; the onComplete-only
        /// constructor sets -1 to pick this. CanvasGroupVisibilityController reads it, while
        /// AnimatorVisibilityController ignores time and uses the clip length.
        /// </summary>
        public bool UseDefaultTime => time <= 0f;

        public AnimationParams(float time)
        {
            this.time = time;
            onComplete = null;
        }

        public AnimationParams(System.Action onComplete)
        {
            this.onComplete = onComplete;
            time = -1;
        }

        public AnimationParams(float time, System.Action onComplete)
        {
            this.time = time;
            this.onComplete = onComplete;
        }
    }

    public abstract class VisibilityControllerMono : MonoBehaviour, IVisibilityController
    {
        public bool IsVisible => Controller.IsVisible;
        public bool IsAnimating => Controller.IsAnimating;
        public bool AnimationTargetValue => Controller.AnimationTargetValue;

        /// <summary>
        /// Assigned only in Awake, so the forwarding members below need Awake to have run before
        /// they are used.
        /// </summary>
        protected IVisibilityController Controller { get; set; }

        private void Awake()
        {
            Controller = CreateController();
        }

        protected abstract IVisibilityController CreateController();

        public void SetVisible(bool value)
        {
            Controller.SetVisible(value);
        }

        public void SetVisibleAnimated(bool value, AnimationParams animationParams)
        {
            Controller.SetVisibleAnimated(value, animationParams);
        }
    }

    public class AnimatorVisibilityController : IVisibilityController
    {
        private readonly SimpleAnimator animator;
        private readonly AnimationClip showClip;
        private readonly AnimationClip hideClip;
        private readonly bool hideIsReverseShow;

        public bool IsVisible { get; private set; }
        public bool IsAnimating => animator.IsPlaying;
        public bool AnimationTargetValue { get; private set; }

        public AnimatorVisibilityController(SimpleAnimator animator, AnimationClip showClip, AnimationClip hideClip, bool hideIsReverseShow)
        {
            this.animator = animator;
            this.showClip = showClip;
            this.hideClip = hideClip;
            this.hideIsReverseShow = hideIsReverseShow;
        }

        public void SetVisible(bool value)
        {
            AnimationClip clip = GetClip(value);

            bool hide = !value && hideIsReverseShow;
            IsVisible = value;
            // Hiding by reversal samples the show clip at its start, which is the hidden pose.
            // Every other case samples the end of the chosen clip. Example: value false with
            // hideIsReverseShow true selects showClip and samples it at 0.
            clip.SampleAnimation(animator.gameObject, hide ? 0f : clip.length);
        }

        public void SetVisibleAnimated(bool value, AnimationParams animationParams)
        {
            // Records the requested end state. IsVisible is also set here, immediately, not when
            // the clip finishes.
            AnimationTargetValue = value;

            AnimationClip clip = GetClip(value);
            IsVisible = value;

            if (!value && hideIsReverseShow)
            {
                animator.PlayReverse(clip, animationParams.onComplete);
            }
            else
            {
                animator.Play(clip, animationParams.onComplete);
            }
        }

        private AnimationClip GetClip(bool isShowing)
        {
            // Trace: value false with hideIsReverseShow false returns hideClip. The other three
            // combinations return showClip.
            return !isShowing && !hideIsReverseShow ? hideClip : showClip;
        }
    }
}
