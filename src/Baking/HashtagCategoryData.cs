/*
 * A serializable hashtag category holding a name, a per-day instance count, a switch limit,
 * hashtags that each carry a boolean flag, and the names of categories it can switch to. The
 * hashtags are kept as a list of serializable key/flag pairs, a form Unity's serializer stores
 * where it does not store Dictionary. AvailableHashtags rebuilds them into a dictionary on every
 * read.
 */
using System;
using System.Collections.Generic;
using LanleTix;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class HashtagCategoryData
    {
        public const string LOCALIZATION_PREFIX = "DLC_CC_hashtag_category_";

        [SerializeField]
        private string categoryName;

        // Essentially how many KnowledgeCards Will instance this hashtag.
        [SerializeField]
        private int initialInstancesOfHashtagsPerDay;

        // This will define how many instances of the hashtag will populate the booklet
        // plus the maximum number of cards this hashtag can give you
        
        [SerializeField]
        private int maximumNumberInstancesCanSwitch;
        
        /// <summary>
        /// Closes SerializablePair over concrete string and bool types so the list element type is
        /// not generic. The parameterless constructor gives the serializer a way to create
        /// instances.
        /// </summary>
        [Serializable]
        private class HashtagWithBinaryFlag : SerializablePair<string, bool>
        {
            public HashtagWithBinaryFlag()
            {
                
            }
            public HashtagWithBinaryFlag(string k, bool v)
            {
                key = k;
                value = v;
            }
        }

        [SerializeField]
        private List<HashtagWithBinaryFlag> availableHashtags = new();

        [SerializeField]
        private List<string> categoriesCanSwitchTo;

        public string CategoryName => categoryName;
        public int InitialInstancesOfHashtagsPerDay => initialInstancesOfHashtagsPerDay;
        public int MaximumNumberInstancesCanSwitch => maximumNumberInstancesCanSwitch;
        /// <summary>
        /// Each read allocates a new dictionary, so edits to the result never reach the stored
        /// list. A hashtag listed twice makes Add throw.
        /// </summary>
        public Dictionary<string, bool> AvailableHashtags
        {
            get
            {
                Dictionary<string, bool> hashtags = new();
                foreach (var pair in availableHashtags)
                {
                    hashtags.Add(pair.Key, pair.Value);
                }
                return hashtags;
            }
        }
        
        /// <summary>
        /// A read-only view over the same serialized list, not a copy.
        /// </summary>
        public IReadOnlyList<string> CategoriesCanSwitchTo => categoriesCanSwitchTo;
    }
}
