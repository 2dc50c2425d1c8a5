/*
 * Turns product parts into lists of BakingProductStats and computes per-attribute shares and
 * values from them. TransformToBakingStats expands each part into its own scaled stats plus the
 * stats of the flavours it has taken; mixture parts contribute only their flavours. The rate
 * helpers share one pattern: an ingredient's weighted rate is the mean of its share of total
 * volume and its share of total intensity for that attribute, and its value is that rate times the
 * attribute. Callers must pass totals summed over the same list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    public static class BakingProductStatsExtensions
    {
        public static List<BakingProductStats> TransformToBakingStats(this List<ProductPartStats> productparts)
        {
            var bakingProductStats = new List<BakingProductStats>();
            foreach (var productPartStat in productparts)
            {
                // A mixture part stands for its taken flavours, so its own product stats are not
                // added.
                if (productPartStat.productID == Constants.Me.fluidInfos.MixtureID)
                {
                    bakingProductStats.AddRange(productPartStat.GetTakenTastesBakingStats());
                }
                else
                {
                    bakingProductStats.AddRange(productPartStat.GetBakingProductStats());
                }
            }
            return bakingProductStats;
        }

        /// <summary>
        /// Flavour values are read as percentages of a reference amount. For product types they
        /// become a count of instances; otherwise they scale the weight.
        /// </summary>
        public static List<BakingProductStats> GetTakenTastesBakingStats(this ProductPartStats fluid)
        {
            var stats = new List<BakingProductStats>();
            foreach (var flavour in fluid.takenFlavours)
            {
                // Batter itself contributes no baking stats here.
                if (flavour.Key == Game.Configurations.Baking.Common.BatterID)
                    continue;
                var prod = Game.Configurations.Common.Products.AllProducts.FirstOrDefault((pord) => pord.id == flavour.Key);
                var itemStats = BakingProductStats.GetBakingProductStats(flavour.Key);
                if(prod != null && itemStats != null)
                {
                    if (prod.type.IsProduct())
                    {
                        // Example: a flavour value of 300 for an item with Volume 1 gives 3
                        // instances, so three independent clones are added.
                        float numberOfInstances = flavour.Value / (100 * itemStats.Volume);
                        int prefabs = (int)numberOfInstances;
                        for (int i = 0; i < prefabs; i++)
                        {
                            stats.Add(itemStats.Clone());
                        }

                        float remainingInts = prefabs > 0 ? numberOfInstances % prefabs : numberOfInstances;
                        if (remainingInts > 0)
                        {
                            // The leftover fraction reuses itemStats itself and scales its weight
                            // in place.
                            stats.Add(BakingProductStats.BakingProductStatsPortion(itemStats, remainingInts));
                        }
                    }
                    else
                    {
                        // Example: a value of 50 scales the configured weight by 0.5.
                        stats.Add(BakingProductStats.GetBakingProductStats(flavour.Key, flavour.Value / 100));
                    }
                }
            }

            // Drops entries for ids without baking stats.
            stats.RemoveAll(element => element == null);
            return stats;
        }

        /// <summary>
        /// Starts with the part's own stats, scaled by its percent quantity times extraProportion,
        /// then appends its taken flavours. The part's own entry is dropped if its id has no baking
        /// stats.
        /// </summary>
        public static List<BakingProductStats> GetBakingProductStats(this ProductPartStats productPartStats, float extraProportion = 1.0f)
        {
            var allStats = new List<BakingProductStats>
            {
                BakingProductStats.GetBakingProductStats(productPartStats.productID, productPartStats.GetPercentProductQuantity() * extraProportion)
            };
            allStats.AddRange(productPartStats.GetTakenTastesBakingStats());
            allStats.RemoveAll(element => element == null);
            return allStats;
        }

        /// <summary>
        /// A zero total gives infinity or NaN rather than an exception, as with every share below.
        /// </summary>
        public static float GetWeightVolumePercentage(this BakingProductStats bakingProductStats, float allStatsWeightVolumeSum)
        {
            return bakingProductStats.Volume / allStatsWeightVolumeSum;
        }

        public static float GetMoistureIntensityRate(this BakingProductStats stats, float allStatsMoistureIntensitySum)
        {
            return stats.MoistureIntensity / allStatsMoistureIntensitySum;
        }

        /// <summary>
        /// Example: a volume share of 0.3 and an intensity share of 0.5 average to 0.4.
        /// </summary>
        public static float GetMoistureWeightedRate(this BakingProductStats stats, float totalWeightVolumeProduct, float totalMoistureIntensity)
        {
            return (stats.GetWeightVolumePercentage(totalWeightVolumeProduct) + stats.GetMoistureIntensityRate(totalMoistureIntensity)) / 2;
        }


        /// <summary>
        /// Scales volume by the dry fraction; for example, moisture 0.25 and volume 200 give 150.
        /// </summary>
        public static float GetMoistureAbsorptionPoints(this BakingProductStats stats)
        {
            return (1 - stats.Moisture) * stats.Volume;
        }

        public static float GetMoistureValue(this BakingProductStats stats, float totalWeightVolumeProduct, float totalMoistureIntensity)
        {
            // With the 0.4 rate above and moisture 0.5, the value is 0.2.
            return stats.GetMoistureWeightedRate(totalWeightVolumeProduct, totalMoistureIntensity) * stats.Moisture;
        }

        public static float GetPuffinessAbsorptionPoints(this BakingProductStats stats)
        {
            // Example: puffiness 0.5 and volume 200 give 100.
            return stats.Puffiness * stats.Volume;
        }

        public static float GetPuffinessIntensityRate(this BakingProductStats bakingProductStats, float allStatsPuffinessIntensitySum)
        {
            return bakingProductStats.PuffinessIntensity / allStatsPuffinessIntensitySum;
        }

        public static float GetPuffinessWeightedRate(this BakingProductStats stats, float totalWeightVolumeProduct, float totalPuffinessIntensity)
        {
            // Same averaging as moisture, with puffiness intensity in place of moisture intensity.
            return (stats.GetWeightVolumePercentage(totalWeightVolumeProduct) + stats.GetPuffinessIntensityRate(totalPuffinessIntensity)) / 2;
        }

        public static float GetPuffinessValue(this BakingProductStats stats, float totalWeightVolumeProduct, float totalPuffinessIntensity)
        {
            return stats.GetPuffinessWeightedRate(totalWeightVolumeProduct, totalPuffinessIntensity) * stats.Puffiness;
        }

        public static float GetTemperatureIntensityRate(this BakingProductStats bakingProductStats, float allStatsTemperatureIntensitySum)
        {
            return bakingProductStats.TemperatureIntensity / allStatsTemperatureIntensitySum;
        }

        public static float GetTemperatureWeightedRate(this BakingProductStats stats, float allStatsWeightVolumeSum, float totalTemperatureIntensity)
        {
            return (stats.GetWeightVolumePercentage(allStatsWeightVolumeSum) + stats.GetTemperatureIntensityRate(totalTemperatureIntensity)) / 2;
        }

        public static float GetTemperatureValue(this BakingProductStats stats, float allStatsWeightVolumeSum, float totalTemperatureIntensity)
        {
            // Unlike moisture and puffiness, temperature has no 0 to 1 range on its field, so the
            // result scales from its raw setting.
            return stats.GetTemperatureWeightedRate(allStatsWeightVolumeSum, totalTemperatureIntensity) * stats.Temperature;
        }

        public static float ColorRate(this BakingProductStats bakingProductStats, float TotalColorIntensity)
        {
            return bakingProductStats.ColorIntensity / TotalColorIntensity;
        }

        public static float ColorWeightedRate(this BakingProductStats bakingProductStats, float totalWeightVolumeProduct, float TotalColorIntensity)
        {
            return (bakingProductStats.GetWeightVolumePercentage(totalWeightVolumeProduct) + bakingProductStats.ColorRate(TotalColorIntensity)) / 2;
        }

        public static float ColorWeightedValue(this BakingProductStats bakingProductStats, float totalWeightVolumeProduct, float TotalColorIntensity, int colorIndex)
        {
            // colorIndex selects a Unity Color channel: 0 to 3 for red, green, blue and alpha. Any
            // other value throws.
            return bakingProductStats.ColorWeightedRate(totalWeightVolumeProduct, TotalColorIntensity) * bakingProductStats.ColorRGBValue[colorIndex];
        }

        public static float GetTimeRatioIntensityRate(this BakingProductStats stats, float TotalTimeRatioIntensity)
        {
            return stats.TimeRatioIntensity / TotalTimeRatioIntensity;
        }

        public static float GetTimeRatioWeightedRate(this BakingProductStats stats, float TotalWeightVolume, float TotalTimeRatioIntensity)
        {
            // Same averaging of volume share and intensity share as the other attributes.
            return (stats.GetWeightVolumePercentage(TotalWeightVolume) + stats.GetTimeRatioIntensityRate(TotalTimeRatioIntensity)) / 2;
        }

        public static float GetTimeRatioValue(this BakingProductStats stats, float TotalWeightVolume, float TotalTimeRatioIntensity)
        {
            return stats.GetTimeRatioWeightedRate(TotalWeightVolume, TotalTimeRatioIntensity) * stats.TimeRatio;
        }

        public static float GetPenetrationRatioIntensityRate(this BakingProductStats stats, float TotalPenetrationRatioIntensity)
        {
            return stats.PenetrationRatioIntensity / TotalPenetrationRatioIntensity;
        }

        public static float GetPenetrationRatioWeightedRate(this BakingProductStats stats, float TotalWeightVolume, float TotalPenetrationRatioIntensity)
        {
            return (stats.GetWeightVolumePercentage(TotalWeightVolume) + stats.GetPenetrationRatioIntensityRate(TotalPenetrationRatioIntensity)) / 2;
        }

        public static float GetPenetrationRatioValue(this BakingProductStats stats, float TotalWeightVolume, float TotalPenetrationRatioIntensity)
        {
            return stats.GetPenetrationRatioWeightedRate(TotalWeightVolume, TotalPenetrationRatioIntensity) * stats.PenetrationRatio;
        }

        /// <summary>
        /// Points scale with volume; for example, volume 300 and intensity 0.2 give 60.
        /// </summary>
        public static float GetHashTagPoints(this BakingProductStats bakingProductStats, BakingHashtag hashTag)
        {
            return bakingProductStats.Volume * hashTag.HashtagIntensity;
        }

        public static Dictionary<string, float> GetHashtags(this BakingProductStats bakingProductStats)
        {
            Dictionary<string, float> hashtags = new Dictionary<string, float>();

            foreach (BakingHashtag hashtag in bakingProductStats.HashTagLists)
            {
                // Dictionary.Add throws if a hashtag is repeated in one product's list, unlike the
                // summing ToDictionary helper.
                hashtags.Add(hashtag.Hashtag, bakingProductStats.GetHashTagPoints(hashtag));
            }

            return hashtags;
        }
    }
}
