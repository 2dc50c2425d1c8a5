/*
 * Tweens the FPS camera's depth-of-field radius to blur the background when the cooking minigame
 * context opens, and back to zero when it closes. Context_Entry picks the direction, and each
 * tween completes the strategy when it finishes. The blur time is scaled by the controller's speed
 * multiplier. The tweens ignore time scale when the controller uses unscaled time.
 */
using Configuration;
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using LanleTix;

public class CookingNinjaBlurStrategy : BaseContextStrategy
{
    public float Context_BlurTime { get; set; }
    public float Context_Entry { get; set; }

    private DepthOfField depthOfField;
    private static float dofFocusPlaneBeforeMinigame;
    private static float dofRadiusBeforeMinigame;
    private CookingNinjaConfigurationNode.CookingNinjaMinigameSettings minigameSettings;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        Context_BlurTime = GetFloatPropertyValue(strategy, "Context_BlurTime") * ContextStrategyController.Me.ContextsSpeedMutlipier;
        Context_Entry = GetFloatPropertyValue(strategy, "Context_Entry");

        depthOfField = FpsCamera.Me.GetComponent<DepthOfField>();
        // The focus plane and radius are captured on entry runs only. The exit run, a new
        // component, restores the values captured on entry, kept in static fields.
        if (IsTruthy(Context_Entry))
        {
            dofFocusPlaneBeforeMinigame = depthOfField.focusPlane;
            dofRadiusBeforeMinigame = depthOfField.Radious;
        }
        minigameSettings = Game.Configurations.Common.CookingNinja.MinigameSettings;

        AnimateBackgroundBlur();

        return this;
    }

    private void AnimateBackgroundBlur()
    {
        if (IsTruthy(Context_Entry))
        {
            depthOfField.focusPlane = 1f;
            // A disabled effect counts as radius zero, so the blur grows from nothing rather than
            // from an old radius.
            var initialCoc = depthOfField.enabled ? depthOfField.Radious : 0f;
            depthOfField.Radious = initialCoc;

            DOTween.To(() => depthOfField.Radious,
                    x => depthOfField.Radious = x,
                    minigameSettings.BlurRadius,
                    Context_BlurTime)
                .SetUpdate(ContextStrategyController.Me.UseUnscaledTime)
                .OnComplete(() => Strategy.Complete());

            depthOfField.enabled = true;
        }
        else
        {
            // The exit run restores the focus plane at once. It fades the radius to zero before it
            // turns the effect off.
            depthOfField.focusPlane = dofFocusPlaneBeforeMinigame;
            var finalCoc = 0f;
            DOTween.To(() => depthOfField.Radious,
                    x => depthOfField.Radious = x,
                    finalCoc,
                    Context_BlurTime)
                .SetUpdate(ContextStrategyController.Me.UseUnscaledTime)
                .OnComplete(() =>
                {
                    depthOfField.enabled = false;
                    Strategy.Complete();
                    // The saved radius is written back only after the effect is disabled, so the
                    // next time the effect is enabled it starts from the value it had before the
                    // minigame.
                    depthOfField.Radious = dofRadiusBeforeMinigame;
                });
        }
    }

    /// <summary>
    /// Only positive values count as an entry run: 1 enters, while 0 or any negative value runs the
    /// exit branch.
    /// </summary>
    private bool IsTruthy(float value)
    {
        return value > 0;
    }
}
