/*
 * Fills a hover tooltip from one decorate element. Show switches the panel on and writes the
 * element's name key, icon and two bemar strings. It shows the tinted sauce icon only when the
 * element asks for a custom icon. Hide only deactivates the object.
 */
using Pizza.GUI.Hovers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class PizzaDecorateHoverPanel : MonoBehaviour
    {
        [SerializeField]
        AutoLocalizedTextMeshProUGUI elementName;

        [SerializeField]
        TextMeshProUGUI inBemarCount;
        [SerializeField]
        TextMeshProUGUI bemarCapacity;

        [SerializeField]
        Image icon;
        [SerializeField]
        CustomColoredProduct sauceCustomIcon;


        public void Show(IUIPizzaDecorateElement element)
        {
            gameObject.SetActive(true);

            elementName.text = element.DecorateNameKey;
            icon.sprite = element.DecorateIcon;

            // The overlay is switched off in the else branch, so a previous element's tint does
            // not stay visible.
            if (element.DecorateUseCustomIcon)
            {
                sauceCustomIcon.SetActive(true);
                sauceCustomIcon.SetColor(element.DecorateIconColor);
            }
            else
            {
                sauceCustomIcon.SetActive(false);
            }

            inBemarCount.text = element.DecorateInBemarValue;
            bemarCapacity.text = element.DecorateBemarCapacity;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
