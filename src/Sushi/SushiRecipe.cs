/*
 * Configures one dish: its id, type, localized name, icons, base product and required products,
 * with a composition definition for the Composition type. The type controls which fields apply and
 * whether the recipe can be upgraded. GetCompositionIngredients expands a composition into plain
 * ingredients, repeatedly replacing nested compositions and grouped products with their base
 * entries. AppendRecipeRequiredProducts gathers every product id the recipe needs, recursing into
 * source recipes and the tempura recipe.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;

namespace Sushi
{
    [CreateAssetMenu(fileName = "SushiRecipe", menuName = "Sushi/Recipes/Sushi Recipe")]
    public class SushiRecipe : ScriptableObject
    {
        public enum Type
        {
            Maki,
            Nigiri,
            Sashimi,
            Addon,
            Composition,
        }

        public string RecipeName => Localization.Get(recipeName);
        public string RecipeNameLocId => recipeName;
        public int RecipeId => recipeId;
        public Rarity RecipeRarity => recipeRarity;
        public int BaseProductId => baseProductData.ProductId;
        public Type RecipeType => type;
        /// <summary>
        /// If the reference is empty, the generic dish icon from the recipe configuration is used
        /// instead of loading an asset.
        /// </summary>
        public Sprite SmallIcon => smallIconAssetReference.IsEmpty ? Game.Configurations.Sushi.Recipes.GenericDishIcon : smallIconAssetReference.LoadAsset<Sprite>();
        public Sprite BigIcon => bigIconAssetReference.IsEmpty ? Game.Configurations.Sushi.Recipes.GenericDishIcon : bigIconAssetReference.LoadAsset<Sprite>();
        public RecipesComponentData.RecipeDescriptionBase RecipeDescription => recipeDescription;
        public SushiRecipeProductData BaseProductData => baseProductData;
        public IReadOnlyList<SushiRecipeProductRecord> RequiredProducts => requiredProducts;
        public bool RequiresWasabi => requiresWasabi;
        /// <summary>
        /// Only Maki, Nigiri and Sashimi can be upgraded. The base product counts as required only
        /// for Addon and Sashimi.
        /// </summary>
        public bool IsUpgradable => type == Type.Maki || type == Type.Nigiri || type == Type.Sashimi;
        public bool IsBaseProductRelevant => type == Type.Addon || type == Type.Sashimi;

        [Header("Common")]
        [SerializeField]
        private int recipeId;
        [SerializeField]
        private Type type;
        [SerializeField]
        private string recipeName;
        [SerializeField]
        private Rarity recipeRarity;
        [SerializeField, FormerlySerializedAs("iconAssetReference")]
        private AssetBundles.AssetBundleAssetReference smallIconAssetReference;
        [SerializeField]
        private AssetBundles.AssetBundleAssetReference bigIconAssetReference;
        [SerializeField]
        private RecipesComponentData.RecipeDescriptionBase recipeDescription;

        [Header("Maki, Sashimi, Addon")]
        [Tooltip("For Maki this is id of base roll prefab. For others main product, e.g. fish for sashimi or soy sauce for addon.")]
        [SerializeField]
        private SushiRecipeProductData baseProductData;

        [Header("Maki, Nigiri")]
        [SerializeField]
        private List<SushiRecipeProductRecord> requiredProducts;

        [Header("Nigiri")]
        [SerializeField]
        private bool requiresWasabi;

        [Header("Composition")]
        [SerializeField]
        private IngredientCompositionDefinition ingredientComposition;

        /// <summary>
        /// Checks the base product first, then each required product.
        /// </summary>
        public bool HasTempura()
        {
            if (BaseProductData.TempuraRequired)
            {
                return true;
            }

            for (int i = 0; i < RequiredProducts.Count; i++)
            {
                if (RequiredProducts[i].ProductData.TempuraRequired)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks only at required products: the recipe needs thermal processing if any of their
        /// thermal entries requires a value above zero.
        /// </summary>
        public bool HasThermalProcessing()
        {
            for (int i = 0; i < RequiredProducts.Count; i++)
            {
                if (RequiredProducts[i].ProductData.SpecificThermalDataCollection.Any(x => x.RequiredValue > 0))
                {
                    return true;
                }
            }

            return false;
        }

        public SushiAddonType GetAddonType()
        {
            if (type != Type.Addon)
                return SushiAddonType.Unknown;

            return Game.Configurations.Sushi.Recipes.GetAddonType(BaseProductId);
        }

        public MakiSize GetMakiSize()
        {
            return Game.Configurations.Sushi.SushiMaki.GetMakiSizeByProductId(BaseProductId);
        }

        /// <summary>
        /// Starts from the base quantities of the composition's ingredients and expands them in
        /// place. Assumes ingredientComposition is set.
        /// </summary>
        public Dictionary<int, float> GetCompositionIngredients()
        {
            Dictionary<int, float> result = ingredientComposition.GetBaseIngredientQuantities();

            ReplaceCompositionsWithBaseIngredients(result);

            return result;
        }

        private static void ReplaceCompositionsWithBaseIngredients(Dictionary<int, float> ingredientQuantities)
        {
            Sushi.Configuration.SushiRecipesConfiguration ingredientsCompositionsConfiguration = Game.Configurations.Sushi.Recipes;
            // Works through a queue of ids rather than recursion, so ids added by an expansion are
            // examined in turn until none remain.
            Queue<int> idsToEvaluate = new Queue<int>(ingredientQuantities.Keys);

            while (idsToEvaluate.Count > 0)
            {
                int ingredientId = idsToEvaluate.Dequeue();

                if (ingredientsCompositionsConfiguration.TryGetCompositionDefinition(ingredientId, out IngredientCompositionDefinition nestedDefinition))
                {
                    // A nested composition is removed, and the base quantities of its own
                    // ingredients are merged into the map.
                    ingredientQuantities.Remove(ingredientId);

                    foreach (KeyValuePair<int, float> nestedIngredient in nestedDefinition.GetBaseIngredientQuantities())
                    {
                        // An added id is queued only when AddFloat returns true.
                        if (ingredientQuantities.AddFloat(nestedIngredient.Key, nestedIngredient.Value))
                        {
                            idsToEvaluate.Enqueue(nestedIngredient.Key);
                        }
                    }
                }
                else if (ProductGroupHelpers.TryGetBaseProduct(ingredientId, out int baseProduct) && ingredientId != baseProduct)
                {
                    // A product whose group has a different base product has its quantity moved
                    // onto that base, and the base is queued so it can be expanded further.
                    ingredientQuantities.AddFloat(baseProduct, ingredientQuantities[ingredientId]);
                    ingredientQuantities.Remove(ingredientId);
                    idsToEvaluate.Enqueue(baseProduct);
                }
            }
        }

        public void AppendRecipeRequiredProducts(List<int> result)
        {
            // For Composition recipes, only key ingredients are collected; secondary ingredients
            // and requiredProducts are not.
            if (RecipeType == Type.Composition)
            {
                if (ingredientComposition != null)
                {
                    var recipeIngredients = ingredientComposition.KeyIngredients;
                    for (int i = 0; i < recipeIngredients.Count; i++)
                    {
                        var ingredient = recipeIngredients[i];
                        result.AddDistinct(ingredient.IngredientId);
                    }
                }
                return;
            }

            for (int i = 0; i < requiredProducts.Count; i++)
            {
                var productRecord = requiredProducts[i];
                result.AddDistinct(productRecord.ProductData.ProductId);

                // Products made by another recipe also contribute that recipe's requirements,
                // recursively.
                if (productRecord.SourceRecipe != null)
                {
                    productRecord.SourceRecipe.AppendRecipeRequiredProducts(result);
                }

                // Any product that needs tempura adds the requirements of the configured tempura
                // recipe.
                if (productRecord.ProductData.TempuraRequired)
                {
                    Game.Configurations.Sushi.Tempura.ProperTempuraRecipe.AppendRecipeRequiredProducts(result);
                }
            }

            if (IsBaseProductRelevant)
            {
                result.AddDistinct(BaseProductId);
            }
        }

        /// <summary>
        /// Prefers the jar piece quantity for cut products, then the product group's stats
        /// quantity, and returns 0 when neither is found.
        /// </summary>
        public static float GetRecipeProductMass(int productId)
        {
            if (Game.Configurations.Sushi.SushiCutProducts.TryGetJarProductPieceQuantity(productId, out float pieceMass))
                return pieceMass;

            var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
            if (productGroup != null)
                return productGroup.stats.quantity;

            return 0f;
        }
    }
}
