/*
 * Keeps per-cake covering multipliers in a private list that the configuration initializer fills
 * from the "CakesData" entries. The list is then searched by cake ID to return the top and side
 * multipliers as one key/value pair.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;

namespace Baking
{
    [PropertyInitializeDefaultType(typeof(BakingCakesConfigurationNode))]
    public class BakingCakesConfiguration
    {
        [PropertyInitialize(CustomPropertyName = "CakesData", InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<CakeAdditionalData> cakeData
        {
            get; set;
        } = new List<CakeAdditionalData>();

        /// <summary>
        /// Get top and side covering multipliers;
        /// </summary>
        /// <param name="cakeId"></param>
        /// <returns></returns>
        public KeyValuePair<float, float> GetCakeCoveringMultiupliers(int cakeId)
        {
            // The default pair is (0, 0), so an unknown cake ID yields zero for both multipliers
            // instead of throwing.
            KeyValuePair<float, float> returnValue = new KeyValuePair<float, float>();
            // The first matching entry wins. If two entries share a CakeID, the later ones are
            // never read.
            var cakeObject = cakeData.FirstOrDefault((CakeAdditionalData elem) => elem.CakeID == cakeId);
            if (cakeObject != null)
            {
                returnValue = new KeyValuePair<float, float>(cakeObject.CakeTopCoveringMultiplier, cakeObject.CakeSideCoveringMultiplier);
            }

            return returnValue;
        }
    }
}
