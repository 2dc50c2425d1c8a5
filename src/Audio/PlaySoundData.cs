/*
 * Inspector settings for one sound playback, read by PlaySoundTrigger.Play: global or positional,
 * whether matching sounds stop first, and optional pitch and source overrides.
 */
using System;
using UnityEngine;

namespace Audio
{
    [Serializable]
    public class PlaySoundData
    {
        [SerializeField]
        private bool isGlobal = default;

        [SerializeField]
        private bool stopIfPlaying = default;

        [SerializeField]
        private string soundGroup = default;

        [SerializeField]
        private string variation = default;

        [SerializeField]
        private float volume = default;

        [SerializeField]
        private float playSecondsDelay = default;

        /// <summary>
        /// Only when this is set does Play pass OverriddenPitch; otherwise the pitch argument is
        /// null.
        /// </summary>
        [SerializeField]
        private bool overridePitch = default;

        [SerializeField]
        private float overriddenPitch = default;

        /// <summary>
        /// When set, positional playback and stopping use OverriddenSourceTransform instead of the
        /// trigger's own transform; global playback ignores it.
        /// </summary>
        [SerializeField]
        private bool overrideSourceTransform = default;

        [SerializeField]
        private Transform overriddenSourceTransform = default;


        public bool IsGlobal => isGlobal;

        public bool StopIfPlaying => stopIfPlaying;

        public string SoundGroup => soundGroup;

        public string Variation => variation;

        public float Volume => volume;

        public float PlaySecondsDelay => playSecondsDelay;

        public bool OverridePitch => overridePitch;

        public float OverriddenPitch => overriddenPitch;

        public bool OverrideSourceTransform => overrideSourceTransform;

        public Transform OverriddenSourceTransform => overriddenSourceTransform;
    }
}
