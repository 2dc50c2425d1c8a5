/*
 * Applies graphics quality presets to Unity quality settings and to every loaded post-processing
 * profile, stores them through INI.GlobalConfig, and hands out particle effects filtered by
 * quality. Startup runs as a coroutine: it waits for GameInitializer, then for the profile asset
 * bundles, loads the profiles, and builds the preset table and the VFX table in Initialize.
 * UpdateOverallQualitySettings is the main entry for changes: it calls a per-feature setter for
 * each differing field, and the setters record the applied value in CurrentQualityPreset. It then
 * swaps in a fresh copy of the preset, reapplies the resolution and saves unless init is set.
 * Custom preset values, the chosen preset type and the resolution live in separate INI sections.
 */
using UnityEngine;
using LanleTix;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using eageramoeba.DeviceRating;
using CS.Settings;
using System;
using Initialization;
using UnityEngine.PostProcessing;

public class QualityManager : Singleton<QualityManager>
{
    /// <summary>
    /// Raised by UpdateGlassQuality each time the glass level is applied, including the forced pass
    /// at startup with init true.
    /// </summary>
    public event Action GlassQualityChanged;
    /// <summary>
    /// Raised by UpdateEffects each time the effects level is applied, including the forced startup
    /// pass.
    /// </summary>
    public event Action OnEffectsQualityChanged;
    
    public const string QType = "Quality_TypePreset";
    /// <summary>
    /// Becomes true only at the end of Initialize, and stays false when no post-processing profile
    /// is found and the object is disabled.
    /// </summary>
    public bool Initialized { get; private set; }

    /// <summary>
    /// Static, so readers need no instance. After Initialize it holds a copy made by
    /// UpdateOverallQualitySettings rather than a Qualities entry, and the setters below mutate it
    /// in place.
    /// </summary>
    public static QualityPreset CurrentQualityPreset { get; private set; }
    /// <summary>
    /// Every profile in this list gets the same antialiasing, ambient occlusion, reflection and
    /// bloom changes.
    /// </summary>
    public List<PostProcessingProfile> PostProcessingCollection { get; private set; }
    /// <summary>
    /// Holds one preset per type. The Custom entry is rebuilt from saved values at startup and is
    /// replaced by the caller's object when a Custom preset is applied.
    /// </summary>
    public Dictionary<QualityPresetType, QualityPreset> Qualities { get; private set; }
    /// <summary>
    /// Holds only controllers that match the startup effects level or are marked Universal, with
    /// the first controller per VFXType kept.
    /// </summary>
    public Dictionary<VFXType, QualityVFXController> VFXs { get; private set; }

