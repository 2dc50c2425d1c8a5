/*
 * Fills a recipe info panel and binds its start button to start that recipe; Hide deactivates the
 * panel and deselects the back button.
 */
using CS.GUI.TV;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUISandboxDetailsView : MonoBehaviour
    {
        [SerializeField] private ScreenGUISandbox windowManager = null;
        [SerializeField] private TVUIRecipeInfo recipeInfo = null;
        [SerializeField] private Button btnStartRecipe = null;
        [SerializeField] private SelectedDeselectedSpriteSwitcher btnBack = null;

        public void Show(Recipe r)
        {
            gameObject.SetActive(true);
            recipeInfo.SetData(r);
            // Old listeners are removed first, so the button starts only the recipe from the
            // latest Show.
            btnStartRecipe.onClick.RemoveAllListeners();
            btnStartRecipe.onClick.AddListener(() =>
            {
                LanleTix.TemporalSingleton<RecipesManager>.Me.StartRecipe(r, -1f, true);
            });
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            btnBack.Deselect();
        }
    }
}
