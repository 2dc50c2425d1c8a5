/*
 * Plays the configured 3D ambient sounds, each following its transform, once at start. A
 * self-restarting coroutine replays the entry at musicIndex every timeBetweenMusic seconds.
 * Selected ambient groups are faded while the player is below a height. Start must run
 * StartAmbients before FetchCache, which records each group's volume in the same order as
 * ambientsPlayedOnStart. Each frame below the threshold, Update scales the cellar groups from that
 * cache, and it restores the cached volumes once after the player comes back up.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Pizza
{
    public class PizzaAmbientManager : MonoBehaviour
    {
        [System.Serializable]
        public class AmbientSet
        {
            public Transform position;
            public string soundName;
        }

        [SerializeField]
        private List<AmbientSet> ambientsPlayedOnStart = new List<AmbientSet>();

        [SerializeField]
        private float timeBetweenMusic = 240;
        
        [SerializeField]
        private int musicIndex;

        /// <summary>
        /// Entries are indexes into ambientsPlayedOnStart; an index not below that list's count is
        /// skipped by the cellar logic.
        /// </summary>
        [SerializeField]
        private List<int> ambientIndexToTurnOffInCelar = new List<int>();
        [SerializeField]
        private float cellarTresholdLevel = -0.25f;

        /// <summary>
        /// Rebuilt in FetchCache, so values set in the inspector are replaced at start; index i
        /// holds the group volume for ambientsPlayedOnStart[i].
        /// </summary>
        [SerializeField]
        private List<float> startVolumeCache = new List<float>();

        /// <summary>
        /// Set while the player is below the threshold, so the restore branch runs once after
        /// leaving instead of every frame.
        /// </summary>
        private bool playerInCelar;

        // Start is called before the first frame update
        void Start()
        {
            StartAmbients();
            FetchCache();
        }

        void FetchCache()
        {
            startVolumeCache = new List<float>();
            for (int i = 0; i < ambientsPlayedOnStart.Count; i++)
            {
                startVolumeCache.Add(MasterAudio.GetGroupVolume(ambientsPlayedOnStart[i].soundName));
            }
        }

        // Update is called once per frame
        void Update()
        {
            ManageAmbientsInCellar();
        }

        void StartAmbients()
        {
            StartCoroutine(MusicCoroutine());
            foreach (AmbientSet ambient in ambientsPlayedOnStart)
            {
                MasterAudio.PlaySound3DFollowTransform(ambient.soundName, ambient.position);
            }
        }

        /// <summary>
        /// Waits, plays the musicIndex entry, then starts a fresh copy of itself, so the music
        /// repeats each interval; the first play comes only after one full interval, and nothing in
        /// this class stops the loop.
        /// </summary>
        IEnumerator MusicCoroutine()
        {
            yield return new WaitForSeconds(timeBetweenMusic);
            MasterAudio.PlaySound3DFollowTransform(ambientsPlayedOnStart[musicIndex].soundName, ambientsPlayedOnStart[musicIndex].position);
            StartCoroutine(MusicCoroutine());
        }

        void ManageAmbientsInCellar()
        {
            if (Player.Me.transform.position.y < cellarTresholdLevel)
            {
                for (int i = 0; i < ambientIndexToTurnOffInCelar.Count; i++)
                {
                    if (ambientsPlayedOnStart.Count > ambientIndexToTurnOffInCelar[i])
                    {
                        int index = ambientIndexToTurnOffInCelar[i];
                        // Worked example: with threshold -0.25 and the player at y -0.75, the
                        // factor is -0.75 + 0.25 + 1 = 0.5, so half the cached volume; at y -1.25
                        // or lower it clamps to 0, and just under the threshold it is close to 1.
                        MasterAudio.SetGroupVolume(ambientsPlayedOnStart[index].soundName, Mathf.Clamp01(Player.Me.transform.position.y - cellarTresholdLevel + 1) * startVolumeCache[index]);
                    }
                }
                playerInCelar = true;
            }
            else if (playerInCelar && Player.Me.transform.position.y > cellarTresholdLevel)
            {
                for (int i = 0; i < ambientIndexToTurnOffInCelar.Count; i++)
                {
                    if (ambientsPlayedOnStart.Count > ambientIndexToTurnOffInCelar[i])
                    {
                        int index = ambientIndexToTurnOffInCelar[i];
                        MasterAudio.SetGroupVolume(ambientsPlayedOnStart[index].soundName, startVolumeCache[index]);
                    }
                }
                playerInCelar = false;
            }
        }
    }
}
