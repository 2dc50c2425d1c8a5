/*
 * Serializable record of a product placed on sushi: its stats, tempura data, and whether it was
 * cut and whether the cut was valid. The properties have private setters marked with JsonProperty
 * so Newtonsoft.Json can write them back.
 */
using System;
using Newtonsoft.Json;

namespace Sushi
{
    [Serializable]
    public class SushiProductData
    {
        [JsonProperty] public ProductPartStats ProductPartStats { get; private set; }
        [JsonProperty] public SushiProductTempuraData TempuraData { get; private set; }
        [JsonProperty] public bool IsCut { get; private set; }
        [JsonProperty] public bool IsValidCut { get; private set; }

        public int ProductId => ProductPartStats.productID;
        public float Quantity => ProductPartStats.quantity;

        /// <summary>
        /// Constructors taking isValidCut mark the product as cut; the others leave IsCut and
        /// IsValidCut false.
        /// </summary>
        public SushiProductData(ProductPartStats productPartStats, SushiProductTempuraData tempuraData, bool isValidCut)
        {
            ProductPartStats = productPartStats;
            TempuraData = tempuraData;
            IsCut = true;
            IsValidCut = isValidCut;
        }

        /// <summary>
        /// Missing tempura data becomes an empty SushiProductTempuraData rather than null.
        /// </summary>
        public SushiProductData(ProductPartStats productPartStats, bool isValidCut)
        {
            ProductPartStats = productPartStats;
            IsCut = true;
            IsValidCut = isValidCut;
            TempuraData = new SushiProductTempuraData();
        }

        public SushiProductData(ProductPartStats productPartStats, SushiProductTempuraData tempuraData)
        {
            ProductPartStats = productPartStats;
            TempuraData = tempuraData;
        }

        public SushiProductData(ProductPartStats productPartStats)
        {
            ProductPartStats = productPartStats;
            TempuraData = new SushiProductTempuraData();
        }

        /// <summary>
        /// Parameterless constructor used by the object initializer in Clone.
        /// </summary>
        private SushiProductData() { }

        /// <summary>
        /// Passes ratio on to the stats clone and copies the tempura data and both cut flags.
        /// </summary>
        public SushiProductData Clone(float ratio)
        {
            return new SushiProductData
            {
                ProductPartStats = ProductPartStats.Clone(ratio),
                TempuraData = TempuraData.Clone(),
                IsCut = IsCut,
                IsValidCut = IsValidCut
            };
        }
    }
}
