/*
 * One row of a requirement list, showing one kind of requirement. Each Set method writes text, in
 * most cases a localization key with LocalizeText on, and then calls PresetRequirement. That call
 * picks which of the description, value, radiation and stars parts are visible, and tints the
 * description and value red when the requirement is unmet.
 */
using System.Collections.Generic;
using System.Linq;
using Shelter.Requirements;
using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
    public class GUICheckoutRequirementElement : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI descriptionText;
        [SerializeField] private AutoLocalizedTextMeshProUGUI valueText;
        [SerializeField] private GameObject radiationParent;
        [SerializeField] private TMP_Text radiationText;
        [SerializeField] private GUIShelterStars guiStars;

        [SerializeField] private TMP_ColorGradient redGradient;
        /// <summary>
        /// These hold the presets the texts had before any red tint, and are filled in on the first
        /// SetRequirementMet call.
        /// </summary>
        private TMP_ColorGradient descriptionGradient;
        private TMP_ColorGradient valueGradient;

        public void SetActive(bool b)
        {
            this.gameObject.SetActive(b);
        }

        public void SetRecipeType(int recipeId, bool requirementMet)
        {
            this.descriptionText.LocalizeText = true;
            this.descriptionText.text = "shelter_requirementLabel_recipe";

            this.valueText.LocalizeText = true;
            // The value is a key built from the id; for example, id 12 gives "recipe_12".
            this.valueText.text = $"recipe_{recipeId}";

            this.PresetRequirement(true, true, false, false, requirementMet);
        }

        public void SetProductType(IReadOnlyList<int> productIds, bool requirementMet)
        {
            this.descriptionText.LocalizeText = true;
            this.descriptionText.text = "shelter_requirementLabel_product";

            // Localization is turned off because the names are localized and joined here. For
            // example, ids [3, 7] become the translations of "product_3" and "product_7" separated
            // by ", ".
            this.valueText.LocalizeText = false;
            this.valueText.text = string.Join(", ", productIds.Select(x => Localization.Get($"product_{x}")));

            this.PresetRequirement(true, true, false, false, requirementMet);
        }

        public void SetRadiationType(int radiation, ComparisonType greater, bool requirementMet)
        {
            this.descriptionText.LocalizeText = true;
            switch (greater)
            {
                case ComparisonType.GreaterEqual:
                    this.descriptionText.text = "shelter_requirementLabel_radiationMin";
                    break;
                case ComparisonType.LessEqual:
                    this.descriptionText.text = "shelter_requirementLabel_radiationMax";
                    break;
                default:
                    this.descriptionText.text = "NOT IMPLEMENTED";
                    break;
            }

            // The number goes to a separate radiation text, and the value text is hidden for this
            // kind.
            this.radiationText.text = radiation.ToString();

            this.PresetRequirement(true, false, true, false, requirementMet);
        }

        public void SetVegetarianType(bool requirementMet)
        {
            this.valueText.LocalizeText = true;
            // Only the value part is shown for this kind, so the description text is left as it
            // was but hidden.
            this.valueText.text = "shelter_requirementLabel_vegetarian";

            this.PresetRequirement(false, true, false, false, requirementMet);
        }

        public void SetRecipeType(string recipesOriginLabel, bool requirementMet)
        {
            this.descriptionText.LocalizeText = true;
            this.descriptionText.text = "shelter_requirementLabel_recipeOrigin";

            this.valueText.LocalizeText = true;
            // The origin label is passed through as a localization key.
            this.valueText.text = recipesOriginLabel;

            this.PresetRequirement(true, true, false, false, requirementMet);
        }

        public void SetQualityType(int stars, bool requirementMet)
        {
            this.descriptionText.LocalizeText = true;
            this.descriptionText.text = "shelter_requirementLabel_stars";

            // Stars replace the value text for quality requirements.
            this.guiStars.SetCount(stars);

            PresetRequirement(true, false, false, true, requirementMet);
        }

        public void SetProductType(int productId, bool requirementMet)
        {
            // A single id is wrapped in a list so that it shares the joined-name path.
            this.SetProductType(new List<int>() {productId}, requirementMet);
        }

        public void SetDifferentRecipeType(bool requirementMet)
        {
            this.valueText.LocalizeText = true;
            this.valueText.text = "shelter_requirementLabel_differentRecipes";

            PresetRequirement(false, true, false, false, requirementMet);
        }

        /// <summary>
        /// The four flags map in order to the description, value, radiation and stars parts, and
        /// any part whose flag is false is hidden.
        /// </summary>
        private void PresetRequirement(bool description, bool value, bool radiation, bool stars, bool requirementMet)
        {
            this.descriptionText.gameObject.SetActive(description);
            this.valueText.gameObject.SetActive(value);
            this.radiationParent.SetActive(radiation);
            this.guiStars.gameObject.SetActive(stars);

            this.SetRequirementMet(requirementMet);
        }

        private void SetRequirementMet(bool requirementMet)
        {
            // The inspector presets are captured only while the cache is empty, which is before
            // either text has been tinted red, so red is never cached as the "met" colour.
            if (descriptionGradient == null)
            {
                descriptionGradient = descriptionText.colorGradientPreset;
                valueGradient = valueText.colorGradientPreset;
            }
            
            this.descriptionText.colorGradientPreset = requirementMet ? this.descriptionGradient : this.redGradient;
            this.valueText.colorGradientPreset = requirementMet ? this.valueGradient : this.redGradient;
        }
    }
}
