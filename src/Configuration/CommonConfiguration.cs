/*
 * Groups sixteen shared configuration objects as properties of one subsystem and passes the node
 * collection to the base class. Each property is marked with the Configuration and CreateInstance
 * attributes.
 */
namespace Configuration
{
public class CommonConfiguration : ConfigurationsSubsystemBase
{

    /// <summary>
    /// This class never calls these private setters, and a base class cannot call them either, so
    /// the properties can only receive values through reflection.
    /// </summary>
    [Configuration]
    [CreateInstance]
    public KitchensConfiguration Kitchens { get; private set; }

    [Configuration]
    [CreateInstance]
    public QualityConfiguration Quality { get; private set; }

    [Configuration]
    [CreateInstance]
    public UIConfigurations UIConfigurations { get; private set; }

    [Configuration]
    [CreateInstance]
    public VisualEffectsConfiguration VisualEffects { get; private set; }

    [Configuration]
    [CreateInstance]
    public ObjectsTransformationsConfiguration ObjectsTransformations { get; private set; }

    [Configuration]
    [CreateInstance]
    public SpecialMaterialsConfiguration Materials { get; private set; }

    [Configuration]
    [CreateInstance]
    public PricesConfiguration Prices { get; private set; }

    [Configuration]
    [CreateInstance]
    public RecipesConfiguration Recipes { get; private set; }

    [Configuration]
    [CreateInstance]
    public ProductsConfiguration Products { get; private set; }

    [Configuration]
    [CreateInstance]
    public KitchenInputConfiguration KitchenInput { get; private set; }

    [Configuration]
    [CreateInstance]
    public StandsConfiguration Stands { get; private set; }

    [Configuration]
    [CreateInstance]
    public DailyQuestsConfiguration DailyQuests { get; private set; }

    [Configuration]
    [CreateInstance]
    public InputManagerConfiguration InputManager { get; private set; }

    [Configuration]
    [CreateInstance]
    public MenuBackgroundsConfiguration MenuBackgrounds { get; private set; }

    [Configuration]
    [CreateInstance]
    public EventDishesConfiguration EventDishes { get; private set; }

    [Configuration]
    [CreateInstance]
    public CookingNinjaConfiguration CookingNinja { get; private set; }

    /// <summary>
    /// The constructor does no work of its own; the node collection it receives goes straight to
    /// ConfigurationsSubsystemBase.
    /// </summary>
    public CommonConfiguration(ConfigurationNodesCollection configurationNodesCollection)
        : base(configurationNodesCollection)
    {

    }

}
}
