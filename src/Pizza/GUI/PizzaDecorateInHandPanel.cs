/*
 * Shows the element currently held in hand, using the same layout as the hover panel. The second
 * count is the in-hand value instead of the bemar capacity. Show activates the object and
 * overwrites every field on each call, and Hide only deactivates it.
 */
using Pizza.GUI.Hovers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
    public class PizzaDecorateInHandPanel : MonoBehaviour
    {
        [SerializeField]
        AutoLocalizedTextMeshProUGUI elementName;
        
        [SerializeField]
        TextMeshProUGUI inBemarCount;
        [SerializeField]
        TextMeshProUGUI inHandCount;

        [SerializeField]
        Image icon;
        [SerializeField]
        CustomColoredProduct sauceCustomIcon;


        public void Show(IUIPizzaDecorateElement element)
        {
            gameObject.SetActive(true);

            // The auto-localized label translates the key by itself, so the key is assigned
            // as it is.
            elementName.text = element.DecorateNameKey;
            icon.sprite = element.DecorateIcon;
            
            // Switching the overlay off explicitly keeps an earlier element's custom icon from
            // lingering when this one has none.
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
            inHandCount.text = element.DecorateInHandValue;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
