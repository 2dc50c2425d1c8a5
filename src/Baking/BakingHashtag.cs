/*
 * Holds a hashtag name with a float intensity, serialized by Unity, plus static helpers that rank
 * and filter hashtags. CalculateTopHashtags first keeps the hashtags whose share of the summed
 * values reaches the configured top threshold, using IsTopHashtag. It then passes them through
 * each configured connected-category group, so the result holds only hashtags whose category
 * belongs to some group, with a cap per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingHashtag
    {
        [SerializeField]
        private string _hashtag;
        [SerializeField]
        private float _hashtagIntensity;

        public BakingHashtag()
        {
        }

        public BakingHashtag(string hash, float value)
        {
            _hashtag = hash;
            _hashtagIntensity = value;
        }

        public string Hashtag => _hashtag;
        public float HashtagIntensity => _hashtagIntensity;
        public const string LOCALIZATION_PREFIX = "DLC_CC_tag_";
        public void SetIntensity(float intensity)
        {
            _hashtagIntensity = intensity;
        }
        
        /// <summary>
        /// Compares the value's share of the total with the configured threshold. A zero total does
        /// not throw: a positive value gives infinity, which passes, and a zero value gives NaN,
        /// which does not.
        /// </summary>
        public static bool IsTopHashtag(float value, float allhashes)
        {
            return value / allhashes >= Game.Configurations.Baking.HashtagsConfiguration.TopHashtagsThreshold;
        }

        /// <summary>
        /// Sorts higher intensity first. A null first argument is placed before the other one.
        /// </summary>
        public static int IntensityBasedDescendingComparer(BakingHashtag first, BakingHashtag second)
        {
            if (first == null)
                return -1;

            if (second == null)
                return 1;

            return second.HashtagIntensity.CompareTo(first.HashtagIntensity);
        }

        public static Dictionary<string, float> CalculateTopHashtags(Dictionary<string, float> hashtags)
        {
            var hashesSum = hashtags.Sum(hash => hash.Value);
            var filteredTopHashes = new Dictionary<string, float>();

            foreach (var hash in hashtags)
            {
                // Example: values 6, 3 and 1 sum to 10, so with a threshold of 0.2 the shares 0.6
                // and 0.3 pass and 0.1 is dropped.
                if (IsTopHashtag(hash.Value, hashesSum))
                {
                    filteredTopHashes.Add(hash.Key, hash.Value);
                }
            }

            var enhancedTopHashes = new Dictionary<string, float>();

            foreach (var connectedCategory in Game.Configurations.Baking.HashtagsConfiguration.HashtagConnectedCategoriesDatas)
            {
                // Within each group the matching hashtags are taken highest value first, up to
                // MaxEncounters. A hashtag whose category appears in several groups is added once
                // per group, so its value is summed again.
                foreach (var hash in filteredTopHashes.Where(hash => connectedCategory.ConnectedCategoriesNames.Contains(Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(hash.Key))).OrderByDescending(hash => hash.Value).Take(connectedCategory.MaxEncounters))
                {
                    if (!enhancedTopHashes.ContainsKey(hash.Key))
                        enhancedTopHashes.Add(hash.Key, 0);
                    enhancedTopHashes[hash.Key] += hash.Value;
                }
            }

            return enhancedTopHashes;
        }
    }
}
