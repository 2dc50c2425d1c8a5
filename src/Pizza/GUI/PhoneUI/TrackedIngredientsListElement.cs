/*
 * Shows one row of the tracked ingredients list: a product's icon, name and target amount, and on
 * each update the current amount, colored by how it compares to the target. SetData must run
 * first, because UpdateTrackedValue and the comparisons read the ID and target it stores. The
 * target band is a configured percentage above and below the target.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Tracked Ingredient")]
    public class TrackedIngredientsListElement : MonoBehaviour
    {
        [Header("Ingredient Data")]
        [SerializeField] private Image ingredientIconImage = default;
        [SerializeField] private AutoLocalizedTextMeshProUGUI ingredientNameLabel = default;
        [Header("Bottom Panel")]
        [SerializeField] private Image backgroundImage = default;
        [SerializeField] private TextMeshProUGUI ingredientCurrentQuantityLabel = default;
        [SerializeField] private TextMeshProUGUI ingredientCurrentQuantityTypeLabel = default;
        [SerializeField] private TextMeshProUGUI ingredientTargetQuantityLabel = default;
        [SerializeField] private TextMeshProUGUI ingredientTargetQuantityTypeLabel = default;
        [SerializeField] private Image trackedStateIconImage = default;
        [Header("UI Style")] 
        [SerializeField] private GUIStylesheet elementStylesheet = default;
        [SerializeField] private GUIStylesheet elementBackgroundStylesheet = default;
        
        /// <summary>
        /// Id of product tracked by this element
        /// </summary>
        public int IngredientID { get; private set; }

        /// <summary>
        /// The target amount comes from the pair's value and is compared directly with the amount
        /// passed to UpdateTrackedValue.
        /// </summary>
        public float IngredientTargetQuantity { get; private set; }

        public void SetData(KeyValuePair<int, float> ingredient)
        {
            IngredientID = ingredient.Key;
            IngredientTargetQuantity = ingredient.Value;
            
            // Localization key for the product's name.
            ingredientNameLabel.text = "product_" + IngredientID.ToString();
            var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(IngredientID);

            // The complement sprite is not shown by this row.
            PresentationUtils.GetIcon(productGroup, out Sprite icon, out var complementSprite);
            ingredientIconImage.sprite = icon;

            // Formats the amount as a number plus a separate unit label, chosen by whether the
            // product is a liquid or a spice.
            var labelValue = PresentationUtils.GetProductCountString(out var labelTypeValue, ingredient.Value,
                productGroup.type.Is(ProductType.Liquid), productGroup.type.Is(ProductType.Spice));

            ingredientTargetQuantityLabel.text = labelValue;
            ingredientTargetQuantityTypeLabel.text = labelTypeValue;
        }

        public void UpdateTrackedValue(float trackedIngredientQuantity)
        {
            // The product group is looked up again on each update rather than kept from SetData.
            var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(IngredientID);

            ingredientCurrentQuantityLabel.text = PresentationUtils.GetProductCountString(
                out var ingredientCurrentQuantityTypeLabelValue,trackedIngredientQuantity, 
                productGroup.type.Is(ProductType.Liquid), productGroup.type.Is(ProductType.Spice));
            
            ingredientCurrentQuantityTypeLabel.text = ingredientCurrentQuantityTypeLabelValue;
            
            // An amount below the band gets normal styling, one above it gets error styling, and
            // anything inside the band, ends included, gets highlight styling.
            if (QuantityIsUnderTargetValue(trackedIngredientQuantity))
            {
                ingredientCurrentQuantityLabel.color = elementStylesheet.normalColor;
                trackedStateIconImage.sprite = elementStylesheet.normalSprite;
                backgroundImage.color = elementBackgroundStylesheet.normalColor;
            }
            else if (QuantityIsOverTargetValue(trackedIngredientQuantity))
            {
                ingredientCurrentQuantityLabel.color = elementStylesheet.errorColor;
                trackedStateIconImage.sprite = elementStylesheet.errorSprite;
                backgroundImage.color = elementBackgroundStylesheet.errorColor;
            }
            else
            {
                ingredientCurrentQuantityLabel.color = elementStylesheet.highlightColor;
                trackedStateIconImage.sprite = elementStylesheet.highlightSprite;
                backgroundImage.color = elementBackgroundStylesheet.highlightColor;
            }
        }

        /// <summary>
        /// With a target of 200 and a threshold of 10, the lower limit is 200 - 200 * 10 / 100 =
        /// 180, so 179 is under and 180 is not.
        /// </summary>
        private bool QuantityIsUnderTargetValue(float trackedIngredientQuantity) =>
            trackedIngredientQuantity < IngredientTargetQuantity - 
            IngredientTargetQuantity * Game.Configurations.Pizza.Constants.ProcentageTresholdForRecipeApp / 100f;
        

        /// <summary>
        /// In the same example the upper limit is 220, so 221 is over, while 220 still falls in the
        /// highlight band.
        /// </summary>
        private bool QuantityIsOverTargetValue(float trackedIngredientQuantity) => 
            trackedIngredientQuantity > IngredientTargetQuantity + 
            IngredientTargetQuantity * Game.Configurations.Pizza.Constants.ProcentageTresholdForRecipeApp / 100f;
    }
}
