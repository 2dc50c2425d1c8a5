/*
 * An asset holding a movie's bundled video clip reference and its subtitle entries, which the
 * movie player hands to the subtitle panel.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;

namespace Shelter.GUI
{
    [CreateAssetMenu(fileName = "MovieSettings", menuName = "Configuration/Shelter/Movie Settings")]
    public class MovieSettings : ScriptableObject
    {
        [Serializable]
        public class SubtitleEntry : ISubtitleEntry
        {
            [SerializeField] private string locId;
            /// <summary>
            /// GUISubtitles drops entries with a negative time or an empty locId.
            /// </summary>
            [SerializeField, Tooltip("Video timestamp in seconds.")] private float appearanceTime;
            /// <summary>
            /// GUISubtitles uses its default whenever this is not above 0.
            /// </summary>
            [SerializeField, Tooltip("How long the subtitle will stay visible. Leave 0 for default. May still be interrupted if another subtitle is scheduled before this time runs out.")] private float duration;

            public string LocId => locId;
            public float AppearanceTime => appearanceTime;
            public float Duration => duration;
        }

        [SerializeField] private AssetBundles.AssetBundleAssetReference videoClip;
        [SerializeField] private List<SubtitleEntry> subtitles;

        public AssetBundles.AssetBundleAssetReference VideoClip => videoClip;
        public IReadOnlyList<SubtitleEntry> Subtitles => subtitles;
    }
}
