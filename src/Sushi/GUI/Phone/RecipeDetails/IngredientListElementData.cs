/*
 * Holds the data for one ingredient row and builds it through static factories from a product id,
 * a recipe or the rice configuration. The first constructor makes a plain product row with a
 * quantity type and no sprite. The second makes a recipe-backed row with a sprite index and a
 * parent. Only rows that have both a recipe and a parent are clickable, and a click opens a nested
 * details view built from that recipe.
 */
using System;
using UnityEngine;

namespace Sushi.GUI.Phone.RecipeDetails
{
    public class IngredientListElementData
    {
        /// <summary>
        /// These indices select from GUIIngredientListElement.amountSprites. AMOUNT_NO_SPRITE sends
        /// SetData to the quantity-type branch instead.
        /// </summary>
        public const int AMOUNT_NO_SPRITE = -1;
        public const int AMOUNT_SASHIMI_SPRITE = 0;
        public const int AMOUNT_NIGIRI_SPRITE = 1;
        public const int AMOUNT_MAKI_SPRITE = 2;
        public const int AMOUNT_OTHER_SPRITE = 3;

        public Sprite icon;
        public string locId;
        public int amount;
        public ProductQuantityType quantityType;
        public int amountSpriteIdx;
        public SushiRecipe recipe;
        public RecipeDetailsData parentData;

        /// <summary>
        /// Both are needed: a row built with a null parent stays non-clickable even when it has a
        /// recipe.
        /// </summary>
        public bool IsClickable => recipe != null && parentData != null;
        public bool HasAmount => amount > 0;
        public string AmountString =>
            PresentationUtils.ProductQuantityToString(amount, quantityType);

        public IngredientListElementData(UnityEngine.Sprite icon, string locId, int amount,
            ProductQuantityType quantityType)
        {
            this.amountSpriteIdx = AMOUNT_NO_SPRITE;
            this.parentData = null;
            this.recipe = null;

            this.icon = icon;
            this.locId = locId;
            this.amount = amount;
            this.quantityType = quantityType;
        }

        public IngredientListElementData(SushiRecipe recipe, UnityEngine.Sprite icon, string locId, int amount,
            int amountSprite, RecipeDetailsData parentData)
        {
            // Recipe-backed rows never use AmountString. Combined with AMOUNT_NO_SPRITE, as in
            // SeasonedCookedRice, SetData hides the amount entirely.
            this.quantityType = ProductQuantityType.None;

            this.recipe = recipe;
            this.icon = icon;
            this.locId = locId;
            this.amount = amount;
            this.amountSpriteIdx = amountSprite;
            this.parentData = parentData;
        }

        public void OnClick()
        {
            if (!IsClickable)
            {
                return;
            }

            // The new details record parentData as its PreviousData.
            RecipeDetailsView.Show(RecipeDetailsData.FromSushiRecipe(recipe, parentData));
        }

        /// <summary>
        /// The float amount is truncated toward zero, so 2.7 becomes 2.
        /// </summary>
        public static IngredientListElementData FromSimpleProduct(int id, float amount)
        {
            var product = Game.Configurations.Common.Products.GetProductByID(id);
            return new IngredientListElementData(product.icon, product.NameLocId, (int)amount, product.QuantityType);
        }

        public static IngredientListElementData FromSimpleProduct(int id, int count)
        {
            var product = Game.Configurations.Common.Products.GetProductByID(id);
            // The count is scaled by the product's recipe mass before truncation. A mass of 15 and
            // a count of 3 give 45.
            var amount = SushiRecipe.GetRecipeProductMass(id) * count;
            return new IngredientListElementData(product.icon, product.NameLocId, (int)amount, product.QuantityType);
        }

        public static IngredientListElementData FromSushiRecipe(int id, int count, RecipeDetailsData parentData)
        {
            var recipe = Game.Configurations.Sushi.Recipes.GetSushiRecipe(id);
            return FromSushiRecipe(recipe, count, parentData);
        }

        public static IngredientListElementData FromSushiRecipe(SushiRecipe recipe, int count,
            RecipeDetailsData parentData)
        {
            int spriteIdx = IngredientListElementData.AMOUNT_NO_SPRITE;
            // Recipe types outside these four cases keep AMOUNT_NO_SPRITE.
            switch (recipe.RecipeType)
            {
                case SushiRecipe.Type.Maki:
                    spriteIdx = AMOUNT_MAKI_SPRITE;
                    break;

                case SushiRecipe.Type.Nigiri:
                    spriteIdx = AMOUNT_NIGIRI_SPRITE;
                    break;

                case SushiRecipe.Type.Sashimi:
                    spriteIdx = AMOUNT_SASHIMI_SPRITE;
                    break;
                case SushiRecipe.Type.Addon:
                    spriteIdx = AMOUNT_OTHER_SPRITE;
                    break;
            }

            return new IngredientListElementData(recipe, recipe.SmallIcon, recipe.RecipeNameLocId,
                count, spriteIdx, parentData);
        }

        public static IngredientListElementData SeasonedCookedRice(int amount, RecipeDetailsData parentData)
        {
            var recipe = Game.Configurations.Sushi.Rice.ProperRiceRecipe;
            return new IngredientListElementData(recipe, recipe.SmallIcon, recipe.RecipeNameLocId, amount,
                AMOUNT_NO_SPRITE, parentData);
        }
    }
}
