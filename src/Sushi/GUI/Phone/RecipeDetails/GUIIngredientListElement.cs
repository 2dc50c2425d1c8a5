/*
 * Renders one ingredient row from an IngredientListElementData. SetData fills the icon, name and
 * quantity display, shows the arrow and picks the button preset from IsClickable. Clicks go to the
 * data's OnClick. SetPinnedView shares the isPinnedView flag with SetData, which reads it when it
 * decides on the arrow.
 */
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.RecipeDetails
{
    public class GUIIngredientListElement : MonoBehaviour
    {
        [SerializeField] private ExtendableButton extendableButton;
        [SerializeField] private Image icon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI ingredientName;
        [SerializeField] private TMP_Text quantityText;
        [SerializeField] private Image amountIcon;
        [SerializeField] private GameObject arrowIcon;

        [SerializeField] private System.Collections.Generic.List<Sprite> amountSprites;

        [SerializeField] private LayoutGroup layoutGroup;
        [SerializeField] private LayoutElement layoutElement;

        private bool isPinnedView;

        public IngredientListElementData Data { get; private set; }

        private void Awake()
        {
            extendableButton.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// When the player is not using a joystick, this row is deselected every frame after it
        /// gets selected, so a selection stays only under joystick control.
        /// </summary>
        private void LateUpdate()
        {
            if (!Game.Input.JoystickControl &&
                EventSystem.current.currentSelectedGameObject == gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private void OnClick()
        {
            Data.OnClick();
        }

        public void SetData(IngredientListElementData data)
        {
            Data = data;
            ingredientName.text = data.locId;
            icon.sprite = data.icon;
            // Three display cases. A sprite index of 0 or more shows the count, plus the sprite
            // when the index fits in amountSprites: with 3 sprites, index 2 shows one and index 5
            // shows text only. Otherwise, a quantity type with a positive amount shows the
            // formatted string. Otherwise both are hidden.
            if (data.amountSpriteIdx >= 0)
            {
                quantityText.text = data.amount.ToString();
                quantityText.gameObject.SetActive(true);

                if (data.amountSpriteIdx < amountSprites.Count)
                {
                    amountIcon.sprite = amountSprites[data.amountSpriteIdx];
                    amountIcon.gameObject.SetActive(true);
                }
                else
                {
                    amountIcon.gameObject.SetActive(false);
                }
            }
            else if (data.quantityType != ProductQuantityType.None && data.HasAmount)
            {
                quantityText.text = data.AmountString;
                quantityText.gameObject.SetActive(true);
                amountIcon.gameObject.SetActive(false);
            }
            else
            {
                quantityText.gameObject.SetActive(false);
                amountIcon.gameObject.SetActive(false);
            }

            // in pinned view, clicking this element has no meaning, do not show the arrow icon
            arrowIcon.gameObject.SetActive(!isPinnedView && data.IsClickable);
            // Preset 0 is used for clickable rows and preset 1 for the rest.
            extendableButton.SetPreset(data.IsClickable ? 0 : 1, true);

            // Rebuilds the layout for the new content before the layout components are turned off.
            UIUtils.RebuildAndDisable(layoutGroup, layoutElement);
        }

        public void SetPinnedView(bool value)
        {
            isPinnedView = value;

            // in pinned view, there is no reason for this element to selectable (gamepad unnecessary)
            UnityEngine.UI.Navigation nav = extendableButton.navigation;
            // Mode.None removes the row from gamepad navigation; otherwise it navigates
            // vertically.
            nav.mode = value ? UnityEngine.UI.Navigation.Mode.None : UnityEngine.UI.Navigation.Mode.Vertical;
            extendableButton.navigation = nav;

            // also, hide the arrow icon
            if (isPinnedView)
            {
                // Turning pinned view off does not bring the arrow back; the next SetData does.
                arrowIcon.SetActive(false);
            }
        }
    }
}
