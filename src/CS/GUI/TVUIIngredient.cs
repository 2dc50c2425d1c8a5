/*
 * Fills one ingredient row with an icon and a localization key, which the auto-localized label
 * resolves itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class TVUIIngredient : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private AutoLocalizedText name;

        public void FillData(Sprite icon, string locID)
        {
            image.sprite = icon;
            name.text = locID;
        }
    }
}
