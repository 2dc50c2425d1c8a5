/*
 * Inspector wrapper whose CreateController, called from the base Awake, builds an
 * AnimatorVisibilityController from the serialized animator, both clips and the reverse flag.
 */
using Shelter;
using UnityEngine;

namespace CS.GUI
{
    public class AnimatorVisibilityControllerMono : VisibilityControllerMono
    {
        [SerializeField]
        private SimpleAnimator animator;
        [SerializeField]
        private AnimationClip showClip;
        [SerializeField]
        private AnimationClip hideClip;
        /// <summary>
        /// When true, hideClip is never used, because hiding plays showClip backward.
        /// </summary>
        [SerializeField]
        private bool hideIsReverseShow;

        protected override IVisibilityController CreateController()
        {
            return new AnimatorVisibilityController(animator, showClip, hideClip, hideIsReverseShow);
        }
    }
}
