/*
 * Row data for the recipe list, replaced rather than changed when the level moves; all members
 * except level and colors read through to the recipe.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha
{
    public struct RecipeListItemData
    {
        public SushiRecipe Recipe { get; }
        public int RecipeLevel { get; }
        public RecipeColorBlock Colors { get; }
        public string NameLocId => Recipe.RecipeNameLocId;
        public Sprite Icon => Recipe.SmallIcon;
        /// <summary>
        /// A level of 0 or below counts as locked.
        /// </summary>
        public bool IsUnlocked => RecipeLevel > 0;
        public Rarity Rarity => Recipe.RecipeRarity;

        public RecipeListItemData(SushiRecipe recipe, int upgradeLevel, RecipeColorBlock colors)
        {
            Recipe = recipe;
            RecipeLevel = upgradeLevel;
            Colors = colors;
        }
    }
}
