/*
 * Keeps the world, UI and overlay-effect cameras on one shared field of view and stores every
 * change in the default settings. A change is either instant or tweened with DOTween over the
 * given time, and the tween follows the player's unscaled-time setting. Awake publishes the
 * instance through Me and turns off depth of field. The static SetAllEffectsEnabled switches the
 * whole post-processing behaviour and returns false while no instance exists.
 */
using UnityEngine;
using DG.Tweening;
using cakeslice;

public class FpsCamera : MonoBehaviour
{
    public Camera normalCamera;
    public Camera uiCamera;
    public Camera overlayEffectsCamera;

    public UnityEngine.PostProcessing.PostProcessingBehaviour PostProcessSettings;

    public static FpsCamera Me { get; private set; }

    /// <summary>
    /// Looks the component up on first access and caches it in the field below.
    /// </summary>
    public OutlineEffect OutlineEffect => this.outlineEffect = this.outlineEffect ?? GetComponent<OutlineEffect>();
    
    OutlineEffect outlineEffect;

    void RefreshCameraFOV(float time) {
        // The configured FOV is used first. The default settings are the fallback, and the
        // constant applies only when neither has the key.
        var f = CS.Settings.INI.GlobalConfig.GetFloat("video", "fov",
            Constants.DefaultSettings.GetFloat("video", "fov", Constants.fovDefaultValue));
        ChangeCamerasFOV( f, time);
    }

    public float GetFOV()
    {
        return normalCamera.fieldOfView;
    }

    public void ChangeCamerasFOV(float newFOV, float time = 0)
    {
		if (time != 0) {
			DOTween.To(() => uiCamera.fieldOfView, x => uiCamera.fieldOfView = x, newFOV, time).SetUpdate(Player.Me.UseUnscaledDeltaTime);
			DOTween.To(() => normalCamera.fieldOfView, x => normalCamera.fieldOfView = x, newFOV, time).SetUpdate(Player.Me.UseUnscaledDeltaTime);
			DOTween.To(() => overlayEffectsCamera.fieldOfView, x => overlayEffectsCamera.fieldOfView = x, newFOV, time).SetUpdate(Player.Me.UseUnscaledDeltaTime);
		} else {
			uiCamera.fieldOfView = newFOV;
			normalCamera.fieldOfView = newFOV;
			overlayEffectsCamera.fieldOfView = newFOV;
		}

        // This runs in both branches, so a tweened change is stored at its target value at once,
        // before the cameras reach it.
        Constants.DefaultSettings.SetFloat("video", "fov", newFOV);
    }

    public void ChangeUICameraFOV(float newFOV)
    {
        uiCamera.fieldOfView = newFOV;
		// Only the UI camera changes, but the value still overwrites the stored shared FOV.
		Constants.DefaultSettings.SetFloat("video", "fov", newFOV);
    }

    public void SetCameraActive(bool active) {
	    uiCamera.enabled = active;
	    ChangeCamerasFOV(CS.Settings.INI.GlobalConfig.GetFloat("video", "fov",
		    Constants.DefaultSettings.GetFloat("video", "fov",
			    Constants.fovDefaultValue)));
    }

    void Awake()
    {
        Me = this;
        PostProcessSettings.profile.depthOfField.enabled = false;
    }

    public static bool SetAllEffectsEnabled(bool enabled)
    {
        if (!Me) return false;
        Me.PostProcessSettings.enabled = enabled;
        return true;
    }
}
