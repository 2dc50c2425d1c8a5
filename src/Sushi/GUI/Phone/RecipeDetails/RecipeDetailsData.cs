/*
 * Builds the model for the recipe details screen from either a SushiRecipe or a SushiSet. For
 * composition recipes, the ingredients are the composition products. For other recipes,
 * type-specific base ingredients come first, then one row per required product, with the tempura
 * ingredients inserted once. Sets list each element as a clickable sub-recipe and carry no
 * instructions. Recipe-backed rows point back to this object as their parent, and nested details
 * keep the previous object in PreviousData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sushi.GUI.Phone.RecipeDetails
{
    public class RecipeDetailsData : IPhonePinnable
    {
        public int RecipeId { get; private set; }
        public string RecipeNameLocId { get; private set; }
        public UnityEngine.Sprite RecipeIcon { get; private set; }

        /// <summary>
        /// Read from the game service on every access instead of being stored at build time.
        /// </summary>
        public int RecipeLevel => Game.CurrentSushiGameService.Recipes.GetRecipeUpgradeLevel(RecipeId);
        public bool CanBeUpgraded { get; private set; }

        public float ScrollPosition { get; set; } = 1f;

        public RecipeDetailsData PreviousData { get; private set; }

        int IPhonePinnable.ID => RecipeId;
        public UnityEngine.Object SourceObject { get; private set; }

        public bool DisplayIngredientsTab { get; private set; }
        public bool DisplayInstructionsTab { get; private set; }

        public IReadOnlyList<IngredientListElementData> Ingredients { get; private set; }
        public IReadOnlyList<string> Instructions { get; private set; }

        public int PinnedRecipeActiveTab { get; set; }

        /// <summary>
        /// Compares only SourceObject, so two models built from the same recipe are equal even when
        /// their PreviousData differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is RecipeDetailsData other)
            {
                return SourceObject == other.SourceObject;
            }

            return false;
        }

        private static void AddIngredientsFromCompositionRecipe(SushiRecipe recipe,
            List<IngredientListElementData> targetList)
        {
            // Each key is a product id and each value a float amount, which FromSimpleProduct
            // truncates to int.
            foreach (KeyValuePair<int, float> ingredient in recipe.GetCompositionIngredients())
            {
                targetList.Add(IngredientListElementData.FromSimpleProduct(ingredient.Key, ingredient.Value));
            }
        }

        public static RecipeDetailsData FromSushiRecipe(SushiRecipe recipe, RecipeDetailsData previousData = null)
        {
            RecipeDetailsData data = new RecipeDetailsData();

            data.RecipeId = recipe.RecipeId;
            data.RecipeNameLocId = recipe.RecipeNameLocId;
            data.RecipeIcon = recipe.BigIcon;
            data.PreviousData = previousData;
            data.SourceObject = recipe;

            data.CanBeUpgraded = recipe.IsUpgradable;

            data.DisplayIngredientsTab = true;
            var ingredientsList = new List<IngredientListElementData>();

            // Composition recipes skip both the base ingredients and the required-product rows.
            if (recipe.RecipeType == SushiRecipe.Type.Composition)
            {
                AddIngredientsFromCompositionRecipe(recipe, ingredientsList);
            }
            else
            {
                AddRecipeBaseIngredients(data, recipe, ingredientsList);
                // Ensures the tempura ingredients are added at most once, right after the first
                // record that needs tempura and has no SourceRecipe. For records A (tempura, no
                // source) and B (tempura), the list reads: base rows, A, tempura rows, B.
                bool hasTempuraInIngredients = false;

                for (int i = 0; i < recipe.RequiredProducts.Count; i++)
                {
                    SushiRecipeProductRecord record = recipe.RequiredProducts[i];
                    ingredientsList.Add(CreateElementData(data, record));

                    // add tempura if needed and not added yet
                    if (!hasTempuraInIngredients &&
                        record.ProductData.TempuraRequired &&
                        record.SourceRecipe == null)
                    {
                        hasTempuraInIngredients = true;
                        AddTempuraIngredients(ingredientsList);
                    }
                }
            }

            data.Ingredients = ingredientsList;

            data.DisplayInstructionsTab = true;
            // A null description gives an empty array.
            data.Instructions = FromRecipeDescription(recipe.RecipeDescription);

            return data;
        }

        private static IngredientListElementData CreateElementData(RecipeDetailsData parentData,
            SushiRecipeProductRecord record)
        {
            // Records with a SourceRecipe become clickable sub-recipe rows; the others become
            // plain products whose count is scaled by mass.
            if (record.SourceRecipe != null)
            {
                return IngredientListElementData.FromSushiRecipe(record.SourceRecipe, record.RequiredCount, parentData);
            }
            else
            {
                return IngredientListElementData.FromSimpleProduct(record.ProductData.ProductId, record.RequiredCount);
            }
        }

        public static RecipeDetailsData FromSet(SushiSet set)
        {
            RecipeDetailsData data = new RecipeDetailsData();

            data.RecipeId = set.RecipeId;
            data.RecipeNameLocId = set.LocalizationId;
            data.RecipeIcon = set.BigIcon;
            // A set starts a new chain with no previous details.
            data.PreviousData = null;
            data.SourceObject = set;

            data.CanBeUpgraded = false;

            data.DisplayIngredientsTab = true;
            var setElements = new List<IngredientListElementData>(set.SushiSetElements.Count);
            for (int i = 0; i < set.SushiSetElements.Count; i++)
            {
                SushiSetElement element = set.SushiSetElements[i];
                // Passing data as the parent makes every set element clickable into its own recipe
                // details.
                setElements.Add(IngredientListElementData.FromSushiRecipe(element.RecipeId, element.ProductCount,
                    data));
            }

            data.Ingredients = setElements;
            data.DisplayInstructionsTab = false;
            data.Instructions = Array.Empty<string>();

            return data;
        }

        private static string[] FromRecipeDescription(RecipesComponentData.RecipeDescriptionBase rdb)
        {
            if (rdb == null)
            {
                return Array.Empty<string>();
            }

            // Generates the text of each component in order and drops blank or whitespace-only
            // lines.
            return rdb
                .GetComponents()
                .Select(x => x.Generate())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToArray();
        }

        private static void AddRecipeBaseIngredients(RecipeDetailsData parentData, SushiRecipe recipe,
            List<IngredientListElementData> ingredientsList)
        {
            // Recipe types other than Maki and Nigiri get no base ingredients.
            switch (recipe.RecipeType)
            {
                case SushiRecipe.Type.Maki:
                    AddMakiBaseProducts(parentData, recipe, ingredientsList);
                    break;
                case SushiRecipe.Type.Nigiri:
                    AddNigiriBaseProducts(parentData, recipe, ingredientsList);
                    break;
            }
        }

        private static void AddNigiriBaseProducts(RecipeDetailsData parentData, SushiRecipe recipe,
            List<IngredientListElementData> ingredientsList)
        {
            ingredientsList.Add(CreateRiceElement(parentData, NigiriStandHelpers.GetNigiriRiceAmount()));

            if (recipe.RequiresWasabi)
            {
                ingredientsList.Add(IngredientListElementData.FromSimpleProduct(6039,
                    Game.Configurations.Sushi.Nigiri.WasabiGramsPerOneNigiriDecoration));
            }
        }

        private static void AddMakiBaseProducts(RecipeDetailsData parentData, SushiRecipe recipe,
            List<IngredientListElementData> ingredientsList)
        {
            MakiSize makiSize = recipe.GetMakiSize();
            SushiConfiguration configSushi = Game.Configurations.Sushi;
            // When no maki data exists for this size, nothing is added.
            if (configSushi.SushiMaki.TryGetMakiData(makiSize, out var makiData))
            {
                RollingMatContent.ContentSizeType contentTypeForAmount = makiData.RollingMatContentType;

                // Half and Normal content types each add one unit of a different product; other
                // content types add neither.
                if (contentTypeForAmount == RollingMatContent.ContentSizeType.Half)
                {
                    ingredientsList.Add(IngredientListElementData.FromSimpleProduct(6057, 1));
                }
                else if (contentTypeForAmount == RollingMatContent.ContentSizeType.Normal)
                {
                    ingredientsList.Add(IngredientListElementData.FromSimpleProduct(6002, 1));
                }

                // Rice grams are the per-blob portion times the blob count, so 20 g and 3 blobs
                // give 60.
                int riceBlobCount = configSushi.SushiMaki.GetRiceBlobCountForContentType(contentTypeForAmount);
                int riceAmountInGram = configSushi.Rice.BlobOnNoriPortionQuantity;

                ingredientsList.Add(CreateRiceElement(parentData, riceAmountInGram * riceBlobCount));
            }
        }

        private static IngredientListElementData CreateRiceElement(RecipeDetailsData parentData, float amount)
        {
            // Mathf.RoundToInt rounds to the nearest integer and returns the even one at .5, so
            // 62.5 becomes 62.
            return IngredientListElementData.SeasonedCookedRice(Mathf.RoundToInt(amount), parentData);
        }

        private static void AddTempuraIngredients(List<IngredientListElementData> targetList)
        {
            // Adds the composition ingredients of the configured tempura recipe.
            AddIngredientsFromCompositionRecipe(Game.Configurations.Sushi.Tempura.ProperTempuraRecipe, targetList);
        }
    }
}
