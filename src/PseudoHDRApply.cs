/*
 * Dims bloom and moves post-exposure toward 0.7 as a scene-wide illumination value rises, scaling
 * from the profile values captured at Start. Work runs only on frames where the illumination has
 * changed.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PseudoHDRApply : MonoBehaviour
{
    public PostProcessingBehaviour target;

    private float startIntensity;
    private float startGrading;

    /// <summary>
    /// Starts at 0, so nothing is applied until the illumination first differs from 0.
    /// </summary>
    float lastIllumi;
    private void Start()
    {
        startIntensity = target.profile.bloom.settings.bloom.intensity;
        startGrading = target.profile.colorGrading.settings.basic.postExposure;
    }

    void Update ()
    {
        float Illum = LightSurfacePseudoHDR.MaxIllumination;
        if (Illum != lastIllumi)
        {
            lastIllumi = Illum;
            BloomModel.Settings settings = target.profile.bloom.settings;
            // Bloom is the start intensity times (1 − illumination); at illumination 1 it is zero.
            settings.bloom.intensity = startIntensity * (1 - Illum);
            ColorGradingModel.Settings gradingSettings = target.profile.colorGrading.settings;
            // Post-exposure is a linear blend from the start value toward 0.7; with a start of 1.5
            // and illumination 0.5 it becomes 0.7 + 0.8 × 0.5 = 1.1.
            gradingSettings.basic.postExposure = 0.7f +  (startGrading - 0.7f) * (1 - Illum);

            // The settings were modified as copies, so they are written back to the profile.
            target.profile.bloom.settings = settings;
            target.profile.colorGrading.settings = gradingSettings;
        }
    }
}
