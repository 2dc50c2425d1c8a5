/*
 * Shows one ingredient as a toggle row in the recipe filter list. SetData fills the icon, the name
 * key, the id and a striped background, and each click flips the selection. Every SetSelected call
 * updates the button preset and raises OnSelectedChanged, even when the value does not change.
 * That includes the unselected reset in Awake and any call from outside.
 */
namespace Sushi.GUI.Phone
{
    using System;
    using CS.GUI;
    using UnityEngine;
    using UnityEngine.UI;

    public class FiltersIngredientButton : MonoBehaviour
    {
        public event Action<FiltersIngredientButton> OnSelectedChanged;

        [SerializeField]
        private ExtendableButton button;

        [SerializeField]
        private Image ingredientImage;

        [Header("Background")]
        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private Color evenBackgroundColor;

        [SerializeField]
        private Color oddBackgroundColor;
        
        [Header("Text")]
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI ingredientName;

        public AutoLocalizedTextMeshProUGUI IngredientName => ingredientName;

        /// <summary>
        /// Stays -1 until SetData assigns a product group id.
        /// </summary>
        public int IngredientID { get; private set; } = -1;

        public bool IsSelected { get; private set; }

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
            SetSelected(false, true);
        }

        private void OnClick()
        {
            SetSelected(!IsSelected, false);
        }

        public void SetData(ProductGroup productGroup, bool isEven)
        {
            ingredientImage.sprite = productGroup.icon;
            // The text gets a key built from the id, e.g. id 12 gives "product_12".
            ingredientName.text = "product_" + productGroup.id;
            IngredientID = productGroup.id;
            backgroundImage.color = isEven ? evenBackgroundColor : oddBackgroundColor;
        }

        public void SetSelected(bool value, bool instant)
        {
            IsSelected = value;
            button.SetPreset(value ? 1 : 0, instant);
            OnSelectedChanged?.Invoke(this);
        }
    }
}
