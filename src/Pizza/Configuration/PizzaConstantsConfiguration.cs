/*
 * Holds pizza tuning constants as properties marked for attribute-driven initialization, with a
 * pizza constants configuration node as the default source type. Setters are private or the
 * property is private, so these values are meant to be filled by initialization and only read
 * afterwards. The day phase length is stored in minutes and is exposed only after conversion to
 * seconds.
 */
using UnityEngine;
using LanleTix;

namespace Pizza.Configuration
{
    [global::Configuration.PropertyInitializeDefaultType(typeof(global::Configuration.PizzaConstantsConfigurationNode))]
    public class PizzaConstantsConfiguration
    {
        [global::Configuration.PropertyInitialize(CustomPropertyName = "PizzaTimeDayPhaseMinutes")]
        float pizzaTimeDayPhaseInMinutes { get; set; }

        /// <summary>
        /// Converts the configured minutes to seconds: 2.5 minutes gives 150 seconds. The minute
        /// value itself is not exposed.
        /// </summary>
        public float PizzaTimeDayPhaseTimeInSeconds => this.pizzaTimeDayPhaseInMinutes * 60f;

        [global::Configuration.PropertyInitialize(CustomPropertyName = "DecorationConstants")]
        public PizzaDecorationConstants PizzaDecorationConstants { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "BemarsConstants")]
        public PizzaBemarsConstants PizzaBemarsConstants { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "OrdersConstants")]
        public PizzaOrdersConstants PizzaOrdersConstants { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "IngredientScoringConstants")]
        public PizzaOrderIngredientScoringConstants PizzaIngredientsScoringConstants { get; private set; }

        [global::Configuration.PropertyInitialize]
        public PizzaConstants PizzaConstants { get; private set; }

        /// <summary>
        /// Marked without a custom name, like the spawn area sizes below, so each one uses its own
        /// property name.
        /// </summary>
        [global::Configuration.PropertyInitialize]
        public float ProcentageTresholdForRecipeApp { get; private set; }

        [global::Configuration.PropertyInitialize]
        public float MinSpawnAreaSize { get; private set; }

        [global::Configuration.PropertyInitialize]
        public float MaxSpawnAreaSize { get; private set; }

        [global::Configuration.PropertyInitialize]
        public float DefaultSpawnAreaSize { get; private set; }
    }
}
