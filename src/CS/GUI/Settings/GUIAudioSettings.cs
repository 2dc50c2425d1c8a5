/*
 * Audio tab of the settings screen. Three sliders set MasterAudio bus volumes live through their
 * change listeners. Save writes the slider values to GlobalConfig under "audio", sets the buses
 * again, saves the radio stations, reloads own music and saves the config. InitView hooks up the
 * listeners and then calls LoadAndApply, so values read from the config are written straight back
 * and saved. ResetToDefault copies the three default entries into GlobalConfig, resets own music
 * and loads again.
 */
using UnityEngine;
using UnityEngine.UI;
using CS.Settings.INI;

namespace CS.GUI.Settings
{
    public class GUIAudioSettings : GUISettingsContent
    {
        private const string MusicVol = "musicVol";
        private const string SoundsVol = "soundsVol";
        private const string AmbientVol = "ambientVol";

        [SerializeField] private Slider soundsSlider;
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Slider ambientSlider;
        [SerializeField] private bool inScene = true;
        [SerializeField] private Radio radio;
        [SerializeField] private GUIOptionsRadioInternet radioStations;
        [SerializeField] private GUIOptionsOwnMusic mp3Music;

        // === Init ===
        protected override void InitView()
        {
            base.InitView();
            // Listeners are attached before LoadAndApply, so a loaded value that differs from a
            // slider's current one also fires its listener and applies the volume.
            soundsSlider.onValueChanged.AddListener(SetSoundsVolume);
            musicSlider.onValueChanged.AddListener(SetMusicVolume);
            ambientSlider.onValueChanged.AddListener(SetAmbientVolume);
            LoadAndApply();
        }

        // === Load ===
        /// <summary>
        /// <para>Load settings to interface elements</para>
        /// </summary>
        public void Load()
        {
            // The fallbacks nest: the config value, else the default-settings value, else the
            // literal (1 for sounds, 0.5 for music, 1 for ambient).
            soundsSlider.value = GlobalConfig.GetFloat("audio", "sounds", Constants.DefaultSettings.GetFloat("audio", "sounds", 1f));
            musicSlider.value = GlobalConfig.GetFloat("audio", "music", Constants.DefaultSettings.GetFloat("audio", "music", 0.5f));
            ambientSlider.value = GlobalConfig.GetFloat("audio", "ambient", Constants.DefaultSettings.GetFloat("audio", "ambient", 1f));
        }

        /// <summary>
        /// <para>Load & save settings from interface elements</para>
        /// </summary>
        public void LoadAndApply()
        {
            Load();
            // Saving right after loading means that on a first run, with no config values, the
            // fallback values are written to the config.
            Save();
        }

        // === Save ===
        /// <summary>
        /// <para>Save settings from interface elements</para>
        /// </summary>
        public override void Save()
        {
            SaveSoundsVolume(soundsSlider.value);
            SaveMusicVolume(musicSlider.value);
            SaveAmbientVolume(ambientSlider.value);

            radioStations.Save();
            mp3Music.LoadMusic();

            GlobalConfig.Save(true);
        }

        //  === APPLY ===
        private void SetSoundsVolume(float vol)
        {
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[SFX]", vol);
        }

        private void SetMusicVolume(float vol)
        {
            // Music also goes to MusicManager here. SaveMusicVolume sets only the bus.
            MusicManager.Me.UpdateVolume(vol);
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[Music]", vol);
        }

        private void SetAmbientVolume(float vol)
        {
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[Ambient]", vol);
        }

        // === SAVE ===
        private void SaveSoundsVolume(float vol)
        {
            // Writes the config value and sets the bus too, so Save applies volumes even if no
            // listener fired.
            GlobalConfig.SetFloat("audio", "sounds", vol);
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[SFX]", vol);
        }

        private void SaveMusicVolume(float vol)
        {
            GlobalConfig.SetFloat("audio", "music", vol);
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[Music]", vol);
        }

        private void SaveAmbientVolume(float vol)
        {
            GlobalConfig.SetFloat("audio", "ambient", vol);
            DarkTonic.MasterAudio.MasterAudio.SetBusVolumeByName("[Ambient]", vol);
        }

        /// <summary>
        /// <para>Resets settings to default value and save default value</para>
        /// </summary>
        public override void ResetToDefault()
        {
            // Apply default settings
            ApplyDefaultSettings();
        }

        /// <summary>
        /// <para>Loads default settings</para>
        /// </summary>
        private void ApplyDefaultSettings()
        {
            // Only these three keys are reset; other audio entries in GlobalConfig are left as
            // they are.
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "audio", "sounds");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "audio", "music");
            GlobalConfig.CopyFrom(Constants.DefaultSettings, "audio", "ambient");

            mp3Music.ReturnToDefault();
            // Copying into GlobalConfig does not move the sliders. LoadAndApply reads the values
            // back into them, which fires the listeners where values change, and then saves.
            LoadAndApply();
        }
    }
}