    /// <summary>
    /// Calls the base hook before starting the coroutine, so startup work begins after base.Init
    /// returns and spans several frames.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        StartCoroutine(InitializeCoroutine());
    }
    private IEnumerator InitializeCoroutine()
    {
        // Polls once per frame until GameInitializer reports ready, because Game.Configurations is
        // only read after this wait.
        while (!GameInitializer.Initialized)
        {
            yield return null;
        }
        
        bool areAllPostProcessingAssetsLoaded = false;
        // Checks every reference on each pass and yields one frame per pass, even when all are
        // ready on the first pass. An empty reference list exits after one frame.
        while (!areAllPostProcessingAssetsLoaded)
        {
            areAllPostProcessingAssetsLoaded = true;
            foreach (var assetReference in Game.Configurations.Common.Quality.PostProcessingProfileAssetReferences)
            {
                if (!assetReference.AreAssetBundlesReady())
                {
                    areAllPostProcessingAssetsLoaded = false;
                }
            }
            yield return null;
        }
        
        PostProcessingCollection = new List<PostProcessingProfile>();
        foreach (var assetReference in Game.Configurations.Common.Quality.PostProcessingProfileAssetReferences)
        {
            PostProcessingCollection.Add(assetReference.LoadAsset<PostProcessingProfile>());
        }
        
        // Reached when the reference list is empty. The manager then deactivates itself and
        // Initialize never runs, so Qualities and VFXs stay null and Initialized stays false.
        if (PostProcessingCollection.Count == 0)
        {
            Debug.LogErrorFormat("Post processing profile in quality manager is null!");
            Disable();
            yield break;
        }
        
        Initialize();
    }

    private void Initialize()
    {
        // Loads every QualityPreset asset under the Resources path QualityData/Presets.
        var qualities = Resources.LoadAll<QualityPreset>("QualityData/Presets");
        Qualities = new Dictionary<QualityPresetType, QualityPreset>();
        VFXs = new Dictionary<VFXType, QualityVFXController>();


        // Assets that share a QualityType overwrite each other, so the last one LoadAll returns is
        // kept.
        foreach (var item in qualities)
        {
            QualityPresetType qualityType = item.QualityType;
            if (Qualities.ContainsKey(qualityType))
                Qualities[qualityType] = item;
            else
                Qualities.Add(qualityType, item);
        }
        // Any Custom asset that came from Resources is replaced by a preset built from the saved
        // video_custom values.
        if (Qualities.ContainsKey(QualityPresetType.Custom))
            Qualities[QualityPresetType.Custom] = LoadSettingsCustomPreset();
        else
            Qualities.Add(QualityPresetType.Custom, LoadSettingsCustomPreset());


        // Must run after the table is filled, since it copies or looks up presets in Qualities. It
        // must also run before the VFX loop, which filters by CurrentQualityPreset.Effects.
        LoadSettings();
        foreach (var item in Game.Configurations.Common.VisualEffects.VisualEffectsAssetBundleNames)
        {
            var bundleData = Game.AssetBundles.LoadAllAssets<QualityVFXController>(item);

            foreach (var item2 in bundleData)
            {
                // Effects is an int cast to QualityVFX. For example, Effects 1 keeps the
                // controllers whose level casts from 1 plus every Universal one, and the others
                // are not added.
                if ((QualityVFX)CurrentQualityPreset.Effects == item2.VFXQualityLevel ||
                    item2.VFXQualityLevel == QualityVFX.Universal)
                {
                    // On a duplicate VFXType the earlier bundle's controller stays, and the later
                    // one is only logged.
                    if (!VFXs.ContainsKey(item2.VFXType))
                        VFXs.Add(item2.VFXType, item2);
                    else
                    {
                        Debug.LogError("Trying to add VFX of type " + item2.VFXType +
                            " from " + item + " bundle, but type already added to dictionary. Skipped.");
                    }
                }
            }
        }

        // With init true every setter runs and saving is skipped, so loaded values reach the
        // engine without being written back, and CurrentQualityPreset is replaced by a fresh copy.
        UpdateOverallQualitySettings(CurrentQualityPreset, true);

        Initialized = true;
    }

    private void LoadSettings()
    {
        // FirstLaunch lives in Unity PlayerPrefs, not the INI config, and a missing key reads as
        // 1. A fresh install therefore picks a preset from hardware and saves only its type. Later
        // launches look the saved type up directly, which throws KeyNotFoundException if no preset
        // of that type was loaded.
        if (UnityEngine.PlayerPrefs.GetInt("FirstLaunch", 1) == 1)
        {
            LoadSettingsBasedOnHardware();
            SaveQualityType(CurrentQualityPreset.QualityType);
        }
        else
            CurrentQualityPreset = Qualities[LoadQualityType()];

        // Cleared after either branch, so hardware detection happens once per PlayerPrefs store.
        UnityEngine.PlayerPrefs.SetInt("FirstLaunch", 0);
    }

    /// <summary>
    /// Builds the Custom preset from video_custom INI values, falling back to DefaultSettings and
    /// then to the literal given here: 1 for most fields, 0 for vertical sync and glass.
    /// </summary>
    private QualityPreset LoadSettingsCustomPreset()
    {
        QualityPreset tmpPreset = CreateQualityPresetBase();
        tmpPreset.QualityType = QualityPresetType.Custom;
        tmpPreset.Antialiasing = GetPlayerPrefs(QualityType.Antialiasing, 1);
        tmpPreset.AmbientOcclusion = GetPlayerPrefs(QualityType.AmbientOcclusion, 1);
        tmpPreset.ScreenSpaceReflection = GetPlayerPrefs(QualityType.ScreenSpaceReflection, 1);
        tmpPreset.Bloom = GetPlayerPrefs(QualityType.Bloom, 1);
        tmpPreset.AnisotropicFiltering = GetPlayerPrefs(QualityType.AnisotropicFiltering, 1);
        tmpPreset.Shadows = GetPlayerPrefs(QualityType.Shadows, 1);
        tmpPreset.VerticalSynchronization = GetPlayerPrefs(QualityType.VerticalSynchronization, 0);
        tmpPreset.Effects = GetPlayerPrefs(QualityType.Effects, 1);
        tmpPreset.GlassQuality = GetPlayerPrefs(QualityType.GlassQuality, 0);

        return tmpPreset;
    }

    /// <summary>
    /// Maps DeviceRating.TotalScore with strict thresholds. A score of 85 gives High, 80 or 75
    /// gives Medium, 70 gives Low, and anything at or below 67 also gives Low. Each result is a
    /// copy, so later edits leave Qualities alone.
    /// </summary>
    private void LoadSettingsBasedOnHardware()
    {
        if (DeviceRating.TotalScore > 80f)
        {
            CurrentQualityPreset = CreateQualityPresetCopy(QualityPresetType.High);
            return;
        }

        if (DeviceRating.TotalScore > 72f)
        {
            CurrentQualityPreset = CreateQualityPresetCopy(QualityPresetType.Medium);
            return;
        }


        if (DeviceRating.TotalScore > 67f)
        {

            CurrentQualityPreset = CreateQualityPresetCopy(QualityPresetType.Low);
            return;
        }

        // The fallback path also applies the preset at once, before Initialize runs its own init
        // pass.
        CurrentQualityPreset = CreateQualityPresetCopy(QualityPresetType.Low);

        UpdateOverallQualitySettings(CurrentQualityPreset, true);
    }

    /// <summary>
    /// Each field is applied only when it differs from CurrentQualityPreset, or always when init is
    /// true. For example, moving from Shadows 1 to Shadows 3 calls UpdateShadows, while equal Bloom
    /// values skip UpdateBloom.
    /// </summary>
    public void UpdateOverallQualitySettings(QualityPreset data, bool init = false, bool custom = false)
    {
        if (CurrentQualityPreset.Antialiasing != data.Antialiasing || init) UpdateAntialiasing(data);
        if (CurrentQualityPreset.AmbientOcclusion != data.AmbientOcclusion || init) UpdateAmbientOcclusion(data);
        if (CurrentQualityPreset.ScreenSpaceReflection != data.ScreenSpaceReflection || init) UpdateScreenSpaceReflection(data);
        if (CurrentQualityPreset.Bloom != data.Bloom || init) UpdateBloom(data);
        if (CurrentQualityPreset.AnisotropicFiltering != data.AnisotropicFiltering || init) UpdateAnisotropicFiltering(data);
        if (CurrentQualityPreset.Shadows != data.Shadows || init) UpdateShadows(data);
        if (CurrentQualityPreset.VerticalSynchronization != data.VerticalSynchronization || init) UpdateVerticalSynchronization(data);
        if (CurrentQualityPreset.GlassQuality != data.GlassQuality || init) UpdateGlassQuality(data);
        if (CurrentQualityPreset.Effects != data.Effects || init) UpdateEffects(data);

        // A differing type, any Custom preset, or init replaces CurrentQualityPreset with a fresh
        // copy of data, so later setter writes go to the copy rather than to data. A Custom preset
        // is also stored in Qualities by reference.
        if (CurrentQualityPreset.QualityType != data.QualityType || data.QualityType == QualityPresetType.Custom || init)
        {
            var tmp = ScriptableObject.CreateInstance<QualityPreset>();
            tmp.QualityType = data.QualityType;
            tmp.Antialiasing = data.Antialiasing;
            tmp.AmbientOcclusion = data.AmbientOcclusion;
            tmp.ScreenSpaceReflection = data.ScreenSpaceReflection;
            tmp.Bloom = data.Bloom;
            tmp.AnisotropicFiltering = data.AnisotropicFiltering;
            tmp.Shadows = data.Shadows;
            tmp.VerticalSynchronization = data.VerticalSynchronization;
            tmp.Effects = data.Effects;
            tmp.GlassQuality = data.GlassQuality;
            CurrentQualityPreset = tmp;

            if (CurrentQualityPreset.QualityType == QualityPresetType.Custom)
                Qualities[QualityPresetType.Custom] = data;
        }

        // Resolution is reapplied from config on every call, even when nothing else changed.
        UpdateResolution();

        // Startup skips saving so loaded values are not rewritten, while user changes persist the
        // whole current preset.
        if (!init)
            SaveSettings();
    }

    public void UpdateOverallQualitySettings(QualityPresetType qualityType, bool init = false)
    {
        // Throws KeyNotFoundException for a type not in Qualities.
        UpdateOverallQualitySettings(Qualities[qualityType], init);
    }

    /// <summary>
    /// The preset type goes to the video section and the field values to video_custom, where
    /// LoadSettingsCustomPreset reads them back.
    /// </summary>
    private void SaveSettings()
    {
        SaveQualityType(CurrentQualityPreset.QualityType);
        SetPlayerPrefs(QualityType.Antialiasing, CurrentQualityPreset.Antialiasing);
        SetPlayerPrefs(QualityType.AmbientOcclusion, CurrentQualityPreset.AmbientOcclusion);
        SetPlayerPrefs(QualityType.ScreenSpaceReflection, CurrentQualityPreset.ScreenSpaceReflection);
        SetPlayerPrefs(QualityType.Bloom, CurrentQualityPreset.Bloom);
        SetPlayerPrefs(QualityType.AnisotropicFiltering, CurrentQualityPreset.AnisotropicFiltering);
        SetPlayerPrefs(QualityType.Shadows, CurrentQualityPreset.Shadows);
        SetPlayerPrefs(QualityType.VerticalSynchronization, CurrentQualityPreset.VerticalSynchronization);
        SetPlayerPrefs(QualityType.Effects, CurrentQualityPreset.Effects);
        SetPlayerPrefs(QualityType.GlassQuality, CurrentQualityPreset.GlassQuality);
    }

    /// <summary>
    /// Copies field by field into a new instance, so the returned preset can change without
    /// altering the Qualities entry. Throws KeyNotFoundException if the type is absent.
    /// </summary>
    private QualityPreset CreateQualityPresetCopy(QualityPresetType type)
    {
        QualityPreset tmpPreset = CreateQualityPresetBase();
        tmpPreset.QualityType = type;
        tmpPreset.Antialiasing = Qualities[type].Antialiasing;
        tmpPreset.AmbientOcclusion = Qualities[type].AmbientOcclusion;
        tmpPreset.ScreenSpaceReflection = Qualities[type].ScreenSpaceReflection;
        tmpPreset.Bloom = Qualities[type].Bloom;
        tmpPreset.AnisotropicFiltering = Qualities[type].AnisotropicFiltering;
        tmpPreset.Shadows = Qualities[type].Shadows;
        tmpPreset.VerticalSynchronization = Qualities[type].VerticalSynchronization;
        tmpPreset.Effects = Qualities[type].Effects;
        tmpPreset.GlassQuality = Qualities[type].GlassQuality;

        return tmpPreset;
    }

    /// <summary>
    /// Creates an empty preset whose type is Custom when the saved type is Custom and Medium
    /// otherwise, so a saved High yields Medium.
    /// </summary>
    private QualityPreset CreateQualityPresetBase()
    {
        QualityPreset tmpPreset = ScriptableObject.CreateInstance<QualityPreset>();
        QualityPresetType qualityType = LoadQualityType();
        qualityType = (qualityType != QualityPresetType.Custom) ? QualityPresetType.Medium : qualityType;
        tmpPreset.QualityType = qualityType;

        return tmpPreset;
    }

    /// <summary>
    /// Produces the same WIDTHxHEIGHT shape that UpdateResolution(string) parses, such as
    /// 1920x1080.
    /// </summary>
    public string GetDefaultResolution()
    {
        return string.Format("{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
    }

    private void UpdateAntialiasing(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting antialiasing!");
            return;
        }

        // All profiles receive the same level. The settings are read into a local, edited, and
        // assigned back so the profile holds the change.
        foreach (var item in PostProcessingCollection)
        {
            AntialiasingModel.Settings tmp = item.antialiasing.settings;
            // Level 0 turns antialiasing off, 1 selects FXAA Quality and 2 selects FXAA
            // ExtremeQuality.
            switch (data.Antialiasing)
            {
                case 0:
                    item.antialiasing.enabled = false;
                    break;
                case 1:
                    item.antialiasing.enabled = true;
                    tmp.method = AntialiasingModel.Method.Fxaa;
                    tmp.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Quality;
                    break;
                case 2:
                    item.antialiasing.enabled = true;
                    tmp.method = AntialiasingModel.Method.Fxaa;
                    tmp.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremeQuality;
                    break;
                // Returning here on the first profile leaves every profile and
                // CurrentQualityPreset unchanged, since all profiles get the same level.
                default:
                    Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for antialiasing!");
                    return;
            }

            item.antialiasing.settings = tmp;
        }

        CurrentQualityPreset.Antialiasing = data.Antialiasing;
    }

    private void UpdateAmbientOcclusion(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting ambient occlusion!");
            return;
        }

        foreach (var item in PostProcessingCollection)
        {
            AmbientOcclusionModel.Settings tmp = item.ambientOcclusion.settings;
            // Level 0 uses High samples with downsampling, 1 uses Medium samples at full
            // resolution and 2 uses High samples at full resolution. Ambient occlusion is not
            // switched on or off here.
            switch (data.AmbientOcclusion)
            {
                case 0:
                    tmp.sampleCount = AmbientOcclusionModel.SampleCount.High;
                    tmp.downsampling = true;
                    break;
                case 1:
                    tmp.sampleCount = AmbientOcclusionModel.SampleCount.Medium;
                    tmp.downsampling = false;
                    break;
                case 2:
                    tmp.sampleCount = AmbientOcclusionModel.SampleCount.High;
                    tmp.downsampling = false;
                    break;
                default:
                    Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for ambient occlusion!");
                    return;
            }
            item.ambientOcclusion.settings = tmp;
        }
        CurrentQualityPreset.AmbientOcclusion = data.AmbientOcclusion;
    }

    private void UpdateScreenSpaceReflection(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting screen space reflection!");
            return;
        }
        foreach (var item in PostProcessingCollection)
        {
            ScreenSpaceReflectionModel.Settings tmp = item.screenSpaceReflection.settings;
            // Level 0 disables reflections, and levels 1 and 2 enable them at Low or High
            // reflection resolution.
            switch (data.ScreenSpaceReflection)
            {
                case 0:
                    item.screenSpaceReflection.enabled = false;
                    break;
                case 1:
                    item.screenSpaceReflection.enabled = true;
                    tmp.reflection.reflectionQuality = ScreenSpaceReflectionModel.SSRResolution.Low;
                    break;
                case 2:
                    item.screenSpaceReflection.enabled = true;
                    tmp.reflection.reflectionQuality = ScreenSpaceReflectionModel.SSRResolution.High;
                    break;
                default:
                    Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for screen space reflection!");
                    return;
            }
            item.screenSpaceReflection.settings = tmp;
        }
        CurrentQualityPreset.ScreenSpaceReflection = data.ScreenSpaceReflection;
    }
    
       private void UpdateBloom(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting bloom!");
            return;
        }
        foreach (var item in PostProcessingCollection)
        {
            BloomModel.Settings tmp = item.bloom.settings;
            // Bloom has two levels, 0 for off and 1 for on, and its other settings are left as
            // they are.
            switch (data.Bloom)
            {
                case 0:
                    item.bloom.enabled = false;
                    break;
                case 1:
                    item.bloom.enabled = true;
                    break;
                default:
                    Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for bloom!");
                    return;
            }
            item.bloom.settings = tmp;
        }

        CurrentQualityPreset.Bloom = data.Bloom;
    }

    private void UpdateAnisotropicFiltering(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting anisotropic filtering!");
            return;
        }

        // Writes the engine-wide QualitySettings instead of the post-processing profiles.
        switch (data.AnisotropicFiltering)
        {
            case 0:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                break;
            case 1:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                break;
            case 2:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
                break;
            default:
                Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for anisotropic filtering!");
                return;
        }

        CurrentQualityPreset.AnisotropicFiltering = data.AnisotropicFiltering;
    }

    private void UpdateShadows(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Qualitys preset is null during setting shadows!");
            return;
        }

        // Level 0 gives hard shadows only at Medium resolution, and levels 1 to 3 allow all shadow
        // types at Medium, High and VeryHigh resolution.
        switch (data.Shadows)
        {
            case 0:
                QualitySettings.shadows = ShadowQuality.HardOnly;
                QualitySettings.shadowResolution = ShadowResolution.Medium;
                break;
            case 1:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowResolution = ShadowResolution.Medium;
                break;
            case 2:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowResolution = ShadowResolution.High;
                break;
            case 3:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                break;
            default:
                Debug.LogErrorFormat("Setted quality preset, doesn't contains specified key for shadows!");
                return;
        }
        
        CurrentQualityPreset.Shadows = data.Shadows;
    }

     private void UpdateVerticalSynchronization(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Quality presets is null during setting vertical synchronization!");
            return;
        }

        // Values 0 to 2 go straight to vSyncCount, where 1 syncs to every vertical blank. An
        // out-of-range value is logged and leaves vSyncCount as it is, but it is still recorded
        // below.
        if (data.VerticalSynchronization < 0 || data.VerticalSynchronization > 2)
        {
            Debug.LogErrorFormat("Set quality preset doesn't contain specified key for vertical synchronization!");
        }
        else
        {
            QualitySettings.vSyncCount = data.VerticalSynchronization;
        }

        CurrentQualityPreset.VerticalSynchronization = data.VerticalSynchronization;
    }

    public void UpdateResolution(string resolutionToSet)
    {
        // Expects WIDTHxHEIGHT. For example, 1280x720 sets 1280 by 720, abcx720 falls back to the
        // current screen width, and x alone or a string without x changes nothing.
        string[] s = resolutionToSet.Split('x');
        if (s.Length == 2)
        {
            if (s.Any(x => !string.IsNullOrEmpty(x)))
            {
                int width, height;
                bool bw = int.TryParse(s[0], out width);
                bool bh = int.TryParse(s[1], out height);

                width = bw ? width : Screen.currentResolution.width;
                height = bh ? height : Screen.currentResolution.height;
                // Fullscreen comes from the video section's Fullscreen key, where the default 1
                // means fullscreen.
                Screen.SetResolution(width, height, INI.GlobalConfig.GetInt("video",QualityType.Fullscreen.ToString(),1) == 1);
            }
        }
    }

    public void UpdateFullscreen(int value)
    {
        // Applies the saved video Fullscreen flag, which defaults to on.
        Screen.fullScreen = INI.GlobalConfig.GetInt("video", QualityType.Fullscreen.ToString(), 1) == 1;
    }

    /// <summary>
    /// Reapplies the saved resolution whenever the window regains focus.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
            UpdateResolution();
    }

    private void UpdateEffects(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Quality presets is null during setting effects!");
            return;
        }

        // Only records the level and raises OnEffectsQualityChanged. The VFXs table filtered at
        // startup is not rebuilt here.
        CurrentQualityPreset.Effects = data.Effects;
        OnEffectsQualityChanged?.Invoke();
    }

    private void UpdateGlassQuality(QualityPreset data)
    {
        if (data == null)
        {
            Debug.LogErrorFormat("Quality preseta is null during glass quality!");
            return;
        }

        // Only records the level and raises GlassQualityChanged.
        CurrentQualityPreset.GlassQuality = data.GlassQuality;
        GlassQualityChanged?.Invoke();
    }

    /// <summary>
    /// These write to the video_custom section of INI.GlobalConfig, not to Unity PlayerPrefs, using
    /// the QualityType enum names as keys.
    /// </summary>
    private void SetPlayerPrefs(QualityType type, int value)
    {
        INI.GlobalConfig.SetInt("video_custom", type.ToString(), value);
    }

    private void SetPlayerPrefs(QualityType type, string value)
    {
        INI.GlobalConfig.Set("video_custom", type.ToString(), value);
    }


    /// <summary>
    /// Looks values up in the user config first, then in Constants.DefaultSettings, then returns
    /// defaultValue.
    /// </summary>
    private int GetPlayerPrefs(QualityType type, int defaultValue)
    {
        return INI.GlobalConfig.GetInt("video_custom", type.ToString(), 
            Constants.DefaultSettings.GetInt("video_custom", type.ToString(), defaultValue));
    }
    
        
    private bool GetPlayerPrefs(QualityType type, bool defaultValue)
    {
        return INI.GlobalConfig.GetBool("video_custom",type.ToString(), 
            Constants.DefaultSettings.GetBool("video_custom", type.ToString(), defaultValue));
    }

    private void SaveQualityType(QualityPresetType value)
    {
        // Stores the enum as its int value under video/qualityPreset, which LoadQualityType reads
        // back.
        INI.GlobalConfig.SetInt("video", "qualityPreset", (int)value);
    }
    
    private string GetPlayerPrefs(QualityType type, string defaultValue)
    {
        return INI.GlobalConfig.Get("video_custom", type.ToString(), 
            Constants.DefaultSettings.Get("video_custom", type.ToString(), defaultValue));
    }
    
    public void UpdateResolution()
    {
        // Falls back from the user config to DefaultSettings and then to the current screen
        // resolution.
        string resToSave = INI.GlobalConfig.Get("video", QualityType.Resolution.ToString(),
            Constants.DefaultSettings.Get("video", QualityType.Resolution.ToString(),GetDefaultResolution()));
        UpdateResolution(resToSave);
    }
    
    public void SaveResolution(string value)
    {
        // Only persists the value. Nothing is applied until UpdateResolution runs, for example on
        // the next focus gain or preset change.
        INI.GlobalConfig.Set("video", QualityType.Resolution.ToString(), value);
    }
    
    private QualityPresetType LoadQualityType()
    {
        // Falls back to High when neither config has a value. An int that is not a defined
        // QualityPresetType is still cast through.
        return (QualityPresetType)INI.GlobalConfig.GetInt("video", "qualityPreset",
            Constants.DefaultSettings.GetInt("video", "qualityPreset", (int)QualityPresetType.High));
    }


    public ParticleSystem TryCreateParticles(VFXType type, Transform parent)
    {
        // Returns null for a type not loaded at startup, such as one filtered out by the effects
        // level.
        if (!VFXs.ContainsKey(type))
        {
            return null;
        }

        // Clones the stored controller's object, and the clone's own controller picks the particle
        // system to return.
        GameObject vfx = Instantiate(VFXs[type].gameObject);
        ParticleSystem particle = vfx.GetComponent<QualityVFXController>().GetParticleSystem();

        vfx.transform.SetParent(parent);
        // Only the returned system's transform is zeroed under the parent. When that is the root's
        // own system, the whole clone sits at the parent's origin.
        particle.transform.localPosition = Vector3.zero;
        particle.transform.localRotation = Quaternion.identity;

        return particle;
    }

    public QualityVFXController GetVFX(VFXType type)
    {
        // Throws KeyNotFoundException for a missing type, unlike the creators that return null.
        return VFXs[type];
    }

    public ParticleSystem CreateAndPlayParticle(QualityVFXController vfxController, Transform parent)
    {
        // Playback starts right after the particle is created under parent.
        ParticleSystem particle = CreateParticle(vfxController, parent);

        particle.EnableEmission(true, true);
        particle.Play();

        return particle;
    }

    public ParticleSystem CreateParticle(QualityVFXController vfxController, Transform parent)
    {
        // Places the clone the same way as TryCreateParticles, but from a controller the caller
        // already holds.
        GameObject vfx = Instantiate(vfxController.gameObject);
        ParticleSystem particle = vfx.GetComponent<QualityVFXController>().GetParticleSystem();

        vfx.transform.SetParent(parent);
        particle.transform.localPosition = Vector3.zero;
        particle.transform.localRotation = Quaternion.identity;

        return particle;
    }

    public ParticleSystem CreateParticle(VFXType type, Transform parent)
    {
        // A missing type leaves the controller null, so the null check returns null.
        QualityVFXController controller;
        VFXs.TryGetValue(type, out controller);
        if (controller == null)
        {
            return null;
        }

        GameObject vfx = Instantiate(controller.gameObject);
        ParticleSystem particle = vfx.GetComponent<QualityVFXController>().GetParticleSystem();

        vfx.transform.SetParent(parent);
        particle.transform.localPosition = Vector3.zero;
        particle.transform.localRotation = Quaternion.identity;

        return particle;
    }

    private void Disable()
    {
        // Deactivating the object leaves Initialized false.
        gameObject.SetActive(false);
    }

    [ContextMenu("Reset prefs values")]
    public void ResetPrefsValues()
    {
        SaveQualityType(QualityPresetType.Medium);
        // Writes the Medium value just saved once more.
        INI.GlobalConfig.SetInt("video", "qualityPreset", (int)QualityPresetType.Medium);
        SetPlayerPrefs(QualityType.Antialiasing, 1);
        SetPlayerPrefs(QualityType.AmbientOcclusion, 1);
        SetPlayerPrefs(QualityType.ScreenSpaceReflection, 1);
        SetPlayerPrefs(QualityType.Bloom, 1);
        SetPlayerPrefs(QualityType.AnisotropicFiltering, 1);
        SetPlayerPrefs(QualityType.Shadows, 1);
        SetPlayerPrefs(QualityType.VerticalSynchronization, 1);
    }
}
