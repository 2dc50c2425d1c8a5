/*
 * Small list helpers for filtering strings, and for folding a list of BakingHashtag into a
 * dictionary from name to intensity.
 */
using System.Collections.Generic;

namespace Baking
{
    public static class BakingHashtagExtensions
    {
        /// <summary>
        /// Returns a new list of the items of from that are absent from what, keeping their order
        /// and any repeats. Each item costs a linear search of what.
        /// </summary>
        public static List<string> ExcludeStrings(this List<string> from, List<string> what)
        {
            var outList = new List<string>();
            foreach (var f in from)
            {
                if (!what.Contains(f))
                {
                    outList.Add(f);
                }
            }

            return outList;
        }

        /// <summary>
        /// Returns the items of A that are also present in B, in A's order; repeats in A stay
        /// repeated.
        /// </summary>
        public static List<string> ANDLists(this List<string> A, List<string> B)
        {
            var outList = new List<string>();
            foreach (var a in A)
            {
                if (B.Contains(a))
                {
                    outList.Add(a);
                }
            }

            return outList;
        }
        
        public static Dictionary<string, float> ToDictionary(this List<BakingHashtag> list)
        {
            //I'm using a dictionary here so I don't have to search through the whole collection every time
            Dictionary<string, float> dictionary = new Dictionary<string, float>();
            foreach (var h in list)
            {
                if(!dictionary.ContainsKey(h.Hashtag))
                    dictionary.Add(h.Hashtag, 0);
                // Repeated hashtags accumulate, so two entries with intensities 0.5 and 1 give
                // 1.5.
                dictionary[h.Hashtag] += h.HashtagIntensity;
            }

            return dictionary;
        }
    }
}
