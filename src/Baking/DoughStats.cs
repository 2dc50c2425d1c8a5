/*
 * Derives aggregate dough properties from a list of per-ingredient BakingProductStats, where each
 * BakingProductStats entry holds one ingredient's values. Most weighted values follow one pattern:
 * first sum every entry's Volume and the matching intensity, then pass both totals to each entry's
 * own Get...Value method and add the results. Hashtags go through three separate steps: collect
 * the tags, then score them, then normalise the scores. The overloads that take an
 * id-to-milliliters dictionary first build the stats list with
 * BakingProductStats.GetBakingProductStats and then delegate. The class keeps no state, so its
 * methods can be called in any order.
 */
using System.Collections.Generic;
using LanleTix;
using UnityEngine;
using System.Linq;

namespace Baking
{
    public static class DoughStats
    {
        #region Don't touch the numbers
        //I advice you not to touch the numbers - they're weighted
        public static float CalculateTotalTimeRatioValue(List<BakingProductStats> productsBakingStats)
        {
            // Both totals are computed over the whole list before the sum. Each entry's share
            // therefore depends on every other entry, and adding an ingredient changes all shares.
            float totalWeightVolume = GetTotalWeightVolumeProduct(productsBakingStats);
            float totalTimeRatioIntensity = CalculateTotalTimeRatioIntensity(productsBakingStats);
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetTimeRatioValue(totalWeightVolume, totalTimeRatioIntensity) : 0);
        }
        public static float CalculateTotalTimeRatioIntensity(List<BakingProductStats> productsBakingStats)
        {
            // Unlike the Value methods, this sum does not skip null entries.
            return productsBakingStats.Sum((stats) => stats.TimeRatioIntensity);
        }

