using UnityEngine;

namespace Pizza.GUI.Hovers
{
    /// <summary>
    /// Hover section that names the pizza size a dough or pizza makes; hidden for anything else.
    /// </summary>
    public class PizzaDoughHoverDetails : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI pizzaSizeText;

        /// <summary>
        /// Null hides the section; a dough shows the size its volume level rolls into.
        /// </summary>
        public void Show(PizzaDough dough)
        {
            if (dough == null)
            {
                Show(false, PizzaSize.Small);
                return;
            }

            Show(true, PizzaDoughExtensions.GetPizzaSizeFromVolumeLevel(dough.VolumeLevel));
        }

        public void Show(bool show, PizzaSize pizzaSize)
        {
            gameObject.SetActive(show);
            if (show && pizzaSizeText != null)
            {
                pizzaSizeText.text = PizzaDough.pizzaSizeKeySufix + pizzaSize;
            }
        }
    }
}
