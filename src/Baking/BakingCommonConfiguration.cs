using Baking;
using Baking.Cream;
using Configuration;
using System.Collections.Generic;

namespace Baking
{
    /// <summary>
    /// Contains common values for Baking feature including DLC.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingConfigurationNode))]
    public class BakingCommonConfiguration
    {
        /// <summary>
        /// Gets the berter id.
        /// </summary>
        /// <value>
        /// The berter id.
        /// </value>
        [PropertyInitialize]
        public int BatterID { get; private set; }

        /// <summary>
        /// Gets the dough template id.
        /// </summary>
        /// <value>
        /// The dough template id.
        /// </value>
        [PropertyInitialize]
        public int DoughTemplateID { get; private set; }

        /// <summary>
        /// Gets the homeMadeLockKey.
        /// </summary>
        /// <value>
        /// The homeMadeLockKey.
        /// </value>
        [PropertyInitialize]
        public string HomeMadeLockKey { get; private set; }

        /// <summary>
        /// Gets the percentage of desired bake points within which cake will get a positive feedback from client regarding its bake.
        /// </summary>
        /// <value>
        /// The bake points margin.
        /// </value>
        [PropertyInitialize]
        public float BakePointsMargin { get; private set; }

        /// <summary>
        /// Gets the filling value multipler.
        /// </summary>
        [PropertyInitialize]
        public float FillingValueMultipler { get; private set; }

        /// <summary>
        /// Gets the parcel data.
        /// </summary>
        /// <value>
        /// The parcel data.
        /// </value>
        [PropertyInitialize]
        public ParcelConfiguration ParcelData { get; private set; }

        /// <summary>
        /// Gets the extra stats that are initially given to player.
        /// </summary>
        /// <value>
        /// The extra stats that are initially given to player.
        /// </value>
        [PropertyInitialize]
        public ExtraPlayerStats ExtraPlayerStats { get; private set; }

        /// <summary>
        /// Gets the kneading attributes.
        /// </summary>
        /// <value>
        /// The kneading attributes.
        /// </value>
        [PropertyInitialize]
        public KneadingAttributes KneadingAttributes { get; private set; }

        /// <summary>
        /// Gets the blending attributes.
        /// </summary>
        /// <value>
        /// The blending attributes.
        /// </value>
        [PropertyInitialize]
        public BlendingAttributes BlendingAttributes { get; private set; }

        /// <summary>
        /// Gets the checkout attributes.
        /// </summary>
        /// <value>
        /// The checkout attributes.
        /// </value>
        [PropertyInitialize]
        public CheckoutAttributes CheckoutAttributes { get; private set; }

        /// <summary>
        /// Gets the player tier ranges.
        /// </summary>
        /// <value> The player tier ranges.</value>
        [PropertyInitialize]
        public PlayerTiersCollection PlayerTierRanges { get; private set; }

        /// <summary>
        /// Gets the collection of the rival bakeries.
        /// </summary>
        [PropertyInitialize(SourceObjectType = typeof(RivalBakeryConfigurationNode), CustomPropertyName = "RivalBakeries", InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<RivalBakeryData> RivalBakeryCollection { get; set; } = new List<RivalBakeryData>();

        /// <summary>
        /// Gets the baking time manager configuration.
        /// </summary>
        [PropertyInitialize]
        public BakingTimeManagerData BakingTimeManagerData { get; private set; }

        /// <summary>
        /// Gets the kneading machine tools definition.
        /// </summary>
        [PropertyInitialize(SourceObjectType = typeof(BakingKneadingMachineToolsConfigurationNode), CustomPropertyName = "KneadingMachineToolsDefinition", InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<KneadingMachineToolsDefinition> KneadingMachineToolsCollection { get; set; } = new List<KneadingMachineToolsDefinition>();

        /// <summary>
        /// Gets the baking whipping cream data definition.
        /// </summary>
        [PropertyInitialize(SourceObjectType = typeof(BakingCreamConfigurationNode))]
        public BakingWhippedCreamsDataDefinition BakingWhippedCreamsData { get; private set; }

        /// <summary>
        /// Evaluates the blend result based on the current ingredients configuration.
        /// </summary>
        /// <param name="bakingStats">The baking stats.</param>
        /// <returns>Result of the kneading operation.</returns>
        public KneadingResult EvaluateBlendOutput(List<BakingProductStats> bakingStats)
        {
            // Blending can only produce a loose product or a liquid; a moisture total equal to the
            // threshold still counts as loose.
            if (DoughStats.CalculateTotalMoistureValue(bakingStats) <= BlendingAttributes.LooseProductsMoistureThreshold)
            {
                return KneadingResult.LooseProduct;
            }

            return KneadingResult.Liquid;
        }

        /// <summary>
        /// Evaluates the kneading result based on the current ingredients configuration.
        /// </summary>
        /// <param name="bakingStats">The baking stats.</param>
        /// <returns>Result of the kneading operation</returns>
        public KneadingResult EvaluateKneadOutput(List<BakingProductStats> bakingStats)
        {
            // The thresholds are checked in ascending order, so the config must keep loose ≤ dough
            // ≤ batter; each bound is inclusive.
            float totalMoistureValue = DoughStats.CalculateTotalMoistureValue(bakingStats);
            if (totalMoistureValue <= KneadingAttributes.LooseProductsMoistureThreshold)
            {
                return KneadingResult.LooseProduct;
            }
            else if (totalMoistureValue <= KneadingAttributes.DoughMoisureSolidStateThreshold)
            {
                return KneadingResult.Dough;
            }
            else if (totalMoistureValue <= KneadingAttributes.BatterMoisturStateThreshold)
            {
                return KneadingResult.Batter;
            }
            else
            {
                return KneadingResult.Liquid;
            }
        }

        /// <summary>
        /// Gets all rival bakery data.
        /// </summary>
        /// <returns> Rival bakeries data.</returns>
        public List<RivalBakeryData> GetAllRivalBakeryData()
        {
            // Returns the live list, not a copy, so callers can change the configuration through
            // it.
            return RivalBakeryCollection;
        }

        /// <summary>
        /// Finds the kneading machine tools definition by tool type in the list.
        /// </summary>
        /// <param name="toolType">Type of the tool.</param>
        /// <returns>Kneading machine tool definition.</returns>
        public KneadingMachineToolsDefinition FindKneadingMachineToolsDefinition(KneadingMachineToolsType toolType)
        {
            // Returns null when no tool of that type is configured.
            return KneadingMachineToolsCollection.Find((KneadingMachineToolsDefinition element) => element.ToolType == toolType);
        }

        /// <summary>
        /// Gets the cream data by creamType.
        /// </summary>
        /// <param name="creamType">Type of cream.</param>
        /// <returns>Cream data.</returns>
        public Cream.CreamDataDefinition GetCreamDataByCreamType(Cream.CreamType creamType)
        {
            // Returns null when the cream type is not configured.
            return BakingWhippedCreamsData.CreamDataDefinitionsCollection.Find((Cream.CreamDataDefinition creamData) => creamData.CreamType == creamType);
        }
    }
}
