/*
 * Unity-serialized baking attributes of one ingredient, each paired with an intensity, along with
 * its hashtags. Static helpers look up a product's stats in the baking config and scale them to a
 * quantity. Scaling changes only weight, and Volume is derived from weight, so every proportional
 * amount flows through weight. The GetBakingProductStats variants and the quantity-percentage
 * helpers convert between a stored amount and a fraction of the configured reference stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingProductStats : IEquatable<BakingProductStats>
    {
        [SerializeField]
        private int productID;
        [SerializeField]
        private bool isBinding;
        [SerializeField]
        private float weight;
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name load into this field.
        /// </summary>
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("volume")]
        private float weightToVolumeMultiplier;
        [SerializeField, Range(0, 1)]
        private float moisture;
        [SerializeField]
        private float moistureIntensity;
        [SerializeField, Range(0, 1)]
        private float puffiness;
        [SerializeField]
        private float puffinessIntensity;
        [SerializeField]
        private int temperature;
        [SerializeField]
        private float temperatureIntensity;
        [SerializeField]
        private Color colorRGBValue;
        [SerializeField]
        private float colorIntensity;

        /// <summary>
        /// Each ingredient can carry several hashtags; Clone copies this list entry by entry.
        /// </summary>
        [SerializeField] 
        private List<BakingHashtag> _hashTagLists = new List<BakingHashtag>();
        [SerializeField] 
        private float hashTagPoints;
        [SerializeField] 
        private float timeRatio;
        [SerializeField] 
        private float timeRatioIntensity;
        [SerializeField] 
        private float penetrationRatio;
        [SerializeField] 
        private float penetrationRatioIntensity;

        /// <summary>
        /// Returns the price share for a quantity of a product, or 0 when the id matches no
        /// product.
        /// </summary>
        public static float GetProductPartialPrice(float id, float numberOfInstances)
        {
            var prod = Game.Configurations.Common.Products.AllProducts.FirstOrDefault((elem) => elem.id == id);
            if (prod == null)
                return 0;

            // For product types the amount is a count of instances, so it is first turned into a
            // quantity. For example, 2 instances of a product with quantity 4 become 8, a share of
            // 2, and so twice the price. Other types pass a raw quantity; 250 of 500 gives half
            // the price.
            if (prod.type.IsProduct())
                numberOfInstances *= prod.stats.quantity;

            var percent = numberOfInstances / prod.stats.quantity;
            var price = Game.Configurations.Common.Prices.GetPrice(prod.id, AssetBundleType.PRODUCTS);
            return percent * price;
        }

        /// <summary>
        /// Scales the weight of the passed instance in place and returns that same instance. Volume
        /// follows, since it is weight times the multiplier.
        /// </summary>
        public static BakingProductStats BakingProductStatsPortion(BakingProductStats stat, float percentage)
        {
            stat.weight = stat.Weight * percentage;
            return stat;
        } 
        
        /// <summary>
        /// Skips the batter entry and any id without baking stats. Each remaining volume becomes a
        /// proportion of the reference volume; for example, 150 against a Volume of 300 halves the
        /// weight.
        /// </summary>
        public static List<BakingProductStats> GetBakingProductStats(IReadOnlyDictionary<int,float> ingredientsVolumes)
        {
            var ingredients = new List<BakingProductStats>();
            foreach (var pair in ingredientsVolumes)
            {
                if (pair.Key == Game.Configurations.Baking.Common.BatterID)
                    continue;
                var stat = GetBakingProductStats(pair.Key);
                if (stat != null)
                {
                    var proportion = pair.Value / stat.Volume;
                    ingredients.Add(BakingProductStatsPortion(stat, proportion));   
                }
            }

            return ingredients;
        }
        /// <summary>
        /// Looks up the configured stats and scales their weight by percentage. Returns null when
        /// the id has no stats, so callers must check.
        /// </summary>
        public static BakingProductStats GetBakingProductStats(int productID, float percentage = 1.0f)
        {
            var stat = Game.Configurations.Baking.Products.FindBakingProductStats(productID);
            if(stat != null)
            {
                stat = BakingProductStatsPortion(stat, percentage);
            }

            return stat;
        }

        /// <summary>
        /// This method and the next both divide by the reference Volume, and both return 0 for an
        /// unknown id.
        /// </summary>
        public static float GetProductQuantityPercentageFromVolume(int productID, float volume)
        {
            var stat = GetBakingProductStats(productID);
            if (stat != null)
            {
                return volume / stat.Volume;
            }

            return 0;
        }

        public static float GetProductQuantityPercentageFromWeightVolume(int productID, float weightVolume)
        {
            var stat = GetBakingProductStats(productID);
            if (stat != null)
            {
                return weightVolume / stat.Volume;
            }

            return 0;
        }

        /// <summary>
        /// Fraction of the reference weight; for example, 50 against a weight of 200 gives 0.25.
        /// </summary>
        public static float GetProductQuantityPercentageFromWeight(int productID, float weight)
        {
            var stat = GetBakingProductStats(productID);
            if (stat != null)
            {
                return weight / stat.Weight;
            }

            return 0;
        }

        public int ProductID
        {
            get { return productID; }
        }
        public bool IsBinding
        {
            get { return isBinding; }
        }

        public float Weight
        {
            get { return weight; }
        }

        public float WeightToVolumeMultiplier
        {
            get { return weightToVolumeMultiplier; }
        }
        
        /// <summary>
        /// Derived on each read; for example, weight 200 with a multiplier of 1.5 gives 300.
        /// </summary>
        public float Volume
        {
            get { return weight * weightToVolumeMultiplier; }
        }

        public float Moisture
        {
            get { return moisture; }
        }

        public float MoistureIntensity
        {
            get { return moistureIntensity; }
        }

        public float Puffiness
        {
            get { return puffiness; }
        }

        public float PuffinessIntensity
        {
            get { return puffinessIntensity; }
        }

        /// <summary>
        /// Stored as an integer in the inspector but exposed as a float.
        /// </summary>
        public float Temperature
        {
            get { return temperature; }
        }

        public float TemperatureIntensity
        {
            get { return temperatureIntensity; }
        }

        public Color ColorRGBValue
        {
            get { return colorRGBValue; }
        }

        public float ColorIntensity
        {
            get { return colorIntensity; }
        }

        public List<BakingHashtag> HashTagLists => _hashTagLists;

        public float HashTagPoints => hashTagPoints;

        public float TimeRatio
        {
            get { return timeRatio; }
        }

        public float TimeRatioIntensity
        {
            get { return timeRatioIntensity; }
        }

        public float PenetrationRatio
        {
            get { return penetrationRatio; }
        }
        
        public float PenetrationRatioIntensity
        {
            get { return penetrationRatioIntensity; }
        }
        
        public BakingProductStats()
        {
        }

        /// <summary>
        /// Makes a shallow copy of every value field, with a new hashtag list of new BakingHashtag
        /// objects. Changing intensities on the copy therefore leaves the original's hashtags
        /// untouched.
        /// </summary>
        public BakingProductStats Clone()
        {
            var cloned = (BakingProductStats)this.MemberwiseClone();
            cloned._hashTagLists = new List<BakingHashtag>();
            foreach(var hashTag in HashTagLists)
            {
                cloned.HashTagLists.Add(new BakingHashtag(hashTag.Hashtag, hashTag.HashtagIntensity));
            }
            return cloned;
        }

        /// <summary>
        /// Compares only the value attributes; hashtags and hashtag points are not part of
        /// equality. Volume is compared rather than the multiplier itself.
        /// </summary>
        public bool Equals(BakingProductStats other)
        {
            return  (ProductID == other.ProductID) &&
                    (IsBinding == other.IsBinding) &&
                    (Weight == other.Weight) &&
                    (Volume == other.Volume) &&
                    (Moisture == other.Moisture) &&
                    (MoistureIntensity == other.MoistureIntensity) &&
                    (Puffiness == other.Puffiness) &&
                    (PuffinessIntensity == other.PuffinessIntensity) &&
                    (Temperature == other.Temperature) &&
                    (TemperatureIntensity == other.TemperatureIntensity) &&
                    (ColorIntensity == other.ColorIntensity) &&
                    (ColorRGBValue == other.ColorRGBValue) &&
                    (TimeRatio == other.TimeRatio) &&
                    (TimeRatioIntensity == other.TimeRatioIntensity) &&
                    (PenetrationRatio == other.PenetrationRatio) &&
                    (PenetrationRatioIntensity == other.PenetrationRatioIntensity);
        }
    }
}
