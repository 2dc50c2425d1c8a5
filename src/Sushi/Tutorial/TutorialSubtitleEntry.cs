using System;
using CS.GUI;
using UnityEngine;

namespace Sushi.Tutorial
{
    /// <summary>
    /// One subtitle line of a tutorial video. An entry may place itself on screen; otherwise the
    /// default subtitle placement of the tutorial configuration is used.
    /// </summary>
    [Serializable]
    public class TutorialSubtitleEntry : ISubtitleEntry
    {
        [SerializeField]
        private string locId;
        [SerializeField]
        private float appearanceTime;
        [SerializeField]
        private float duration;
        [SerializeField]
        private bool hasCustomPosition;
        [SerializeField]
        private float customPivot;
        [SerializeField]
        private float customPosition;

        public string LocId => locId;
        public float AppearanceTime => appearanceTime;
        public float Duration => duration;
        public bool HasCustomPosition => hasCustomPosition;
        public float CustomPivot => customPivot;
        public float CustomPosition => customPosition;
    }
}
