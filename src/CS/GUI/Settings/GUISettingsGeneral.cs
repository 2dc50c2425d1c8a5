/*
 * Keeps the general settings panel in step with the INI GlobalConfig. Load reads each value,
 * falling back to Constants.DefaultSettings, into sliders, toggles and the vsync switcher. Save
 * converts the controls back, writes them, pushes them to the live game systems and persists the
 * config. InitView hooks the live-label handlers and fixes the FOV range before LoadAndApply, so
 * stored settings are applied as soon as the view is built. Reset copies defaults over the edited
 * keys and runs the same load-and-save pass.
 */
using CS.Settings.INI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.Settings
{
    public class GUISettingsGeneral : GUISettingsContent
    {
        private const string VSyncPlayerPrefs = "vsync";
        private const string CameraSmoothPrefs = "cameraSmooth";
        /// <summary>
        /// Raw smoothing value written to config; the slider shows it mapped into 0..1 between
        /// MinCameraSmoothValue and MaxCameraSmoothValue.
        /// </summary>
        private const float DefaultCameraSmoothValue = 24f;

        private const string TargetFrameRatePrefs = "targetfps";
        private const int DefaultTargetFrameRateValue = 60;
        /// <summary>
        /// The top of the frame-rate range stands for no frame cap: it is labelled "unlimited" and
        /// applied as an Application.targetFrameRate of -1.
        /// </summary>
        private const int MaxTargetFrameRateValue = 144;
        private const int MinTargetFrameRateValue = 20;

        /// <summary>
        /// These are the raw values at the slider's ends: position 0 maps to 24 and position 1 to
        /// 14, so moving the slider right lowers the stored value.
        /// </summary>
        private const float MaxCameraSmoothValue = 14f;
        private const float MinCameraSmoothValue = 24f;

        [SerializeField] private Slider mouseSlider;
        [SerializeField] private Slider textSpeedSlider;
        [SerializeField] private Slider fovSlider;
        [SerializeField] private Slider cameraSmoothSlider;

        [SerializeField] private Slider targetFrameRateSlider;
        
        [SerializeField] private AutoLocalizedText mouseValueText;
        [SerializeField] private AutoLocalizedText targetFrameRateText;
        [SerializeField] private GUISettingsArrows vSyncSwitcher;

        [SerializeField] private Text TwitterPlayerInfo;
        [SerializeField] private AutoLocalizedText TwitterNoConnectedInfo;
        [SerializeField] private AutoLocalizedText TwitterButtonText;
        [SerializeField] private GUIStylesheet twitterStyleSheet;
        
        [SerializeField] private Toggle hintorialToggle;
        [SerializeField] private Toggle invertXAxis;
        [SerializeField] private Toggle invertYAxis;
        [SerializeField] private Toggle vibrationsToggle;
        [SerializeField] private Dropdown languageDropdown;
        
        protected override void InitView()
        {
            base.InitView();
            vSyncSwitcher.ValueChanged += VSyncSwitcher_OnValueChanged;
            mouseSlider.onValueChanged.AddListener(SetMouseSensitivityText);
            targetFrameRateSlider.onValueChanged.AddListener(SetTargetFrameRateValueText);
            // The range is set before loading because a Unity Slider clamps value to its current
            // range.
            fovSlider.minValue = Constants.MinFov;
            fovSlider.maxValue = Constants.MaxFov;
            fovSlider.onValueChanged.AddListener(SetFov);
            // Listeners are already attached, so loaded values that move the sliders also refresh
            // the mouse and frame-rate labels and apply the FOV.
            LoadAndApply();
        }

        private void OnEnable()
        {
            Localization.OnLanguageChange += LocalizationOnOnLanguageChange;            
        }

        private void OnDisable()
        {
            Localization.OnLanguageChange -= LocalizationOnOnLanguageChange;
        }

        /// <summary>
        /// The "unlimited" label is localized, so the frame-rate text is rebuilt from the stored
        /// value on each language change.
        /// </summary>
        private void LocalizationOnOnLanguageChange(string language)
        {
            var value = GetTargetFrameRateValue();
            if (value >= MaxTargetFrameRateValue)
            {
                targetFrameRateText.text = Localization.Get("unlimited");
                
            }
            else
            {
                targetFrameRateText.text = value.ToString();
            }
        }

        public void Load()
        {
            float mouseSensitivity = GlobalConfig.GetFloat("mouse", "sensitivity", Constants.DefaultSettings.GetFloat("mouse", "sensitivity", 1f));
            // Inverse of the curve in Save: stored values above 1 become their square root on the
            // slider, e.g. 4 shows as 2, while 0.5 stays 0.5.
            mouseSlider.value = (mouseSensitivity <= 1f ? mouseSensitivity : Mathf.Sqrt(mouseSensitivity));
            cameraSmoothSlider.value = GetCameraSmoothValue();
            textSpeedSlider.value = GlobalConfig.GetFloat("general", "textSpeed", Constants.DefaultSettings.GetFloat("general", "textSpeed", 1f));
            fovSlider.value = Constants.GetCameraFov();
            targetFrameRateSlider.value = GetTargetFrameRateValue();
            vSyncSwitcher.Value = GlobalConfig.GetInt("video", "VerticalSynchronization",
                Constants.DefaultSettings.GetInt("video", "VerticalSynchronization", 0));
            hintorialToggle.isOn = GlobalConfig.GetBool("general", "hintTutorial",
                Constants.DefaultSettings.GetBool("general", "hintTutorial", true));
            invertXAxis.isOn = GlobalConfig.GetBool("mouse", "invertXAxis",
                Constants.DefaultSettings.GetBool("general", "invertXAxis", false));
            invertYAxis.isOn = GlobalConfig.GetBool("mouse", "invertYAxis",
                Constants.DefaultSettings.GetBool("general", "invertYAxis", false));
            vibrationsToggle.isOn = GlobalConfig.GetBool("pad", "vibration",
                Constants.DefaultSettings.GetBool("general", "vibration", false));
            RefreshTwitterOptions();
        }
        
        /// <summary>
        /// Saving straight after loading applies every stored value to the running game, not only
        /// to the controls.
        /// </summary>
        public void LoadAndApply()
        {
            Load();
            Save();
        }

        public override void Save()
        {
            // Slider values above 1 are squared before storing, e.g. 2 becomes 4 and 1.5 becomes
            // 2.25; values up to 1 are kept.
            float sensitivity = mouseSlider.value <= 1f ? mouseSlider.value : Mathf.Pow(mouseSlider.value, 2f);
            SetMouseSensitivity(sensitivity);
            SetCameraSmooth(cameraSmoothSlider.value);
            SetTextSpeed(textSpeedSlider.value);
            SetFov(fovSlider.value);
            SetTargetFrameRate(targetFrameRateSlider.value);
            SetVSync(vSyncSwitcher.Value);
            SetHintorialEnabled(hintorialToggle.isOn);
            SetInvertXAxis(invertXAxis.isOn);
            SetInvertYAxis(invertYAxis.isOn);
            SetVibrationEnabled(vibrationsToggle.isOn);

            // Pushed here as well because SetMouseSensitivity only updates input while
            // GUIKitchen.Me exists.
            Game.Input.UpdateInputSensitivity(sensitivity);
            CS.Settings.INI.GlobalConfig.Save(true);
        }

        /// <summary>
        /// Only VSyncType.None leaves the frame-rate slider usable; the two vsync modes lock it at
        /// 60 or 60 / 2 = 30 and update its label.
        /// </summary>
        private void VSyncSwitcher_OnValueChanged(int value)
        {
            VSyncType vSyncType = (VSyncType)value;
            targetFrameRateSlider.interactable = vSyncType == VSyncType.None;

            switch (vSyncType)
            {
                case VSyncType.None:
                    targetFrameRateSlider.interactable = true;
                    break;
                case VSyncType.EveryVBlank:
                    SetTargetFrameRateValueText(DefaultTargetFrameRateValue);
                    targetFrameRateSlider.value = DefaultTargetFrameRateValue;
                    targetFrameRateSlider.interactable = false;
                    break;
                case VSyncType.SecondVBlank:
                    SetTargetFrameRateValueText(DefaultTargetFrameRateValue / 2);
                    targetFrameRateSlider.value = DefaultTargetFrameRateValue / 2;
                    targetFrameRateSlider.interactable = false;
                    break;
                default:
                    Debug.LogErrorFormat("Setted vsync, doesn't contains specified key for vertical synchronization!");
                    break;
            }
        }

        private void SetVSync(int value)
        {
            SetVSync((VSyncType) value);
            GlobalConfig.SetInt("video", "VerticalSynchronization", value);
        }

        private void SetVSync(VSyncType vSyncType)
        {
            // Maps the mode onto Unity's vSyncCount: EveryVBlank gives 1, SecondVBlank 2, anything
            // else 0.
            QualitySettings.vSyncCount = vSyncType == VSyncType.EveryVBlank ? 1 : vSyncType == VSyncType.SecondVBlank ? 2 : 0;
        }

        private float GetCameraSmoothValue()
        {
            var smooth = CS.Settings.INI.GlobalConfig.GetFloat("video", CameraSmoothPrefs, Constants.DefaultSettings.GetFloat("video", CameraSmoothPrefs, DefaultCameraSmoothValue));
            // Returns the slider position for the stored value, e.g. 24 gives 0, 19 gives 0.5 and
            // 14 gives 1; InverseLerp clamps values outside that span.
            return Mathf.InverseLerp(MinCameraSmoothValue, MaxCameraSmoothValue, smooth);
        }

        /// <summary>
        /// Converts the slider position back with Lerp, e.g. 0.5 gives 19, stores it and applies it
        /// to the local player when one exists.
        /// </summary>
        public void SetCameraSmooth(float value)
        {
            var smooth = Mathf.Lerp(MinCameraSmoothValue, MaxCameraSmoothValue, value);
            GlobalConfig.SetFloat("video", CameraSmoothPrefs, smooth);

            if (Player.Me != null)
            {
                Player.Me.SetCameraSmooth(smooth);
            }
        }

        private int GetTargetFrameRateValue()
        {
            return GlobalConfig.GetInt("video", "targetFPS", Constants.DefaultSettings.GetInt("video", "targetFPS", 0));
        }

        private void SetTargetFrameRate(float value)
        {
            int intValue = (int)value;
            // Clamps to 20..144 before storing, e.g. 10 becomes 20 and 200 becomes 144; the int
            // cast truncates, so 59.9 becomes 59.
            if (intValue <= MinTargetFrameRateValue)
                intValue = MinTargetFrameRateValue;
            else if (intValue >= MaxTargetFrameRateValue)
                intValue = MaxTargetFrameRateValue;

            GlobalConfig.SetInt("video", "targetFPS", intValue);
            // 144 lifts the cap with -1; any other value is applied as the frame target.
            Application.targetFrameRate = intValue == MaxTargetFrameRateValue ? -1 : intValue;
        }

        /// <summary>
        /// Updates the label while the slider moves and also writes the unclamped value to config;
        /// Save later stores the clamped one.
        /// </summary>
        private void SetTargetFrameRateValueText(float value)
        {
            var intval = (int)value;
            if (intval >= MaxTargetFrameRateValue)
            {
                targetFrameRateText.text = Localization.Get("unlimited");
            }
            else
            {
                targetFrameRateText.text = intval.ToString();
            }

            GlobalConfig.SetInt("video", "targetFPS", intval);
        }

        private void SetFov(float value)
        {
            GlobalConfig.SetFloat("video", "fov", value);
            if (FpsCamera.Me != null)
            {
                FpsCamera.Me.ChangeCamerasFOV(value, 0);
            }
        }

        public void SetMouseSensitivity(float vol)
        {
            GlobalConfig.SetFloat("mouse", "sensitivity", vol);

            // Unity objects test false when destroyed or missing, so kitchen input and sensitivity
            // are only updated while GUIKitchen.Me exists; the config value is written either way.
            if (GUIKitchen.Me)
            {
                Game.KitchenServices.KitchenInput.mouseSensitivity = vol;
                Game.Input.UpdateInputSensitivity(vol);
            }
        }

        public void SetMouseSensitivityText(float value)
        {
            // Shows the same squared value that Save will store, e.g. a slider at 1.5 shows
            // "2.25".
            if (value > 1f)
            {
                value *= value;
            }
            mouseValueText.text = value.ToString("F2");
        }

        private void SetInvertXAxis(bool isEnabled)
        {
            GlobalConfig.SetBool("mouse", "invertXAxis", isEnabled);
            Game.Input.SetXAxisInvert(isEnabled);
        }

        private void SetInvertYAxis(bool isEnabled)
        {
            GlobalConfig.SetBool("mouse", "invertYAxis", isEnabled);
            Game.Input.SetYAxisInvert(isEnabled);
        }

        private void SetHintorialEnabled(bool enabled)
        {
            GlobalConfig.SetBool("general", "hintTutorial", enabled);
            Singleton<Hintorial>.Me.raisingEnabled = enabled;
        }

        public void ResetHintorialAction()
        {
            Singleton<Hintorial>.Me.ResetAll();
        }

        public void SetTextSpeed(float speed)
        {
            GlobalConfig.SetFloat("general", "textSpeed", speed);
            Intercom.TextSpeed = speed;
        }

        private void SetVibrationEnabled(bool enabled)
        {
            GlobalConfig.SetBool("pad", "vibration", enabled);
            Game.KitchenServices.KitchenInput.IsForceFeedbackEnabled = enabled;
        }

        /// <summary>
        /// Swaps the account row between connected and not connected, based on SocialMediaManager's
        /// user data. When connected, it shows "@" plus the screen name saved in PlayerPrefs in the
        /// highlight colour. Otherwise, it shows the not-connected notice and highlights the button
        /// text instead.
        /// </summary>
        public void RefreshTwitterOptions()
        {
            if (Singleton<SocialMediaManager>.Me.TwitterData.UserDataIsNotNull())
            {
                TwitterPlayerInfo.gameObject.SetActive(true);
                TwitterNoConnectedInfo.gameObject.SetActive(false);

                TwitterPlayerInfo.text = "@" + PlayerPrefs.GetString("TwitterUserScreenName");
                TwitterPlayerInfo.color = twitterStyleSheet.highlightColor;
                    
                // The strings assigned to these AutoLocalizedText fields are localization keys,
                // not display text.
                TwitterButtonText.text = "twitter_reset_account_button";
                TwitterButtonText.color = twitterStyleSheet.normalColor;
            }
            else
            {
                TwitterPlayerInfo.gameObject.SetActive(false);
                TwitterNoConnectedInfo.gameObject.SetActive(true);
                
                TwitterNoConnectedInfo.text = "twitter_no_connect_info";
                TwitterPlayerInfo.color = twitterStyleSheet.normalColor;
                        
                TwitterButtonText.text = "twitter_login_account_button";
                TwitterButtonText.color = twitterStyleSheet.highlightColor;
            }
        }
        
        /// <summary>
        /// Applies defaults at once, with no confirmation popup.
        /// </summary>
        public override void ResetToDefault()
        {
            ApplyDefaultSettings();
        }

        private void ApplyDefaultSettings()
        {
            // Each listed key is copied from the defaults file into GlobalConfig, including
            // "general" "context", which this panel does not load; LoadAndApply then reloads the
            // controls, reapplies and saves them.
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", "targetFPS");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", "VerticalSynchronization");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", CameraSmoothPrefs);
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "video", "fov");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "mouse", "sensitivity");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "general", "textSpeed");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "general", "context");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "general", "hintTutorial");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "mouse", "invertXAxis");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "mouse", "invertYAxis");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "pad", "vibration");
            LoadAndApply();
        }
    }
}
