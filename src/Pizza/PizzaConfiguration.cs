/*
 * Groups every pizza configuration section behind one subsystem object. Each property is marked
 * with Configuration and CreateInstance and has a private setter. This class's own code never
 * assigns them, so their values come through the ConfigurationsSubsystemBase machinery from the
 * node collection given to the constructor. Callers reach a section through properties such as
 * Orders or AchievementsConfiguration.
 */
using Configuration;
using Pizza.Configuration;

namespace Pizza
{
    public class PizzaConfiguration : ConfigurationsSubsystemBase
    {
        #region Public properties
        /// <summary>
        /// To add a section, declare another property with the same two attributes and a private
        /// setter, following the pattern below.
        /// </summary>
        [Configuration]
        [CreateInstance]
        public PizzaSlicedProductsConfiguration SlicedProducts { get; private set; } 

        [Configuration]
        [CreateInstance]
        public PizzaConstantsConfiguration Constants { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaProductsConfiguration Products { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaOrdersConfiguration Orders { get; private set; }   
        
        [Configuration]
        [CreateInstance]
        public PizzaDoughConfiguration PizzaDoughInfo { get; private set; }      
        
        [Configuration]
        [CreateInstance]
        public PizzaRecipesConfiguration Recipes { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaCheeseResourcesConfiguration CheeseResources { get; private set;}

        [Configuration]
        [CreateInstance]
        public PizzaQuestsConfiguration Quests { get; private set;}

        [Configuration]
        [CreateInstance]
        public PizzaProgressConfiguration Progress { get; private set;}

        [Configuration]
        [CreateInstance]
        public PizzaSauceResourcesConfiguration Sauce { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaGeneratorConfiguration PizzaGenerator { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaAchievementsConfiguration AchievementsConfiguration { get; private set; }

        [Configuration]
        [CreateInstance]
        public PizzaCustomMenuConfiguration CustomMenuConfiguration { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The constructor only forwards the node collection to the base class. Any population of
        /// the properties happens there, not here.
        /// </summary>
        public PizzaConfiguration(ConfigurationNodesCollection configurationNodesCollection) : base(configurationNodesCollection)
        {
        }
        #endregion
    }
}
