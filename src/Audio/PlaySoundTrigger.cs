/*
 * Plays the sound described by a PlaySoundData through MasterAudio, either when Play is called or
 * when one chosen Unity lifecycle callback fires. OnEnable, Start, OnDisable and OnDestroy each
 * pass their own event to TryPlaySound. TryPlaySound calls Play only when that event equals the
 * configured one. None matches no callback, so it turns automatic playback off.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Audio
{
    public class PlaySoundTrigger: MonoBehaviour
    {
        public enum ActivationEvent
        {
            None,
            OnEnable,
            Start,
            OnDisable,
            OnDestroy,
        }


        [SerializeField]
        private ActivationEvent automaticPlayActivationEvent = default;

        [SerializeField]
        private PlaySoundData soundData = default;


        public ActivationEvent AutomaticPlayActivationEvent => automaticPlayActivationEvent;

        public PlaySoundData SoundData => soundData;


        public void Play()
        {
            // The source transform is worked out first, but only the positional branch uses it.
            var sourceTransform = SoundData.OverrideSourceTransform ? SoundData.OverriddenSourceTransform : transform;
            var soundGroupName = SoundData.SoundGroup;
            var variationName = SoundData.Variation;
            var volume = SoundData.Volume;
            var pitch = SoundData.OverriddenPitch;
            var delaySeconds = SoundData.PlaySecondsDelay;

            // Global sounds stop every playing instance of the group. Positional sounds stop only
            // that group's sounds on the source transform and then play attached to it.
            if (SoundData.IsGlobal)
            {
                if (soundData.StopIfPlaying)
                    MasterAudio.StopAllOfSound(soundData.SoundGroup);

                // A null pitch argument passes no pitch override to MasterAudio.
                if (SoundData.OverridePitch)
                    MasterAudio.PlaySound(soundGroupName, volume, pitch, delaySeconds, variationName);
                else
                    MasterAudio.PlaySound(soundGroupName, SoundData.Volume, null, delaySeconds, variationName);
            }
            else
            {
                if (soundData.StopIfPlaying)
                    MasterAudio.StopSoundGroupOfTransform(sourceTransform, soundData.SoundGroup);

                if (SoundData.OverridePitch)
                    MasterAudio.PlaySound3DAtTransform(soundGroupName, sourceTransform, volume, pitch, delaySeconds, variationName);
                else
                    MasterAudio.PlaySound3DAtTransform(soundGroupName, sourceTransform, SoundData.Volume, null, delaySeconds, variationName);
            }
        }


        /// <summary>
        /// An override that skips the base call loses automatic playback for this event; the same
        /// holds for the other three callbacks.
        /// </summary>
        protected virtual void OnEnable()
        {
            TryPlaySound(ActivationEvent.OnEnable);
        }

        protected virtual void Start()
        {
            TryPlaySound(ActivationEvent.Start);
        }

        protected virtual void OnDisable()
        {
            TryPlaySound(ActivationEvent.OnDisable);
        }

        protected virtual void OnDestroy()
        {
            TryPlaySound(ActivationEvent.OnDestroy);
        }


        private void TryPlaySound(ActivationEvent activationEvent)
        {
            if(AutomaticPlayActivationEvent == activationEvent)
                Play();
        }
    }
}
