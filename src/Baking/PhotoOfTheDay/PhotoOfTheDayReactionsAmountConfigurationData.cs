/*
 * Looks up the base reaction total for a bakery tier and a count of matched hashtags, then adds a
 * random amount chosen by the configured range the base falls into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    [Serializable]
    public class PhotoOfTheDayReactionsAmountConfigurationData : List<ReactionsAmountData>
    {
        [SerializeField]
        private List<ReactionsAmountData> dataCollection;
        [SerializeField]
        private List<ReactionsAmountModifierData> dataCollectionModifiers;

        public int this[BakeryRankingTier tier, int pairedHashtags]
        {
            get
            {
                ReactionsAmountData reactionsAmountData = dataCollection.Find(value => value.TierLevel == tier && value.PairedHashtags == pairedHashtags);
                // A missing row gives 0, with no modifier added.
                return reactionsAmountData == null ? 0 : (reactionsAmountData.ReactionsAmount + GetModifierValue(reactionsAmountData.ReactionsAmount));
            }
        }

        private int GetModifierValue(int value)
        {
            // Both range ends are exclusive, so a base of 50 does not match a range starting at
            // 50. With no match the modifier is 0. Integer Random.Range never returns max, so 2
            // and 5 give 2, 3 or 4.
            ReactionsAmountModifierData modifierData = dataCollectionModifiers.Find(x => value > x.MinRangeValue && value < x.MaxRangeValue);
            int min = modifierData?.MinRandomValue ?? 0;
            int max = modifierData?.MaxRandomValue ?? 0;
            return UnityEngine.Random.Range(min, max);
        }
    }
}
