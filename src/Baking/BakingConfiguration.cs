using Baking.Configuration;
using Configuration;
using UnityEngine;

namespace Baking
{
    public class BakingConfiguration : ConfigurationsSubsystemBase
    {
        /// <summary>
        /// Hour at which the day begins.
        /// </summary>
        public int DayBeginHour => 10;

        /// <summary>
        /// Hour at which the day ends.
        /// </summary>
        public int DayEndHour => 18;
        /// <summary>
        /// Gets the special orders configuration.
        /// </summary>
        /// <value>
        /// The special orders configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingSpecialOrdersConfiguration SpecialOrders { get; private set; }

        /// <summary>
        /// Gets the mini challenges configuration.
        /// </summary>
        /// <value>
        /// The mini challenges configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingMiniChallengesConfiguration MiniChallenges { get; private set; }

        /// <summary>
        /// Gets the cakes configurations.
        /// </summary>
        /// <value>
        /// The cakes configurations.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingCakesConfiguration CakesConfiguration { get; private set; }

        /// <summary>
        /// Gets the baking social reactions configurations.
        /// </summary>
        /// <value>
        /// The baking social reactions configurations.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingSocialReactionsConfiguration SocialReactions { get; private set; }

        /// <summary>
        /// Gets the dough visuals configuration.
        /// </summary>
        /// <value>
        /// The dough visuals configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingDoughVisualsConfiguration DoughVisuals { get; private set; }

        /// <summary>
        /// Gets the semi processed products configuration.
        /// </summary>
        /// <value>
        /// The semi processed products.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingSemiProcessedProductsConfiguration SemiProcessedProducts { get; private set; }

        /// <summary>
        /// Gets the tutorial configuration.
        /// </summary>
        /// <value>
        /// The tutorial configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingTutorialConfiguration Tutorial { get; private set; }

        /// <summary>
        /// Gets the products configuration.
        /// </summary>
        /// <value>
        /// The products configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingProductsConfiguration Products { get; private set; }

        /// <summary>
        /// Gets the hashtags configuration.
        /// </summary>
        /// <value>
        /// The hashtags configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingHashtagsConfiguration HashtagsConfiguration { get; private set; }

        /// <summary>
        /// Gets the baking decoration items configurations.
        /// </summary>
        /// <value>
        /// The decoration items configurations.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingDecorationItemsConfiguration DecorationItems { get; private set; }

        /// <summary>
        /// Gets the content unlock configuration.
        /// </summary>
        /// <value>
        /// The content unlock configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingContentUnlockConfiguration ContentUnlock { get; private set; }

        /// <summary>
        /// Gets the perks configuration.
        /// </summary>
        /// <value>
        /// The perks configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingPerksConfiguration Perks { get; private set; }

        /// <summary>
        /// Gets the baking configuration.
        /// </summary>
        /// <value>
        /// The baking configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingCommonConfiguration Common { get; private set; }

        /// <summary>
        /// Gets the baking recipes configuration.
        /// </summary>
        /// <value>
        /// The baking recipes configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public Baking.Configuration.BakingRecipesConfiguration Recipes { get; private set; }

        /// <summary>
        /// Gets the baking loose products configuration.
        /// </summary>
        /// <value> The loose product configuration.</value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingLooseProductsConfiguration LooseProducts { get; private set; }

        /// <summary>
        /// Gets the cake covering configuration.
        /// </summary>
        /// <value> The cake covering configuration.</value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingCakeCoveringsConfiguration CakeCoverings { get; private set; }

        /// <summary>
        /// Gets the photos of the day configuration.
        /// </summary>
        /// <value> The photos of the day configuration.</value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingPhotoOfTheDayConfiguration PhotoOfTheDay { get; private set; }

        /// <summary>
        /// Gets the achievements configuration.
        /// </summary>
        /// <value>
        /// The achievements configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingAchievementsConfiguration Achievements { get; private set; }


        /// <summary>
        /// Gets the form definitions configuration.
        /// </summary>
        /// <value>
        /// The form definitions configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingFormDefinitionsConfiguration FormDefinitions { get; private set; }


        /// <summary>
        /// Gets the dough definitions configuration.
        /// </summary>
        /// <value>
        /// The dough definitions configuration.
        /// </value>
        [global::Configuration.Configuration]
        [CreateInstance]
        public BakingDoughDefinitionsConfiguration DoughDefinitions { get; private set; }

        /// <summary>
        /// A public mutable field rather than config-driven, so any holder of this configuration
        /// can change it at runtime.
        /// </summary>
        public float BakingDeepFryerTemperature = 250f;

        /// <inheritdoc/>
        public BakingConfiguration(ConfigurationNodesCollection configurationNodesCollection) : base(configurationNodesCollection)
        {
           
        }
    }
}
