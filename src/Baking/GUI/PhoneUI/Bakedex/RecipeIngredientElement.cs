/*
 * Shows one ingredient as an icon and label: SetData shows the sprite and hides the optional empty
 * icon, while SetEmpty uses the empty icon when one is assigned or else just clears the sprite,
 * and blanks the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class RecipeIngredientElement : MonoBehaviour
    {
        [SerializeField] private Image productImage;
        [SerializeField] private Image emptyIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI text;

        public void SetData(Sprite image, string stringID)
        {
            this.productImage.sprite = image;
            productImage.enabled = true;
            if (emptyIcon != null)
            {
                emptyIcon.enabled = false;
            }
            // Localization is enabled only for a non-empty ID, so empty text is shown as is.
            this.text.LocalizeText = !string.IsNullOrEmpty(stringID);
            this.text.text = stringID;
        }

        public void SetEmpty()
        {
            if (emptyIcon != null)
            {
                this.productImage.enabled = false;
                emptyIcon.enabled = true;
            }
            else
            {
                this.productImage.sprite = null;
            }
            // Localization is turned off before blanking so the empty string is shown as plain
            // text.
            this.text.LocalizeText = false;
            this.text.text = string.Empty;
        }

        public void SetVisible(bool isVisible)
        {
            this.gameObject.SetActive(isVisible);
        }
    }
}
