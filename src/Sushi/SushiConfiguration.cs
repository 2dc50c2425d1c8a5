/*
 * Groups the sushi configuration sections into one subsystem. Other code reaches these sections
 * through Game.Configurations.Sushi: the bemar visual components use BemarFillResources, and the
 * contains component uses SlicedProducts. Every section is a property marked with both
 * [Configuration] and [CreateInstance] and has a private setter. No code in this class assigns any
 * of them.
 */
using Configuration;
using Newtonsoft.Json;
using Sushi.Configuration;

namespace Sushi
{
    public class SushiConfiguration : ConfigurationsSubsystemBase
    {
        /// <summary>
        /// A new section is added by declaring another property with the same two attributes and a
        /// private setter; the class itself writes no values.
        /// </summary>
        [Configuration]
        [CreateInstance]
        public SushiCommonConfiguration Common { get; private set; }

        /// <summary>
        /// Looked up by recipe id and fill type to find the asset bundle path and prefab name for a
        /// bemar fill.
        /// </summary>
        [Configuration]
        [CreateInstance]
        public SushiBemarFillResourcesConfiguration BemarFillResources { get; private set; }

        /// <summary>
        /// Asked whether a product id is valid for cutting before a non-sauce, non-custom product
        /// can enter a sushi bemar.
        /// </summary>
        [Configuration]
        [CreateInstance]
        public SushiSlicedProductsConfiguration SlicedProducts { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiCutProductsConfiguration SushiCutProducts { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiRecipesConfiguration Recipes { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiMakiCutsConfiguration MakiCuts { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiMakiConfiguration SushiMaki { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiNigiriConfiguration Nigiri { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiOrdersConfiguration Orders { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiCustomersConfiguration Customers { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiTamagoyakiConfiguration Tamagoyaki { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiLooseProductsConfiguration LooseProducts { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiRiceConfiguration Rice { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiProgressionConfiguration Progression { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiMinigamesConfiguration Minigames { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiCustomersPreferencesConfig SushiCustomersPreferences { get; private set; }

        /// <summary>
        /// The dish evaluation and dish rewards section types declare their own default node types
        /// through PropertyInitializeDefaultType.
        /// </summary>
        [Configuration]
        [CreateInstance]
        public SushiDishEvaluationConfiguration DishEvaluation { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiTempuraConfiguration Tempura { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiTutorialConfiguration Tutorial { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiDishRewardsConfiguration DishRewards { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiBlobProductsConfiguration BlobProducts { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiMixingConfiguration Mixing { get; private set; }

        [Configuration]
        [CreateInstance]
        public SushiNotificationsConfiguration Notifications { get; private set; }

        /// <summary>
        /// The node collection is only forwarded to ConfigurationsSubsystemBase; the constructor
        /// does no other work.
        /// </summary>
        public SushiConfiguration(ConfigurationNodesCollection configurationNodesCollection) : base(
            configurationNodesCollection)
        {
        }
    }
}
