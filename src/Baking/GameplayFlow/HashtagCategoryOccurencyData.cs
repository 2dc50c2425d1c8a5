/*
 * Counts how often each hashtag of one category has been used and turns each count into a
 * selection weight that drops by 0.05 per use. TryResetOccurrences zeroes every count once all
 * tags have been used, and IsAnyTagNotUsed reports whether some tag is still at zero. For saving,
 * the nested save class flattens the dictionary into an array of key and count pairs. The
 * constructor taking a save rebuilds the dictionary from that array.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using LanleTix;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class HashtagCategoryOccurencyData
    {
        [System.Serializable]
        public class HashData : SerializablePair<string, int>
        {
            public HashData(string k, int v)
            {
                key = k;
                value = v;
            }
        }

        [System.Serializable]
        public class HashtagCategoryOccurencyDataSave
        {
            [SerializeField]
            private HashData[] data;
            public string categoryName;
            public string CategoryName => categoryName;

            /// <summary>
            /// Keeps the first count for a repeated key and skips later ones, so a duplicate entry
            /// cannot throw.
            /// </summary>
            public Dictionary<string, int> GetDataAsDictionary()
            {
                Dictionary<string, int> dictionary = new Dictionary<string, int>();

                foreach (HashData hashData in data)
                {
                    if (!dictionary.ContainsKey(hashData.Key))
                    {
                        dictionary.Add(hashData.Key, hashData.Value);
                    }
                }

                return dictionary;
            }

            public HashtagCategoryOccurencyDataSave()
            {
                data = new HashData[0];
            }

            public HashtagCategoryOccurencyDataSave(HashtagCategoryOccurencyData dataProvider)
            {
                categoryName = dataProvider.CategoryName;
                // Array entries follow the dictionary's enumeration order.
                data = new HashData[dataProvider.HashtagsOccurrences.Count];

                int dataIterator = 0;

                foreach (KeyValuePair<string, int> pair in dataProvider.HashtagsOccurrences)
                {
                    data[dataIterator] = new HashData(pair.Key, pair.Value);

                    dataIterator++;
                }
            }
        }

        public float HashtagProbabilityDecreaseByOccurrence => 0.05f;
        public Dictionary<string, int> HashtagsOccurrences { get; private set; }
        public string CategoryName { get; private set; }

        public HashtagCategoryOccurencyData()
        {
            CategoryName = string.Empty;
            HashtagsOccurrences = new Dictionary<string, int>();
        }

        public HashtagCategoryOccurencyData(HashtagCategoryOccurencyDataSave fromSave)
        {
            CategoryName = fromSave.CategoryName;
            HashtagsOccurrences = fromSave.GetDataAsDictionary();
        }

        public HashtagCategoryOccurencyData(string categoryName, IReadOnlyCollection<string> hashtagNames)
        {
            CategoryName = categoryName;
            HashtagsOccurrences = new Dictionary<string, int>();

            foreach (string hashName in hashtagNames)
            {
                // Dictionary.Add throws if hashtagNames holds the same name twice.
                HashtagsOccurrences.Add(hashName, 0);
            }
        }

        public float GetHashtagProbability(string hashtagName)
        {
            int hashtagOccurences;

            if (HashtagsOccurrences.TryGetValue(hashtagName, out hashtagOccurences))
            {
                // Three uses give 1 - 0.05 × 3 = 0.85; a name not in the dictionary gets the full
                // weight of 1.
                return 1 - (HashtagProbabilityDecreaseByOccurrence * hashtagOccurences);
            }

            return 1;
        }

        public void TryResetOccurrences()
        {
            List<string> keys = new List<string>(HashtagsOccurrences.Keys);

            foreach (string key in keys)
            {
                // Returns at the first unused tag, so counts reset only when every tag has at
                // least one use. With no tags, nothing changes.
                if (HashtagsOccurrences[key] == 0)
                {
                    return;
                }
            }

            foreach (string key in keys)
            {
                HashtagsOccurrences[key] = 0;
            }
        }

        public void AddTagUsage(string tagName)
        {
            if (HashtagsOccurrences.ContainsKey(tagName))
            {
                HashtagsOccurrences[tagName]++;
            }
            else
            {
                // A tag not yet known is registered with a count of 0. This first call therefore
                // does not count as a use, and IsAnyTagNotUsed treats the tag as unused.
                HashtagsOccurrences.Add(tagName, 0);
            }
        }

        public bool IsAnyTagNotUsed()
        {
            foreach (KeyValuePair<string, int> pair in HashtagsOccurrences)
            {
                if (pair.Value == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public HashtagCategoryOccurencyDataSave Save()
        {
            return new HashtagCategoryOccurencyDataSave(this);
        }
    }
}
