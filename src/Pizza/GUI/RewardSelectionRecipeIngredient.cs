/*
 * A read-only ingredient row for the recipe panel: Init shows the product icon and localized name
 * for an id and keeps no selection state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class RewardSelectionRecipeIngredient : MonoBehaviour
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI ingredientName;

        public void Init(int id)
        {
            ProductGroup productGroup = PizzaProductsManager.Me.GetProductGroup(id);
            // An unknown id leaves the icon and name showing whatever they held before.
            if (productGroup != null)
            {
                icon.sprite = productGroup.icon;
                ingredientName.text = Localization.Get(PizzaProductsManager.Me.GetProductNameLocalizationKey(id));
            }
        }
    }
}
