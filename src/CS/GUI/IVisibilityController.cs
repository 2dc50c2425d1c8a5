/*
 * Sets visibility either instantly or animated with AnimationParams, and reports the current
 * visibility, whether an animation is running and the animation's target value.
 */
namespace CS.GUI {
    public interface IVisibilityController
    {
        bool IsVisible { get; }
        bool IsAnimating { get; }
        bool AnimationTargetValue { get; }
        void SetVisible(bool value);
        void SetVisibleAnimated(bool value, AnimationParams animationParams);
    }
}
