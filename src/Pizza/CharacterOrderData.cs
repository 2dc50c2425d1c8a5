/*
 * Serializable data types for pizza orders. The pair classes map product IDs, tiers, content IDs
 * and pizza sizes to per-entry settings, and NiceName gives each entry's label.
 * ProductWeightRequirementParams holds minimum and preferred weights for each pizza size.
 * PizzaOrder keeps one order's size, recipe IDs, ingredient IDs, reward, slices and elapsed time
 * as JSON-serialized private fields exposed read-only, and registers with the order time manager
 * when one exists. Its GetRequiredProducts overloads resolve the recipes through the pizza service
 * and split the ingredients into cheese and other product groups using the pizza product
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    [Serializable]
    public class IngredientWithPortion : SerializablePair<int, ProductWeightRequirementParams>
    {
        /// <summary>
        /// The label pairs the product ID with its localized name, looked up under the key product_
        /// followed by the ID.
        /// </summary>
        protected override string NiceName => $"{Key} | {Localization.Get($"product_{Key}")}";
    }
        
    [Serializable]
    public struct ProductWeightRequirementParams
    {
        [Header("Small Pizza")]
        [SerializeField]
        private float smallPizzaMinimumRequirement;
        [SerializeField]
        private float smallPizzaPreferredRequirement;
    
        [Header("Medium Pizza")]
        [SerializeField]
        private float mediumPizzaMinimumRequirement;
        [SerializeField]
        private float mediumPizzaPreferredRequirement;
    
        [Header("Big Pizza")]
        [SerializeField]
        private float bigPizzaMinimumRequirement;
        [SerializeField]
        private float bigPizzaPreferredRequirement;

        public float SmallPizzaMinimumRequirement => smallPizzaMinimumRequirement;
        public float SmallPizzaPreferredRequirement => smallPizzaPreferredRequirement;
        public float MediumPizzaMinimumRequirement => mediumPizzaMinimumRequirement;
        public float MediumPizzaPreferredRequirement => mediumPizzaPreferredRequirement;
        public float BigPizzaMinimumRequirement => bigPizzaMinimumRequirement;
        public float BigPizzaPreferredRequirement => bigPizzaPreferredRequirement;
        
        /// <summary>
        /// Both arrays are rebuilt on each access and ordered small, medium, big, so index 1 is
        /// always the medium value.
        /// </summary>
        public float[] MinimumRequirements => new []{ smallPizzaMinimumRequirement, mediumPizzaMinimumRequirement, bigPizzaMinimumRequirement};
        public float[] PreferredRequirements => new []{ smallPizzaPreferredRequirement, mediumPizzaPreferredRequirement, bigPizzaPreferredRequirement};
    }
    
    [Serializable] 
    public class PossibilityWeightPerTier : SerializablePair<int, float>
    {
        public PossibilityWeightPerTier(int k, float v) : base(k, v)
        {
        }

        protected override string NiceName => $"Tier: {key} | Wieght: {value}";
    }

    [Serializable]
    public class OrdersPerContent : SerializablePair<int, List<PizzaOrderTemplate>>
    {
        protected override string NiceName => $"Content: {Key}";
    }

    [Serializable]
    public class AwardPerPizzaSize : SerializablePair<PizzaSize, float>
    {
        public AwardPerPizzaSize(PizzaSize pizzaSize, float reward) : base(pizzaSize, reward)
        {
        }

        protected override string NiceName => Key.ToString();
    }
    
    [Serializable]
    public class PizzaOrder : IPhonePinnable
    {
        [JsonProperty]
        private int orderId;

        [JsonProperty]
        private int globalId;

        [JsonProperty]
        private PizzaSize size;

        [JsonProperty]
        private int doughRecipe;

        [JsonProperty]
        private bool noSauceAcceptable;

        [JsonProperty]
        private int sauceRecipe;

        [JsonProperty]
        private List<int> ingredients;

        [JsonProperty]
        private float reward;

        [JsonProperty]
        private int slices;

        [JsonProperty]
        private int timeFromStartInSeconds;

        public int OrderId => orderId;

        /// <summary>
        /// ID returns the same value as OrderId; LocID and GetLocID both build the localization key
        /// from it, e.g. 12 gives order_12.
        /// </summary>
        public int ID => orderId;

        public PizzaSize Size => size;

        public int DoughRecipe => doughRecipe;

        public bool NoSauceAcceptable => noSauceAcceptable;

        public int SauceRecipe => sauceRecipe;

        /// <summary>
        /// Returns a read-only view over the stored list, so callers can read the ingredients but
        /// not add or remove any.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> Ingredients => ingredients.AsReadOnly();

        public float Reward => reward;

        public int Slices => slices;

        public string LocID => "order_" + ID;

        public int GlobalId => globalId;

        public int TimeFromStartInSeconds
        {
            get => timeFromStartInSeconds;
            set => timeFromStartInSeconds = value;
        }

        public static string GetLocID(int orderID)
        {
            return "order_" + orderID;
        }

        /// <summary>
        /// Parameterless constructor for deserialization; it leaves ingredients unset and skips the
        /// time manager registration.
        /// </summary>
        public PizzaOrder()
        {
        }

        public void OverrideReward(float newReward)
        {
            reward = newReward;
        }

        public PizzaOrder(int orderId, int globalId, PizzaSize size, int dough, int sauce, List<int> ingredients,
            float reward, int slices, int timeFromStartInSeconds = 0)
        {
            this.orderId = orderId;
            this.globalId = globalId;
            this.size = size;
            this.doughRecipe = dough;
            // A sauce ID of -1 marks an order that accepts no sauce, and the -1 itself is still
            // stored as sauceRecipe.
            noSauceAcceptable = sauce == -1;
            this.sauceRecipe = sauce;
            // The list is copied, so later changes to the caller's list do not reach this order.
            this.ingredients = ingredients.ToList();
            this.reward = reward;
            this.slices = slices;
            this.timeFromStartInSeconds = timeFromStartInSeconds;
            // Registration happens only if a time manager instance exists at the moment of
            // construction.
            if (TemporalSingleton<PizzaOrderTimeManager>.Me != null)
            {
                TemporalSingleton<PizzaOrderTimeManager>.Me.RegisterPizzaOrder(this);
            }
        }

        public string Debug()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Order id: ").Append(orderId).AppendLine()
                .Append("Size: ").Append(size).AppendLine()
                .Append("Dough: ").Append(doughRecipe).AppendLine()
                .Append("Sauce: ").Append(sauceRecipe).AppendLine()
                .Append("Ingredients: ");
            // Each ingredient gets its own line, prefixed by its index in the list, e.g. "0: 5".
            for (int i = 0; i < ingredients.Count; i++)
            {
                sb.Append(i).Append(": ").Append(ingredients[i]).AppendLine();
            }

            sb.Append("Reward: ").Append(reward);
            return sb.ToString();
        }

        /// <summary>
        /// Counting overload: both dictionaries map a product group to how many ingredient entries
        /// fell into it.
        /// </summary>
        public void GetRequiredProducts(out PizzaRecipeBase dough, out PizzaRecipeBase sauce, out Dictionary<ProductGroup, int> cheese,
            out Dictionary<ProductGroup, int> otherIngredients)
        {

            // Without the pizza service or its recipes manager, both recipes come out null, but
            // the ingredient sorting below still runs.
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.RecipesManager != null)
            {
                dough = pizzaService.RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe, DoughRecipe);
                sauce = pizzaService.RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, SauceRecipe);
            }
            else
            {
                dough = null;
                sauce = null;
            }

            cheese = new Dictionary<ProductGroup, int>();
            otherIngredients = new Dictionary<ProductGroup, int>();
            foreach (int ingredient in Ingredients)
            {
                // Sorting happens once per pizza category named Cheese: an ingredient in that
                // category's IDs goes to cheese, any other to otherIngredients. With no Cheese
                // category neither dictionary gets entries, and with two such categories each
                // ingredient is counted twice.
                foreach (var category in Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza"))
                {
                    if (category.GroupName == "Cheese")
                    {
                        if (category.ProductsIDs.Contains(ingredient))
                        {
                            ProductGroup productGroup =
                                TemporalSingleton<ProductsManager>.Me.GetProductGroup(ingredient);
                            AddProductOccurrence(cheese, productGroup);
                        }
                        else
                        {
                            ProductGroup productGroup =
                                TemporalSingleton<ProductsManager>.Me.GetProductGroup(ingredient);
                            AddProductOccurrence(otherIngredients, productGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// List overload: it resolves groups against the supplied allProducts instead of the
        /// products manager and collects them in lists.
        /// </summary>
        public void GetRequiredProducts(List<ProductGroup> allProducts, out PizzaRecipeBase dough, out PizzaRecipeBase sauce,
            out List<ProductGroup> cheese,
            out List<ProductGroup> otherIngredients)
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.RecipesManager != null)
            {
                dough = pizzaService.RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe, DoughRecipe);
                sauce = pizzaService.RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, SauceRecipe);
            }
            else
            {
                dough = null;
                sauce = null;
            }

            cheese = new List<ProductGroup>();
            otherIngredients = new List<ProductGroup>();
            foreach (int ingredientID in Ingredients)
            {
                foreach (var category in Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza"))
                {
                    if (category.GroupName == "Cheese")
                    {
                        // FirstOrDefault gives null when allProducts has no group with this id,
                        // and that value is then handed to AddIfNotNull.
                        ProductGroup productGroup = allProducts.FirstOrDefault(g => g.id == ingredientID);
                        if (category.ProductsIDs.Contains(ingredientID))
                        {
                            cheese.AddIfNotNull(productGroup);
                        }
                        else
                        {
                            otherIngredients.AddIfNotNull(productGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first sighting of a group adds it with 1 and each later one adds 1, so an ingredient
        /// listed three times gives 3; null groups are ignored.
        /// </summary>
        private void AddProductOccurrence(Dictionary<ProductGroup, int> targetDictionary, ProductGroup productGroup)
        {
            if (productGroup != null && !targetDictionary.ContainsKey(productGroup))
            {
                targetDictionary.Add(productGroup, 1);
            }
            else if (productGroup != null && targetDictionary.ContainsKey(productGroup))
            {
                targetDictionary[productGroup] += 1;
            }
        }
    }
}
