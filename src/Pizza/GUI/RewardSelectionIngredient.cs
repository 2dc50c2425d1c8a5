/*
 * One selectable ingredient row in the ingredients reward panel. Init stores the id and click
 * callback, loads the icon and localized name from the product manager, and starts the row
 * unselected. On a click the row asks the callback, and the callback's boolean answer, not the
 * click itself, decides whether it draws as selected, so the owning panel can refuse a pick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class RewardSelectionIngredient : MonoBehaviour
    {
        /// <summary>
        /// Public because the panel's scroll tracker follows this image's GameObject.
        /// </summary>
        public Image background;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image checkMark;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI ingredientName;

        [SerializeField]
        private Sprite backgroundSelected;

        [SerializeField]
        private Sprite backgroundNotSelected;

        [SerializeField]
        private Color selectedTextColor;

        [SerializeField]
        private Color notSelectedTextColor;

        [SerializeField]
        private Button selectionButton;

        public Button SelectionButton => selectionButton;

        private Func<int, bool> onClick;

        private int id;

        private void Awake()
        {
            // Added once in Awake; Init later only replaces the callback it calls.
            this.selectionButton.onClick.AddListener(this.Click);
        }

        public void Init(int id, Func<int, bool> onClick)
        {
            this.onClick = onClick;
            this.id = id;
            ProductGroup productGroup = PizzaProductsManager.Me.GetProductGroup(id);
            // An unknown id leaves the icon and name from earlier use, though the row is still
            // reset to unselected.
            if (productGroup != null)
            {
                icon.sprite = productGroup.icon;
                ingredientName.text = Localization.Get(PizzaProductsManager.Me.GetProductNameLocalizationKey(id));
            }
            Set(selected: false);
        }

        public void Click()
        {
            // Before Init there is no callback and clicks change nothing.
            if (onClick != null)
            {
                Set(onClick(id));
            }
        }

        private void Set(bool selected)
        {
            background.sprite = (selected ? backgroundSelected : backgroundNotSelected);
            checkMark.enabled = selected;
            ingredientName.color = (selected ? selectedTextColor : notSelectedTextColor);
        }
    }
}
