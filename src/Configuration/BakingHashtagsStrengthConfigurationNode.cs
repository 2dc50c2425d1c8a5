/*
 * Configuration asset mapping integer hashtag strengths to intensity ranges, icons and colours.
 * Unity cannot serialize Dictionary, so each dictionary subclass keeps a serialized list of
 * strength entries and rebuilds its own pairs from it. The list is the source of truth: pairs are
 * read from it and never written back.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "BakingHashtagsStrengthConfigurationNode"
        , menuName = "Configuration/Baking/Hashtags Strength Configuration Node"
    )]
    public class BakingHashtagsStrengthConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private HashTagIntensityToStrengthDictionary hashTagIntensityRangesToStrength;
        [SerializeField]
        private TagsStrengthIconDictionary tagsStrengthIcons;
        [SerializeField]
        private HashtagStrengthColorDictionary tagsStrengthColors;

        public HashTagIntensityToStrengthDictionary HashTagIntensityRangesToStrength => hashTagIntensityRangesToStrength;
        public TagsStrengthIconDictionary TagsStrengthIcons => tagsStrengthIcons;
        public HashtagStrengthColorDictionary TagsStrengthColors => tagsStrengthColors;
    }

    [Serializable] public class TagsStrengthIconDictionary : Dictionary<int, Sprite>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TagsStrengthIcon> list;

        /// <summary>
        /// After Unity loads the list, the dictionary is rebuilt only when the counts differ; with
        /// equal counts the existing pairs stay.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (list.Count != this.Count)
            {
                this.OnBeforeSerialize();
            }
        }

        /// <summary>
        /// Fills the dictionary from the list rather than writing the dictionary into it, so pairs
        /// added in code are dropped on the next serialization.
        /// </summary>
        public void OnBeforeSerialize()
        {
            this.Clear();

            // A null list, as on a fresh instance, becomes empty so the loop below runs zero
            // times.
            if (this.list == null)
            {
                this.list = new List<TagsStrengthIcon>();
            }

            for (int i = 0; i < this.list.Count; i++)
            {
                // Duplicate strengths keep the first list entry and skip later ones instead of
                // letting Add throw. Example: strengths 1, 2, 1 give two keys, and because 3 list
                // entries never equal 2 pairs, OnAfterDeserialize rebuilds on every load.
                if (!this.ContainsKey(this.list[i].Strength))
                {
                    this.Add(this.list[i].Strength, this.list[i].Icon);
                }
            }
        }
    }

    [Serializable] public class HashtagIntensityRange
    {
        [SerializeField, Tooltip("Inclusive")]
        private float min;
        [SerializeField, Tooltip("Exclusive")]
        private float max;

        public float Min => min;
        public float Max => max;

        /// <summary>
        /// Example: with min 0.2 and max 0.5, 0.2 is in range and 0.5 is not, so adjacent bands
        /// sharing a bound never both match; min equal to max matches nothing.
        /// </summary>
        public bool IntensityInRange(float intensity) =>
            (intensity >= min) && (intensity < max);
    }

    /// <summary>
    /// Same list-to-dictionary rebuild as the icon dictionary, keyed by strength with an intensity
    /// range as value.
    /// </summary>
    [Serializable]
    public class HashTagIntensityToStrengthDictionary : Dictionary<int, HashtagIntensityRange>, ISerializationCallbackReceiver
    {
        [SerializeField]
        List<HashTagIntensityToStrength> list;

        public void OnAfterDeserialize()
        {
            if (list.Count != this.Count)
            {
                this.OnBeforeSerialize();
            }
        }

        public void OnBeforeSerialize()
        {
            this.Clear();

            if (this.list == null)
            {
                this.list = new List<HashTagIntensityToStrength>();
            }
            for (int i = 0; i < this.list.Count; i++)
            {
                if (!this.ContainsKey(this.list[i].Strength))
                {
                    this.Add(this.list[i].Strength, this.list[i].IntensityRange);
                }
            }
        }
    }

    /// <summary>
    /// Same rebuild pattern again, mapping strength to a colour.
    /// </summary>
    [Serializable]
    public class HashtagStrengthColorDictionary : Dictionary<int, Color>, ISerializationCallbackReceiver
    {
        [SerializeField]
        List<HashtagStrengthColor> list;

        public void OnAfterDeserialize()
        {
            if (list.Count != this.Count)
            {
                this.OnBeforeSerialize();
            }
        }

        public void OnBeforeSerialize()
        {
            this.Clear();

            if (this.list == null)
            {
                this.list = new List<HashtagStrengthColor>();
            }

            for (int i = 0; i < this.list.Count; i++)
            {
                if (!this.ContainsKey(this.list[i].Strength))
                {
                    this.Add(this.list[i].Strength, this.list[i].Color);
                }
            }
        }
    }
}
