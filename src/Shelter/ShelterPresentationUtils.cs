/*
 * Builds TextMesh Pro rich-text strings for the shelter UI. These include signed and coloured cash
 * amounts with a dollar glyph, reputation gains, order-requirement labels and small Roman
 * numerals. Cash colours and gradients are read from Game.Configurations at each call. The
 * coloured cash formatters use ColorCash on the absolute value and add their own sign markup.
 * FormatCashSum builds its result in one shared static StringBuilder and clears it at the start of
 * each call.
 */
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

namespace Shelter {
    public static class ShelterPresentationUtils {
        public static readonly string ReputationIcon = "<sprite=\"ShelterTextIcons\" name=\"Reputation\">";
        /// <summary>
        /// SpecialsFontName is a const, so it can be used here even though it is declared further
        /// down.
        /// </summary>
        public static readonly string DollarSign = $"<font={SpecialsFontName}>$</font>";
        public static readonly string ColoredDollarSign = "<color=#E7BE65>" + DollarSign + "</color>";

        private static readonly StringBuilder sb = new StringBuilder();

        private const string SpecialsFontName = "ShelterSpecials SDF";
        private const string PlusSign = "<font=\"NotoSans-Regular SDF\">+</font>";
        private const string MinusSign = "<font=\"NotoSans-Regular SDF\">-</font>";
        private const string ColoredMinusSign = "<color=#E6400D>-</color>";
        private static string ColoredPlusSign => $"<color=#AFA985FF>+</color>";

        /// <summary>
        /// The first number is shown as a plain coloured amount and each later number as a signed
        /// change after a space. For (100, -20, 5) the result is a green "100 $", then a red "- 20
        /// $", then a "+ 5 $". An empty array returns an empty string.
        /// </summary>
        public static string FormatCashSum(params float[] numbers) {
            sb.Clear();
            for (int i = 0; i < numbers.Length; i++) {
                if (i > 0) {
                    sb.Append(" ");
                    sb.Append(FormatCashChangeColored(numbers[i]));
                } else {
                    sb.Append(FormatCashColored(numbers[i]));
                }
            }
            return sb.ToString();
        }

        public static string FormatCashColored(float cashAmount, bool useGradient = false) {
            // The minus sign is added with no space. Because ColorCash shows only the rounded
            // absolute value, -12.6 becomes a red "-" followed by a red "13 $".
            return (cashAmount < 0 ? ColoredMinusSign : "") + ColorCash(cashAmount, useGradient) + " " + ColoredDollarSign;
        }

        public static string FormatCash(float cashAmount) {
            // The N0 format rounds to a whole number and groups thousands by the current culture.
            // In an English culture, -1234.4 gives "-1,234 $".
            return string.Format("{0}{1:N0} {2}", cashAmount < 0 ? MinusSign : "", Mathf.Abs(cashAmount), DollarSign);
        }

        public static string FormatCashChangeColored(float cashAmount) {
            // Zero counts as positive here, so 0 becomes "+ 0 $".
            return (cashAmount < 0 ? ColoredMinusSign : ColoredPlusSign) + " " + ColorCash(cashAmount) + " " + ColoredDollarSign;
        }

        public static string FormatCashChange(float cashAmount) {
            // Passing the absolute value stops FormatCash from adding a second minus sign.
            return (cashAmount < 0 ? MinusSign : PlusSign) + " " + FormatCash(Mathf.Abs(cashAmount));
        }

        public static string FormatReputationChange(float reputationChange) {
            return string.Format("+{0:N0} {1}", reputationChange, ReputationIcon);
        }

        public static string FormatOrderRequirement(OrderRequirements requirements, bool colored = true) {
            // Any requirement type not listed below falls through to the placeholder string.
            // Recipe and product names are localized through lookups in their managers, and each
            // product in a list is highlighted on its own before the names are joined with commas.
            switch (requirements.Type) {
                case OrderRequirements.RequirementType.Recipe:
                    return Localization.Get(Localization.Key.shelter_requirementLabel_recipe) + ": " + RequirementHighlightColor(Localization.Get(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(requirements.RecipeId)), colored);
                case OrderRequirements.RequirementType.Product:
                    return Localization.Get(Localization.Key.shelter_requirementLabel_product) + ": " + string.Join(", ", requirements.ProductIds.Select(pid => RequirementHighlightColor(Localization.Get(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pid)), colored)));
                case OrderRequirements.RequirementType.Vegetarian:
                    return Localization.Get(Localization.Key.shelter_requirementLabel_vegetarian);
                case OrderRequirements.RequirementType.Radiation:
                    // RadiationBelow chooses between the maximum label and the minimum label.
                    return Localization.Get(requirements.RadiationBelow ? Localization.Key.shelter_requirementLabel_radiationMax : Localization.Key.shelter_requirementLabel_radiationMin) + ": " + RequirementHighlightColor(requirements.RadiationLevel.ToString(), colored);
            }
            return "REQ_NOT_HANDLED";
        }

        public static string RequirementHighlightColor(string stringToHighlight, bool colored) {
            if (!colored) {
                return stringToHighlight;
            }
            return $"<color=#B35909>{stringToHighlight}</color>";
        }

        public static string ColorCash(float cash, bool useGradient = false) {
            // Mathf.RoundToInt rounds halves to even, so 2.5 gives "2" and 3.5 gives "4".
            var absText = Mathf.RoundToInt(Mathf.Abs(cash)).ToString();
            if (cash < 0) {
                // Negative amounts are always red, and the gradient option is ignored for them.
                return ColorTagText(absText, Game.Configurations.Shelter.UI.BadRedColor);
            }

            if (useGradient) {
                return GradientTagText(absText, Game.Configurations.Shelter.UI.GoodGreenTMPGradient);
            }

            return ColorTagText(absText, Game.Configurations.Shelter.UI.GoodGreenColor);
        }

        public static string GradientTagText(string text, TMP_ColorGradient gradient) {
            return $"<gradient=\"{gradient.name}\">{text}</gradient>";
        }

        public static string ColorTagText(string text, Color color) {
            // Only the RGB part of the colour is written, so any alpha is dropped.
            return $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>{text}</color>";
        }

        public static string NumberToRoman(int number) {
            // Only 1 to 6 are supported. Any other number logs an error and returns an empty
            // string.
            switch (number) {
                case 1: return "I";
                case 2: return "II";
                case 3: return "III";
                case 4: return "IV";
                case 5: return "V";
                case 6: return "VI";
                default:
                    Debug.LogError($"Number could not be converted to roman numeral. {number}");
                    return string.Empty;
            }
        }
    }
}
