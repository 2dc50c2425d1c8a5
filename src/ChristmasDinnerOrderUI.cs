/*
 * Displays one orderable recipe in the ordering window: dish image, content-type icon, fame level,
 * localized name and an optional badge for a guest's preferred product. Each instance registers
 * itself with the ordering window manager in Awake, which needs that module already registered
 * with the dinner manager. Hover or selection from its button handler shows the extra info panel,
 * and a click makes this order the manager's selected one. Factory builds instances from the
 * configured template and fills them from a recipe.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChristmasDinnerOrderUI : MonoBehaviour
{
    [SerializeField] private Image orderDish = default, orderPreference = default, orderContentType = default;
    [SerializeField] private AutoLocalizedText orderFameLevel = default, orderName = default;
    [SerializeField] private GameObject onPointerEnterInfoData = default;
    [SerializeField] private Image onSelectOutilne = default;
    [SerializeField] private ChristmasDinnerOrderButtonEventHandler orderButtonEventHandler = default;

    private ChristmasDinnerOrderingWindowManager christmasDinnerOrderingWindowManager;

    public Recipe Recipe { get; private set; }
    public int PreferredProductID { get; private set; }
    public ChristmasDinnerOrderButtonEventHandler OrderButtonEventHandler => orderButtonEventHandler;

    private bool isPreferenceProductIncludeInOrder;

    public void SetChristmasDinnerGuestPreference(Sprite sprite)
    {
        // Sprite converts to bool through Unity's object check, so the badge is shown and
        // remembered as part of the order only when an icon was given. A null icon hides it.
        isPreferenceProductIncludeInOrder = sprite;
        orderPreference.transform.parent.gameObject.SetActive(sprite);
        orderPreference.sprite = sprite;
    }
    public void SetOrderActive(bool value) => gameObject.SetActive(value);

    public void SetOrderBasicInformation(Sprite dish, Sprite contentIcon, int fameLevel, int recipeID)
    {
        orderDish.sprite = dish;
        orderContentType.sprite = contentIcon;
        orderFameLevel.text = fameLevel.ToString();
        orderName.text = Localization.Get($"recipe_{recipeID}");
    }
    public void SetChristmasDinnerOrderActive() => christmasDinnerOrderingWindowManager.SetChristmasDinnerOrderActive(this);
    public void SetChristmasDinnerOutlineActive(bool value) => onSelectOutilne.gameObject.SetActive(value);

    /// <summary>
    /// While the info panel shows, the preference badge is hidden, and it returns when the panel
    /// hides. This applies only to orders that carry a preference, so orders without one keep the
    /// badge off.
    /// </summary>
    public void SetChristmasDinnerInfoDataActive(bool value)
    {
        if (isPreferenceProductIncludeInOrder)
            orderPreference.transform.parent.gameObject.SetActive(!value);
        onPointerEnterInfoData.SetActive(value);
    }

    void Awake()
    {
        christmasDinnerOrderingWindowManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?
            .ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();
        christmasDinnerOrderingWindowManager.RegisterChristmasDinnerOrderUI(this);
    }

    void Start() 
    {
        // Subscribed in Start, and OnDestroy removes the same three handlers.
        orderButtonEventHandler.OnPointerEnterHandler += OnPointerEnterHandler;
        orderButtonEventHandler.OnPointerExitHandler += OnPointerExitHandler;
        orderButtonEventHandler.OnPointerClickHandler += OnPointerClickHandler;
    }
    void OnPointerClickHandler() => SetChristmasDinnerOrderActive();

    void OnPointerEnterHandler() => SetChristmasDinnerInfoDataActive(true);

    void OnPointerExitHandler() => SetChristmasDinnerInfoDataActive(false);

    void OnDestroy()
    {
        orderButtonEventHandler.OnPointerEnterHandler -= OnPointerEnterHandler;
        orderButtonEventHandler.OnPointerExitHandler -= OnPointerExitHandler;
        orderButtonEventHandler.OnPointerClickHandler -= OnPointerClickHandler;
    }

    internal class Factory
    {
        public static ChristmasDinnerOrderUI Create(Transform parent, Recipe recipe, int preferenceProductID)
        {
            // If the template is active, Instantiate runs the copy's Awake, so the copy is
            // registered with the manager before its recipe and display data are filled in below.
            var christmasDinnerOderUI = 
                Instantiate(ChristmasDinnerConfigurationData.Instance.ChristmasDinnerOrderUITemplate, parent);
            // When no group is returned, the null icon passed below hides the preference badge.
            var preferenceProductGroup = recipe.GetPreferenceProductGroupFromRecipe(preferenceProductID);

            christmasDinnerOderUI.Recipe = recipe;
            christmasDinnerOderUI.SetOrderBasicInformation(recipe.image, 
                EventPackagesDictionary.Instance[recipe.RecipePackageType], 
                recipe.UnlockFame, 
                recipe.ID);
            christmasDinnerOderUI.SetChristmasDinnerGuestPreference(preferenceProductGroup?.icon);

            return christmasDinnerOderUI;
        }
    }
}