        public static float CalculateTotalPenetrationRatioValue(List<BakingProductStats> productsBakingStats)
        {
            float totalWeightVolume = GetTotalWeightVolumeProduct(productsBakingStats);
            float totalPenetrationRatioIntensity = CalculateTotalPenetrationRatioIntensity(productsBakingStats);
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetPenetrationRatioValue(totalWeightVolume, totalPenetrationRatioIntensity) : 0);
        }
        public static float CalculateTotalPenetrationRatioIntensity(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats.PenetrationRatioIntensity);
        }

        /// <summary>
        /// Plain mean of the two totals. For example, a moisture of 0.6 and a puffiness of 0.2 give
        /// 0.4.
        /// </summary>
        public static float CalculateConsistencyValue(List<BakingProductStats> productsBakingStats)
        {
            return (CalculateTotalMoistureValue(productsBakingStats) + CalculateTotalPuffinessValue(productsBakingStats)) / 2;
        }
        public static float CalculateTotalPuffinessValue(List<BakingProductStats> productsBakingStats)
        {
            float totalWeightVolumeProduct = GetTotalWeightVolumeProduct(productsBakingStats);
            float totalPuffinessIntensity = CalculateTotalPuffinessIntensity(productsBakingStats);
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetPuffinessValue(totalWeightVolumeProduct, totalPuffinessIntensity) : 0);
        }
        public static float CalculateTotalMoistureValue(List<BakingProductStats> productsBakingStats)
        {
            float totalWeightVolumeProduct = GetTotalWeightVolumeProduct(productsBakingStats);
            float totalMoistureIntensity = CalculateTotalMoistureIntensity(productsBakingStats);
            // This sum calls GetMoistureValue on each entry with no null check, unlike the
            // puffiness version above.
            return productsBakingStats.Sum((stats) => stats.GetMoistureValue(totalWeightVolumeProduct, totalMoistureIntensity));
        }
        public static float CalculateAverageWeightVolumePercenage(List<BakingProductStats> productsBakingStats)
        {
            float totalWeightVolumeProduct = GetTotalWeightVolumeProduct(productsBakingStats);
            // The divisor is Count, so null entries add 0 to the sum but still count as items. An
            // empty list gives 0/0, which is NaN in float arithmetic.
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetWeightVolumePercentage(totalWeightVolumeProduct) : 0) /
                productsBakingStats.Count;
        }
        public static float CalculateTotalPuffinessAbsorptionPoints(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetPuffinessAbsorptionPoints() : 0);
        }
        public static float CalculateTotalMoistureAbsorptionPoints(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats != null ? stats.GetMoistureAbsorptionPoints() : 0);
        }

        /// <summary>
        /// This is the same plain sum of Volume that CalculateFinalVolume and
        /// GetTotalWeightVolumeProduct return.
        /// </summary>
        public static float CalculateDoughUncompressedVolume(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum(stat => stat?.Volume ?? 0);
        }
        public static float CalculateDoughWeight(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum(stat => stat?.Weight ?? 0);
        }
        /// <summary>
        /// Merges the tag maps of all products by adding values under each key. For example, "a":70
        /// from one product and "a":30 from another give "a":100. The same tag on two products
        /// becomes one key.
        /// </summary>
        public static Dictionary<string, float> CalculateHashtags(List<BakingProductStats> productsBakingStats)
        {
            Dictionary<string, float> aquiredHashtags = new Dictionary<string, float>();
            productsBakingStats.ForEach((stat) =>
            {
                Dictionary<string, float> hashtags = CalculateHashtags(stat);
                foreach (KeyValuePair<string, float> hashtag in hashtags)
                {
                    if (aquiredHashtags.ContainsKey(hashtag.Key))
                        aquiredHashtags[hashtag.Key] += hashtag.Value;
                    else
                        aquiredHashtags.Add(hashtag.Key, hashtag.Value);
                }
            });
            return aquiredHashtags;
        }
        public static Dictionary<string, float> CalculateHashtags(BakingProductStats productBakingStats)
        {
            Dictionary<string, float> hashtagAquisitionDictionary = new Dictionary<string, float>();
            // A tag that appears several times in one product's list adds up. For example, a
            // Volume of 100 with intensities 0.5 and 0.2 for the same tag gives 100*0.5 + 100*0.2
            // = 70.
            foreach (BakingHashtag hashtag in productBakingStats.HashTagLists)
            {
                if (!hashtagAquisitionDictionary.ContainsKey(hashtag.Hashtag))
                    hashtagAquisitionDictionary.Add(hashtag.Hashtag, 0);
                hashtagAquisitionDictionary[hashtag.Hashtag] += productBakingStats.Volume * hashtag.HashtagIntensity;
            }
            return hashtagAquisitionDictionary;
        }
        /// <summary>
        /// Only the keys of aquiredHashtags are read. The points come from each ingredient's
        /// GetHashTagPoints, not from the acquired values.
        /// </summary>
        public static Dictionary<string, float> CalculateHashtagsPoints(List<BakingProductStats> productsBakingStats, 
            Dictionary<string, float> aquiredHashtags)
        {
            Dictionary<string, float> hashtagsPoints = new Dictionary<string, float>();
            foreach (KeyValuePair<string, float> aquiredHashtag in aquiredHashtags)
            {
                float points = 0;
                foreach (var ingredient in productsBakingStats)
                {
                    // Find returns only the first matching tag, so a tag listed twice on one
                    // ingredient is scored once here. It is summed twice in CalculateHashtags.
                    var foundTag = ingredient.HashTagLists.Find(x => x.Hashtag == aquiredHashtag.Key);
                    if (foundTag != null)
                    {
                        points += ingredient.GetHashTagPoints(foundTag);
                    }
                }
                hashtagsPoints.Add(aquiredHashtag.Key, points);
            }
            return hashtagsPoints;
        }
        /// <summary>
        /// Gives each tag's share of the total as a fraction, not scaled to 100. For example, {a:3,
        /// b:1} becomes {a:0.75, b:0.25}. A zero total gives NaN or infinity under float division.
        /// </summary>
        public static Dictionary<string, float> CalculateHastTagsPercentage(Dictionary<string, float> aquiredHashtagPoints)
        {
            Dictionary<string, float> hashtagsPercenage = new Dictionary<string, float>();
            float totalPoints = aquiredHashtagPoints.Sum((x) => x.Value);
            foreach (KeyValuePair<string, float> hashtagPoints in aquiredHashtagPoints)
            {
                hashtagsPercenage.Add(hashtagPoints.Key, hashtagPoints.Value / totalPoints);
            }
            return hashtagsPercenage;
        }
        public static Color CalculateColorValue(List<BakingProductStats> productsBakingStats)
        {
            float totalWeightVolumeProduct = GetTotalWeightVolumeProduct(productsBakingStats);
            float totalColorIntensity = CalculateTotalColorIntensity(productsBakingStats);
            // The last argument picks the channel: 0 for red, 1 for green and 2 for blue. Each
            // channel is summed separately with the same two totals. The Color constructor used
            // here sets alpha to 1.
            float r = productsBakingStats.Sum((stats) => BakingProductStatsExtensions.ColorWeightedValue(stats, totalWeightVolumeProduct, totalColorIntensity, 0));
            float g = productsBakingStats.Sum((stats) => BakingProductStatsExtensions.ColorWeightedValue(stats, totalWeightVolumeProduct, totalColorIntensity, 1));
            float b = productsBakingStats.Sum((stats) => BakingProductStatsExtensions.ColorWeightedValue(stats, totalWeightVolumeProduct, totalColorIntensity, 2));
            return new Color(r, g, b);
        }

        public static float CalculateTotalTemperatureIntensity(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats?.TemperatureIntensity ?? 0);
        }
        public static float CalculateTotalMoistureIntensity(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats?.MoistureIntensity ?? 0);
        }
        public static float CalculateTotalPuffinessIntensity(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats?.PuffinessIntensity ?? 0);
        }
        public static float CalculateTotalColorIntensity(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum((stats) => stats?.ColorIntensity ?? 0);
        }
        public static float CalculateFinalVolume(List<BakingProductStats> productsBakingStats)
        {
            return productsBakingStats.Sum(stat => stat?.Volume ?? 0);
        }
        
        public static float CalculateDoughTemperatureVulnerability(List<BakingProductStats> productsBakingStats)
        {
            // Sums the raw PenetrationRatio of each entry, with no weighting by volume.
            return productsBakingStats.Sum(stats => stats?.PenetrationRatio ?? 0);
        }
        public static float CalculateFinalTemperature(List<BakingProductStats> productsBakingStats)
        {
            // These two totals are the same values that CalculateTotalTemperatureIntensity and
            // GetTotalWeightVolumeProduct return, computed inline here.
            float totalTemperatureIntensity = productsBakingStats.Sum(stats => stats?.TemperatureIntensity ?? 0);
            float totalWeightVolumeProduct = productsBakingStats.Sum(stats => stats?.Volume ?? 0);

            return productsBakingStats.Sum(stats =>
            {
                return stats != null ? stats.GetTemperatureValue(totalWeightVolumeProduct, totalTemperatureIntensity) : 0;
            }).RoundedToTheNearestTenth();
        }
        #endregion
        public static float GetTotalWeightVolumeProduct(List<BakingProductStats> productsBakingStats)
            => productsBakingStats.Sum(stats => stats?.Volume ?? 0);

        public static float CalculateFinalVolume(IReadOnlyDictionary<int, float> IngredientsMillilitersVolumes) =>
            CalculateFinalVolume(BakingProductStats.GetBakingProductStats(IngredientsMillilitersVolumes));

        /// <summary>
        /// Does not compute anything separate: it is CalculateFinalTemperature applied to the stats
        /// built from the milliliter map.
        /// </summary>
        public static float CalculateOptimalTemperature(IReadOnlyDictionary<int, float> IngredientsMillilitersVolumes) =>
            CalculateFinalTemperature(BakingProductStats.GetBakingProductStats(IngredientsMillilitersVolumes));

        /// <summary>
        /// Entries that share a ProductID are merged by adding their Volume. Null entries are not
        /// skipped, because stats.ProductID is read directly.
        /// </summary>
        public static Dictionary<int, float> CalculateIngredientsWeightVolumes(List<BakingProductStats> productsBakingStats)
        {
            Dictionary<int, float> ingredientsWeightVolume = new Dictionary<int, float>();
            productsBakingStats.ForEach((stats) =>
            {
                if (!ingredientsWeightVolume.ContainsKey(stats.ProductID))
                    ingredientsWeightVolume.Add(stats.ProductID, 0);
                ingredientsWeightVolume[stats.ProductID] += stats.Volume;
            });
            return ingredientsWeightVolume;
        }

        public static float CalculateDoughTemperatureVulnerability(IReadOnlyDictionary<int, float> IngredientsMillilitersVolumes) =>
            CalculateDoughTemperatureVulnerability(BakingProductStats.GetBakingProductStats(IngredientsMillilitersVolumes));
    }
}
