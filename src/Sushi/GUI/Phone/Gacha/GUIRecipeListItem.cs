/*
 * Shows one row of the recipe list scroll view. ApplyValues fills the icon, name and stars from a
 * RecipeListItemData and switches between the unlocked and locked looks, and clicks reach the
 * callback from Init only for unlocked rows. Locked rows show a lock icon and flat colors.
 * Unlocked rows show stars, an info icon and an overlay, colored from the rarity's
 * RecipeColorBlock.
 */
using System;
using CS.GUI;
using DSV.Defaults;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Phone.Gacha
{
    [AddComponentMenu("Gacha Recipe List Item")]
    public class GUIRecipeListItem : DSVItem<RecipeListItemData>
    {
        [SerializeField] private float overlayAlpha = 0.15f;
        [SerializeField] private float lockedIconMaskValue = 0.99f;
        [SerializeField] private ExtendableButton button;
        [SerializeField] private Image mainBackground;
        [SerializeField] private Image backgroundBorder;
        [SerializeField] private AutoLocalizedTextMeshProUGUI recipeName;
        [SerializeField] private Image recipeIcon;
        [SerializeField] private Image lockIcon;
        [SerializeField] private Image infoIcon;
        [SerializeField] private SushiRecipesStars stars;
        [SerializeField] private Image iconBackground;
        [SerializeField] private ExtendableSelectableColorTransition textColorTransition;
        [SerializeField] private ExtendableSelectableColorTransition textBackgroundColorTransition;
        [SerializeField] private ImageColorOverlayEffect iconOverlayEffect;
        [SerializeField] private Image overlayImage;

        /// <summary>
        /// Set by RecipeListView when the factory creates this item; until then the
        /// null-conditional call ignores clicks.
        /// </summary>
        private Action<RecipeListItemData> onRecipeItemClicked;

        public void Init(Action<RecipeListItemData> onRecipeItemClicked)
        {
            this.onRecipeItemClicked = onRecipeItemClicked;    
        }

        protected override void Awake()
        {
            base.Awake();

            button.onClick.AddListener(OnButtonClicked);
        }

        /// <summary>
        /// RecipeListView also calls this directly for the gamepad accept button, so the unlocked
        /// check covers both the click and the gamepad path.
        /// </summary>
        public void OnButtonClicked()
        {
            if (Data.IsUnlocked)
            {
                onRecipeItemClicked?.Invoke(Data);
            }
        }

        protected override void ApplyValues(int index, RecipeListItemData data)
        {
            recipeIcon.sprite = data.Icon;
            recipeName.text = data.NameLocId;
            stars.SetAmount(data.RecipeLevel);
            SetupColors(data.Colors, data.IsUnlocked);

            infoIcon.enabled = data.IsUnlocked;
            lockIcon.enabled = !data.IsUnlocked;
            overlayImage.enabled = data.IsUnlocked;
            stars.gameObject.SetActive(data.IsUnlocked);

            button.SetPresetAnimated(data.IsUnlocked ? 0 : 1);
        }

        /// <summary>
        /// Maps the six colors differently per state. Unlocked rows use A for the background and
        /// normal text, B for the border, icon backdrop and highlighted text, and C and E for the
        /// text backdrop. Locked rows swap A and B, tint the icon with D and the lock with C, and
        /// use F and B in every text state, so hovering and pressing show no change.
        /// </summary>
        private void SetupColors(RecipeColorBlock colors, bool isUnlocked)
        {
            var textColors = textColorTransition.Colors;
            var textBackgroundColors = textBackgroundColorTransition.Colors;

            // A null block, as when no rarity entry matched, leaves every color as it was.
            if (colors == null)
            {
                return;
            }

            // colorE at overlayAlpha; the pressed colors below reuse this alpha as their blend
            // factor.
            overlayImage.color = colors.colorE.With(a: overlayAlpha);

            if (isUnlocked)
            {
                iconOverlayEffect.Value = 0;
                iconBackground.color = colors.colorB;
                mainBackground.color = colors.colorA;
                backgroundBorder.color = colors.colorB;

                textColors.normalColor = colors.colorA;
                textColors.highlightedColor = colors.colorB;
                // Pressed text is the highlight moved toward the overlay color by the overlay's
                // alpha and then made opaque: with alpha 0.15 it is 85% highlight and 15% colorE.
                textColors.pressedColor = Color.Lerp(
                    textColors.highlightedColor,
                    overlayImage.color,
                    overlayImage.color.a).With(a: 1);
                textColors.disabledColor = textColors.normalColor;

                textBackgroundColors.normalColor = colors.colorC;
                textBackgroundColors.highlightedColor = colors.colorE;
                textBackgroundColors.pressedColor = Color.Lerp(
                    textBackgroundColors.highlightedColor,
                    overlayImage.color,
                    overlayImage.color.a).With(a: 1);
                textBackgroundColors.disabledColor = colors.colorE;
            }
            else
            {
                iconOverlayEffect.Value = lockedIconMaskValue;
                recipeIcon.color = colors.colorD;
                iconBackground.color = colors.colorA;
                mainBackground.color = colors.colorB;
                backgroundBorder.color = colors.colorA;
                lockIcon.color = colors.colorC;

                textColors.normalColor = colors.colorF;
                textColors.highlightedColor = colors.colorF;
                textColors.pressedColor = colors.colorF;
                textColors.disabledColor = colors.colorF;

                textBackgroundColors.normalColor = colors.colorB;
                textBackgroundColors.highlightedColor = colors.colorB;
                textBackgroundColors.pressedColor = colors.colorB;
                textBackgroundColors.disabledColor = colors.colorB;
            }
            
            // The edited color sets take effect only through these calls.
            textColorTransition.SetColors(textColors, false);
            textBackgroundColorTransition.SetColors(textBackgroundColors, false);
        }
    }
}
