/*
 * Singleton that drives shelter ambient audio through MasterAudio. On init it subscribes to the
 * current shelter game service's environment changes and day-summary events. An environment change
 * stops every configured ambient source, plays the first settings entry matching the new scene at
 * each of its transforms, records the scene, and raises SoundEnviroChanged. A day summary start
 * replaces the ambience with the end-of-day sound, and the summary end stops that sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Shelter.EnvironmentScene;
using UnityEngine;
using LanleTix;

namespace Shelter.Sounds
{
    public class ShelterSoundsManager : TemporalSingleton<ShelterSoundsManager>
    {
        /// <summary>
        /// Per-scene settings: the sound name, its volume, and the transforms where it plays as 3D
        /// sound.
        /// </summary>
        [Serializable]
        public class ShelterAmbientSettings
        {
            [SerializeField] private EnvironmentSceneType sceneType;
            [SerializeField] private string ambientSoundName;
            [SerializeField] private float ambientSoundVolume = 1;
            [SerializeField] private List<Transform> amientTransformSource;

            public EnvironmentSceneType SceneType
            {
                get { return sceneType; }
            }

            public string AmbientSoundName
            {
                get { return ambientSoundName; }
            }

            public float AmbientSoundVolume {
                get { return this.ambientSoundVolume; }
            }

            public IReadOnlyCollection<Transform> AmientTransformSource
            {
                get { return this.amientTransformSource; }
            }
        }

        [SerializeField] private string endDayAmbientSound;

        [SerializeField] private List<ShelterAmbientSettings> ambientSettingsCollection = new List<ShelterAmbientSettings>();

        /// <summary>
        /// Holds the enum's default until the first environment change, and the Is* properties read
        /// it.
        /// </summary>
        private EnvironmentSceneType currentScene;
        public event Action SoundEnviroChanged;

        public bool IsIndoor
        {
            get { return currentScene == EnvironmentSceneType.Indoor; }
        }

        public bool IsOutdoor
        {
            get { return currentScene == EnvironmentSceneType.Outdoor; }
        }

        public bool IsSatellite
        {
            get { return currentScene == EnvironmentSceneType.Satellite; }
        }

        protected override void Init()
        {
            base.Init();
            // Without a shelter game service nothing is subscribed, so the ambience never changes
            // and the day-summary sound never plays.
            if (Game.CurrentShelterGameService != null)
            {
                Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged += HandleEnviroChanged;
                Game.CurrentShelterGameService.ShelterDayFlowManager.DaySummaryEvent += HandleSummaryEvent;
            }
        }

        private void HandleSummaryEvent(bool started)
        {
            if (started)
            {
                this.PlayEndDayAmbientSound();
            }
            else
            {
                // Stopping the end-of-day sound does not restart the scene ambience; that comes
                // back only on the next environment change.
                this.StopEndDayAmbientSound();
            }
        }

        private void PlayEndDayAmbientSound()
        {
            // An empty sound name skips the call entirely, so the current ambience keeps playing.
            if (string.IsNullOrEmpty(this.endDayAmbientSound))
            {
                return;
            }
            
            // Every configured transform is silenced, whatever the scene, before the end-of-day
            // sound starts.
            StopAllAmbientSounds();
            MasterAudio.PlaySound(this.endDayAmbientSound);
        }

        private void StopEndDayAmbientSound()
        {
            MasterAudio.StopAllOfSound(this.endDayAmbientSound);
        }

        private void HandleEnviroChanged(EnvironmentSceneType newEnviroType)
        {
            // The sound is switched before currentScene is updated, so listeners to
            // SoundEnviroChanged see the new scene.
            ChangeAmbientSound(newEnviroType);
            this.currentScene = newEnviroType;
            SoundEnviroChanged?.Invoke();
        }

        protected override void OnSingletonDestroy()
        {
            base.OnSingletonDestroy();
            if (Game.CurrentShelterGameService != null)
            {
                Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= HandleEnviroChanged;
                Game.CurrentShelterGameService.ShelterDayFlowManager.DaySummaryEvent -= HandleSummaryEvent;
            }
        }

        public void StopAllAmbientSounds()
        {
            // Stops every sound on each listed transform, not only the ambient sound.
            foreach (var ambientSoundEntry in this.ambientSettingsCollection)
            {
                foreach (var soundSource in ambientSoundEntry.AmientTransformSource)
                {
                    MasterAudio.StopAllSoundsOfTransform(soundSource);
                }
            }
        }

        private void ChangeAmbientSound(EnvironmentSceneType newEnviroType)
        {
            // Stopping happens even when no entry matches, so a scene without settings, or with an
            // empty sound name, ends up silent.
            StopAllAmbientSounds();

            ShelterAmbientSettings ambientSettingsEntry =
                this.ambientSettingsCollection.FirstOrDefault(ambientSoundEntry => ambientSoundEntry.SceneType == newEnviroType);
            if (ambientSettingsEntry != null && !string.IsNullOrEmpty(ambientSettingsEntry.AmbientSoundName))
            {
                foreach (Transform soundSource in ambientSettingsEntry.AmientTransformSource)
                {
                    // One 3D instance is played per listed transform at the entry's volume, which
                    // defaults to 1.
                    MasterAudio.PlaySound3DAtTransform(ambientSettingsEntry.AmbientSoundName,
                        soundSource, ambientSettingsEntry.AmbientSoundVolume);
                }
            }
        }
    }
}
