/*
 * Configuration asset for hashtags: a cap on binary hashtags, a top-hashtag threshold, categories,
 * groups of connected categories and non-flag binary hashtag data. HashtagConnectedCategoriesData
 * pairs a maximum encounter count with category names and can be built empty by Unity's serializer
 * or filled from code.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingHashtagsConfigurationNode", menuName = "Configuration/Baking/Hashtags Configuration Node")]
    public class BakingHashtagsConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Defaults to 10 on a new asset; the serialized inspector value replaces it afterwards.
        /// </summary>
        [SerializeField]
        private int maxNumberOfBinaryHashtags = 10;

        [SerializeField]
        private float topHashtagsThreshold;

        [SerializeField]
        private List<HashtagConnectedCategoriesData> connectedCategories = new List<HashtagConnectedCategoriesData>();

        [SerializeField]
        private List<HashtagCategoryData> hashtagCategories = new List<HashtagCategoryData>();

        [SerializeField]
        private NonFlagBinaryHashtagsData nonFlagBinaryHashtags;

        public List<HashtagCategoryData> HashtagCategories => hashtagCategories;
        public List<HashtagConnectedCategoriesData> ConnectedCategories => connectedCategories;
        public NonFlagBinaryHashtagsData NonBinaryHashtags => nonFlagBinaryHashtags;
        public int MaxNumberOfBinaryHashtags => maxNumberOfBinaryHashtags;

        public float TopHashtagsThreshold => topHashtagsThreshold;
    }

    [Serializable]
    public class HashtagConnectedCategoriesData
    {
        [SerializeField]
        private int maxEncounters;

        [SerializeField]
        private List<string> connectedCategoriesNames = new List<string>();

        public HashtagConnectedCategoriesData()
        {

        }

        /// <summary>
        /// Copies each name into the entry's own list instead of keeping the caller's list, so
        /// later changes to names do not reach this entry; a null names list throws.
        /// </summary>
        public HashtagConnectedCategoriesData(int encounters, List<string> names)
        {
            maxEncounters = encounters;
            foreach (string name in names)
            {
                connectedCategoriesNames.Add(name);
            }
        }

        public int MaxEncounters => maxEncounters;
        public List<string> ConnectedCategoriesNames => connectedCategoriesNames;
    }
}
