/*
 * Binds the video settings tab to the quality manager and the global INI config. Changing any of
 * the eight per-feature switchers moves the preset buttons to the last button, used as Custom,
 * while picking a preset loads that preset's values into the switchers. Load fills the controls
 * from a preset plus the stored resolution, fullscreen and monitor values, and applies fullscreen
 * and resolution at once. Save writes the controls back to the config and applies the quality
 * settings. Resetting copies defaults into the config, then saves and reloads.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CS.GUI.Settings
{
    public class GUISettingsVideo : GUISettingsContent
    {
        [SerializeField]
        private GUIButtonGroup graphicPresets;
        [SerializeField]
        private Dropdown resolutionDropdown;
        [SerializeField]
        private GUISettingsArrows antialiasingSwitcher;
        [SerializeField]
        private GUISettingsArrows ambientOcclusionSwitcher;
        [SerializeField]
        private GUISettingsArrows reflectionsSwitcher;
        [SerializeField]
        private GUISettingsArrows bloomSwitcher;
        [SerializeField]
        private GUISettingsArrows anisoSwitcher;
        [SerializeField]
        private GUISettingsArrows shadowsSwitcher;
        [SerializeField]
        private GUISettingsArrows particlesSwitcher;
        [SerializeField]
        private GUISettingsArrows fullscreenSwitcher;
        [SerializeField]
        private GUISettingsArrows glassQualitySwitcher;
        [SerializeField]
        private GUISettingsArrows defaultMonitorSwitchers;
        [SerializeField]
        private GameObject settingsChangedText;

        /// <summary>
        /// These are the switchers whose change turns the preset into Custom. Fullscreen and
        /// monitor are left out, so changing them keeps the chosen preset.
        /// </summary>
        private GUISettingsArrows[] customSettings;

        public Action<float> OnFOVChange;

        protected override void InitView()
        {
            base.InitView();

            customSettings = new GUISettingsArrows[] { antialiasingSwitcher, ambientOcclusionSwitcher, reflectionsSwitcher, bloomSwitcher, anisoSwitcher, shadowsSwitcher, particlesSwitcher, glassQualitySwitcher };
            foreach (GUISettingsArrows setting in customSettings)
            {
                setting.AddListenerToButtons(SetVideoPresetCustom);
            }
            // Preset buttons are indexed by QualityPresetType values: Load selects
            // (int)QualityType and Save casts SelectedIndex back, so the button order has to match
            // the enum.
            graphicPresets.AddListenerToButtons(SetVideoPreset);

            resolutionDropdown.ClearOptions();
            // The option texts are the resolution strings that Load matches and Save stores.
            resolutionDropdown.AddOptions(new Resolutions().GetAvaiableResolutions());
        }

        private void OnEnable()
        {
            StartCoroutine(QualityDelayedSet());
        }

        private System.Collections.IEnumerator QualityDelayedSet()
        {
            // Waits frame by frame until the quality manager has initialized, and only then reads
            // CurrentQualityPreset.
            while (LanleTix.Singleton<QualityManager>.Me.Initialized == false)
            {
                yield return null;
            }
            graphicPresets.SelectIndex((int)QualityManager.CurrentQualityPreset.QualityType);
        }

        public void Load(QualityPreset preset)
        {
            graphicPresets.SelectIndex((int)preset.QualityType);
            ambientOcclusionSwitcher.Value = preset.AmbientOcclusion;
            anisoSwitcher.Value = preset.AnisotropicFiltering;
            antialiasingSwitcher.Value = preset.Antialiasing;
            bloomSwitcher.Value = preset.Bloom;
            reflectionsSwitcher.Value = preset.ScreenSpaceReflection;
            shadowsSwitcher.Value = preset.Shadows;
            particlesSwitcher.Value = preset.Effects;
            glassQualitySwitcher.Value = preset.GlassQuality;
            // The stored resolution text, or the default config value, or the quality manager's
            // default, is looked up among the option texts; IndexOf yields -1 when it matches no
            // option.
            resolutionDropdown.value = resolutionDropdown.options.Select(x => x.text).ToList().IndexOf(INI.GlobalConfig.Get("video", QualityType.Resolution.ToString(), Constants.DefaultSettings.Get("video", QualityType.Resolution.ToString(),
                LanleTix.Singleton<QualityManager>.Me.GetDefaultResolution())));
            
            // Each value falls back from the user config to the default config and then to a
            // literal: 1 for fullscreen and 0 for the monitor.
            fullscreenSwitcher.Value = INI.GlobalConfig.GetInt("video", QualityType.Fullscreen.ToString(),
                Constants.DefaultSettings.GetInt("video", QualityType.Fullscreen.ToString(), 1));

            defaultMonitorSwitchers.Value = INI.GlobalConfig.GetInt("video", "selectMonitor",
                Constants.DefaultSettings.GetInt("video", "selectMonitor", 0));


            // Fullscreen mode and resolution are pushed to the quality manager right away, using
            // the stored config rather than the switchers.
            LanleTix.Singleton<QualityManager>.Me.UpdateFullscreen(INI.GlobalConfig.GetInt("video", QualityType.Fullscreen.ToString(),
                Constants.DefaultSettings.GetInt("video", QualityType.Fullscreen.ToString(), 1)));
            LanleTix.Singleton<QualityManager>.Me.UpdateResolution();

        }

        public void Load(QualityPresetType type)
        {
            // An unknown preset type logs an error and leaves the controls as they are.
            if (LanleTix.Singleton<QualityManager>.Me.Qualities.ContainsKey(type))
            {
                Load(LanleTix.Singleton<QualityManager>.Me.Qualities[type]);
            }
            else
            {
                Debug.LogErrorFormat("[GUISettingsVideo] Unknown Quality type: {0}", type.ToString());
            }
        }

        public void LoadLast()
        {
            Load(QualityManager.CurrentQualityPreset);
        }

        public override void Save()
        {
            // Monitor, resolution, fullscreen and preset index are saved in every case; the
            // per-feature values are written only for Custom.
            INI.GlobalConfig.SetInt("video", "selectMonitor", defaultMonitorSwitchers.Value);
            LanleTix.Singleton<QualityManager>.Me.SaveResolution(resolutionDropdown.options[resolutionDropdown.value].text);
            INI.GlobalConfig.SetInt("video", QualityType.Fullscreen.ToString(), fullscreenSwitcher.Value);
            INI.GlobalConfig.SetInt("video", "qualityPreset", graphicPresets.SelectedIndex);
            QualityPresetType preset = (QualityPresetType)graphicPresets.SelectedIndex;
            if (preset == QualityPresetType.Custom)
            {
                // For Custom, a new QualityPreset is built from the switchers, applied, and each
                // of its values written under the video_custom section.
                QualityPreset settings = ScriptableObject.CreateInstance<QualityPreset>();
                settings.QualityType = preset;
                settings.Antialiasing = antialiasingSwitcher.Value;
                settings.AmbientOcclusion = ambientOcclusionSwitcher.Value;
                settings.ScreenSpaceReflection = reflectionsSwitcher.Value;
                settings.Bloom = bloomSwitcher.Value;
                settings.AnisotropicFiltering = anisoSwitcher.Value;
                settings.Shadows = shadowsSwitcher.Value;
                settings.Effects = particlesSwitcher.Value;
                settings.GlassQuality = glassQualitySwitcher.Value;

                LanleTix.Singleton<QualityManager>.Me.UpdateOverallQualitySettings(settings, false, false);
                INI.GlobalConfig.SetInt("video_custom", QualityType.AnisotropicFiltering.ToString(), settings.AnisotropicFiltering);
                INI.GlobalConfig.SetInt("video_custom", QualityType.Antialiasing.ToString(), settings.Antialiasing);
                INI.GlobalConfig.SetInt("video_custom", QualityType.AmbientOcclusion.ToString(), settings.AmbientOcclusion);
                INI.GlobalConfig.SetInt("video_custom", QualityType.ScreenSpaceReflection.ToString(), settings.ScreenSpaceReflection);
                INI.GlobalConfig.SetInt("video_custom", QualityType.Bloom.ToString(), settings.Bloom);
                INI.GlobalConfig.SetInt("video_custom", QualityType.Shadows.ToString(), settings.Shadows);
                INI.GlobalConfig.SetInt("video_custom", QualityType.GlassQuality.ToString(), settings.GlassQuality);
                INI.GlobalConfig.SetInt("video_custom", QualityType.Effects.ToString(), settings.Effects);
            }
            else
            {
                // Named presets are applied by type, and their per-feature values are not written
                // to the config.
                LanleTix.Singleton<QualityManager>.Me.UpdateOverallQualitySettings(preset, false);
            }
            // The config is flushed once all values are set.
            INI.GlobalConfig.Save(true);
        }

        public void ToggleChangedSettings(bool active)
        {
            settingsChangedText.SetActive(active);
        }

        public void SetVideoPresetCustom()
        {
            // The last preset button is taken as Custom, matching the enum cast in Save.
            graphicPresets.SelectIndex(graphicPresets.ButtonsCount - 1);
            SetUnsavedChangesWarrning();
        }

        public void SetVideoPreset()
        {
            Load((QualityPresetType)graphicPresets.SelectedIndex);
            SetUnsavedChangesWarrning();
        }

        private void SetUnsavedChangesWarrning()
        {
            // The changed-settings text is shown only when the particles switcher differs from the
            // current preset's Effects value.
            ToggleChangedSettings(!(particlesSwitcher.Value == QualityManager.CurrentQualityPreset.Effects));
        }

        public override void ResetToDefault()
        {
            ApplyDefaultSettings();
        }

        private void ApplyDefaultSettings()
        {
            // Order matters: defaults are copied into the config first, then the controls are set,
            // then Save writes the controls and LoadLast reloads from the current preset.
            INI.GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", "selectMonitor");
            defaultMonitorSwitchers.Value = Constants.DefaultSettings.GetInt("video", "selectMonitor", 0);
            // The monitor choice is also stored in PlayerPrefs under UnitySelectMonitor.
            PlayerPrefs.SetInt("UnitySelectMonitor", defaultMonitorSwitchers.Value);

            foreach (QualityType type in Enum.GetValues(typeof(QualityType)))
            {
                // Vertical sync is left out of the reset. Fullscreen and Resolution live in the
                // video section, and every other quality type lives in video_custom.
                if (type == QualityType.VerticalSynchronization)
                {
                    continue;
                }
                if (type == QualityType.Fullscreen || type == QualityType.Resolution)
                {
                    INI.GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", type.ToString());
                }
                else
                {
                    INI.GlobalConfig.CopyFrom(Constants.DefaultSettings, "video_custom", type.ToString());
                }
            }

            INI.GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", "qualityPreset");
            // The preset index comes from the config values just copied, with 1 as the last
            // fallback.
            graphicPresets.SelectIndex(INI.GlobalConfig.GetInt("video", "qualityPreset", Constants.DefaultSettings.GetInt("video", "qualityPreset", 1)));
            
            string resolution = LanleTix.Singleton<QualityManager>.Me.GetDefaultResolution();
            resolutionDropdown.value = resolutionDropdown.options.Select(x => x.text).ToList().IndexOf(resolution);
            LanleTix.Singleton<QualityManager>.Me.UpdateResolution(resolution);
            
            // Fullscreen falls back to 0 here, whereas Load falls back to 1.
            fullscreenSwitcher.Value = INI.GlobalConfig.GetInt("video",
                QualityType.Fullscreen.ToString(), 0);

            LanleTix.Singleton<QualityManager>.Me.UpdateFullscreen(fullscreenSwitcher.Value);
            // Save writes the reset controls and applies them; LoadLast then refreshes the
            // controls from the resulting current preset.
            Save();
            LoadLast();
        }
    }
}
