/*
 * A serializable decoration item with IDs, a localization key, weight, volume and a list of
 * hashtags. GetHashtags scales each hashtag's intensity by the item's weight times volume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class DecorationItemData
    {
        [SerializeField]
        private int itemID;

        [SerializeField]
        private int itemGroupID;

        [SerializeField]
        private string nameLocalizationKey;

        [SerializeField]
        private float weight;

        [SerializeField]
        private float volume;
        
        [SerializeField]
        private List<BakingHashtag> hashtags = new List<BakingHashtag>();

        public int ItemID => itemID;
        public int ItemGroupID => itemGroupID;
        public float Weight => weight;
        public float Volume => volume;
        /// <summary>
        /// For example, a weight of 2 and a volume of 0.5 give 1.
        /// </summary>
        public float WeightVolume => (Weight * Volume);
        public List<BakingHashtag> Hashtags => hashtags;

        public string NameLocalizationKey => nameLocalizationKey;

        /// <summary>
        /// Builds a new dictionary on each call. For example, an intensity of 0.8 with a
        /// WeightVolume of 1.5 gives 1.2. Two entries with the same hashtag name make Add throw.
        /// </summary>
        public Dictionary<string, float> GetHashtags()
        {
            Dictionary<string, float> hashtagsDictionary = new Dictionary<string, float>();
            
            foreach (BakingHashtag hashtagElement in Hashtags)
            {
                hashtagsDictionary.Add(hashtagElement.Hashtag, hashtagElement.HashtagIntensity * WeightVolume);
            }
            return hashtagsDictionary;
        }

        public DecorationItemData()
        {
            
        }
        /// <summary>
        /// Stores the list that was passed in, not a copy, so the caller and this item share it.
        /// </summary>
        public DecorationItemData(int itemID, int itemGroupID, string nameLocalizationKey, float weight, float volume, List<BakingHashtag> hashtags)
        {
            this.itemID = itemID;
            this.itemGroupID = itemGroupID;
            this.nameLocalizationKey = nameLocalizationKey;
            this.weight = weight;
            this.volume = volume;
            this.hashtags = hashtags;
        }

        public bool ContainsHashtag(string hashtagName)
        {
            // Returns true when any entry's hashtag matches the name exactly, using an ordinal,
            // case-sensitive comparison.
            return hashtags.Find(element => element.Hashtag == hashtagName) != null;
        }
    }
}
