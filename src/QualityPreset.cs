/*
 * Asset describing one graphics quality preset: its type plus integer levels for post-processing
 * and Unity quality settings, with each level's meaning given by its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Quality", menuName = "CS/Quality", order = 113)]
public class QualityPreset : ScriptableObject
{
    [Header("Quality type")]
    public QualityPresetType QualityType;

    /// <summary>
    /// None of these ints are range-checked here, so values outside the tooltip lists are stored as
    /// given.
    /// </summary>
    [Header("Post processing")]
    [Tooltip("0 - Off, 1 - Quality, 2 - Extreme quality")]
    public int Antialiasing;

    [Tooltip("0 - High + Downsampling, 1 - Medium, 2 - High")]
    public int AmbientOcclusion;

    [Tooltip("0 - Off, 1 - Low, 2 - High")]
    public int ScreenSpaceReflection;

    [Tooltip("0 - Off, 1 - On")]
    public int Bloom;

    [Header("Unity quality fields")]
    [Tooltip("0 - Off, 1 - Per texture, 2 - On")]
    public int AnisotropicFiltering;

    [Tooltip("0 - Hard + Medium, 1 - Soft + Medium, 2 - Soft + High, 3 - Soft + Ultra")]
    public int Shadows;

    [Tooltip("0 - Off, 1 - Every V Blank, 2 - Every Second V Blank")]
    public int VerticalSynchronization;

    [Tooltip("0 - Low, 1 - Medium, 2 - High")]
    public int Effects;

    [Tooltip("0 - Low, 1 - High")]
    public int GlassQuality;

    /// <summary>
    /// Declared because the constructor below would otherwise remove the implicit parameterless
    /// one.
    /// </summary>
    public QualityPreset() { }

    /// <summary>
    /// Sets every field except VerticalSynchronization, which keeps its default of 0 (Off) on a new
    /// instance.
    /// </summary>
    public QualityPreset(QualityPresetType qualityType, int antialiasing, int ambientOcclusion, int screenSpaceReflection, 
        int bloom, int anisotropicFiltering, int shadows, int effects, int glassQuality)
    {
        this.QualityType = qualityType;
        this.Antialiasing = antialiasing;
        this.AmbientOcclusion = ambientOcclusion;
        this.ScreenSpaceReflection = screenSpaceReflection;
        this.Bloom = bloom;
        this.AnisotropicFiltering = anisotropicFiltering;
        this.Shadows = shadows;
        this.Effects = effects;
        this.GlassQuality = glassQuality;
    }
}
