/*
 * Shows one row of the pizza recipe list: a recipe's name and icon, plus objects that depend on
 * whether it is locked. Its details and buy buttons forward to callbacks handed in by the owner.
 * The public SetData stores the callbacks and then fills the row, and a purchase re-runs the fill
 * so the lock state reflects it.
 */
using UnityEngine;
using UnityEngine.UI;
using Baking.GUI.PhoneUI;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Recipe")]
    public class RecipesListElement : MonoBehaviour
    {
        [Header("Recipe Data")]
        [SerializeField] private AutoLocalizedTextMeshProUGUI recipeNameLabel = default;
        [SerializeField] private Image recipeImage = default;
        [Header("Interactive Elements")]
        [SerializeField] private Button detailsButton = default;
        [SerializeField] private Button buyButton = default;
        [Header("Conditional Elements")]
        [SerializeField] private System.Collections.Generic.List<GameObject> activeOnlyWhenLocked = default;
        [SerializeField] private System.Collections.Generic.List<GameObject> activeOnlyWhenUnlocked = default;

        /// <summary>
        /// These callbacks are set only through SetData, and clicks before that do nothing because
        /// both are invoked with ?.
        /// </summary>
        protected System.Action OnShowDetails { get; set; }
        protected System.Action OnBuyRecipe { get; set; }

        public PizzaRecipeBase DisplayedRecipe { get; private set; }
        public Button DetailsButton => detailsButton;

        private void Awake()
        {
            _ = PhoneController.Me.GetView<PizzaRecipesApp, RecipesListView>();
            detailsButton.onClick.AddListener(ShowRecipeDetails);
            buyButton.onClick.AddListener(BuyRecipe);
        }

        public void SetData(PizzaRecipeBase recipe, System.Action showDetailsAction, System.Action buyRecipeAction)
        {
            OnShowDetails = showDetailsAction;
            OnBuyRecipe = buyRecipeAction;

            SetData(recipe);
        }

        private void SetData(PizzaRecipeBase recipe)
        {
            DisplayedRecipe = recipe;

            if (recipeNameLabel != null)
            {
                // The label receives a localization key, not display text.
                recipeNameLabel.text = recipe.RecipeNameLocID;
            }

            // If a recipe type throws NotImplementedException for its icon, the exception is
            // logged and the row keeps its previous sprite.
            try
            {
                if (recipeImage != null)
                {
                    recipeImage.sprite = recipe.RecipeIcon;
                }
            }
            catch (System.NotImplementedException e)
            {
                Debug.LogException(e);
            }

            // The flag stays false (unlocked) if the lock check throws, so such a recipe shows as
            // unlocked.
            var isRecipeLocked = false;

            try
            {
                isRecipeLocked = IsRecipeLocked(recipe);
            }
            catch(System.NotImplementedException e)
            {
                Debug.LogException(e);
            }

            // Null lists and null entries are skipped.
            activeOnlyWhenLocked?.ForEach(x => x?.SetActive(isRecipeLocked));
            activeOnlyWhenUnlocked?.ForEach(x => x?.SetActive(!isRecipeLocked));
        }

        /// <summary>
        /// A recipe is locked when it is not known; with no RecipesManager the ?? yields false, so
        /// the recipe counts as locked.
        /// </summary>
        private bool IsRecipeLocked(PizzaRecipeBase recipe) => !(Game.Services.GetService<PizzaService>().RecipesManager?.IsKnown(recipe) ?? false);

        private void ShowRecipeDetails()
        {
            OnShowDetails?.Invoke();
        }

        private void BuyRecipe()
        {
            OnBuyRecipe?.Invoke();
            // Refreshes the row with the same recipe so the lock-dependent objects follow any
            // change the buy callback made.
            SetData(DisplayedRecipe);
        }
    }
}
