/*
 * Serializable data for one tutorial video, filled in the Unity inspector. Its values are exposed
 * only through getter-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Sushi.Tutorial
{
    /// <summary>
    /// One tutorial video: where it is listed (category and order), its name, thumbnail, clip and
    /// subtitles.
    /// </summary>
    [Serializable]
    public class TutorialConfiguration
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private int categoryId;
        [SerializeField]
        private int order;
        [SerializeField]
        private string localizationId;
        [SerializeField]
        private Sprite thumbnail;
        [SerializeField]
        private VideoClip video;
        [SerializeField]
        private List<TutorialSubtitleEntry> subtitles = new List<TutorialSubtitleEntry>();

        public int Id => id;
        public int CategoryId => categoryId;
        public int Order => order;
        public string LocalizationId => localizationId;
        public Sprite Thumbnail => thumbnail;
        public VideoClip Video => video;
        /// <summary>
        /// Returns the serialized list itself, typed as read-only, not a copy.
        /// </summary>
        public IReadOnlyList<TutorialSubtitleEntry> Subtitles => subtitles;
    }
}
