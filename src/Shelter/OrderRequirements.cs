/*
 * Holds one special order's randomly rolled requirement: its type, duration in days, and
 * type-specific data such as a recipe id, product ids, or a radiation threshold and direction.
 * Reroll picks a type from the caller's allowed list and a duration of 1 to 3 days, then fills
 * only that type's fields. Fields for other types keep their previous values. Debug helpers turn
 * the current requirement into readable text. Save and ApplySave copy every field, including the
 * products list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanleTix;
using UnityEngine;

namespace Shelter
{
    public class OrderRequirements
    {
        public enum RequirementType
        {
            Recipe,
            Product,
            Radiation,
            Vegetarian
        }

        private const int MIN_DURATION = 1;
        private const int MAX_DURATION = 3;

        /// <summary>
        /// Bounds for the radiation roll. The maximum is exclusive in the int Random.Range call, so
        /// thresholds land in 12..17.
        /// </summary>
        private const int MIN_RAD_LEVEL = 12;
        private const int MAX_RAD_LEVEL = 18;

        private const int MIN_PROD_COUNT = 1;
        private const int MAX_PROD_COUNT = 1;

        private RequirementType type;
        private int daysDuration;

        private int recipeId;

        private readonly List<int> products = new List<int>();

        private int radiationLevel;
        private bool radiationBelow;

        /// <summary>
        /// Product id excluded from product rolls. Nothing in this class rolls it; it is only set
        /// from a save.
        /// </summary>
        private int requiredSpice;

        public RequirementType Type => type;
        public int DaysDuration => daysDuration;

        public int RecipeId => recipeId;
        public IReadOnlyList<int> ProductIds => products;

        public int RadiationLevel => radiationLevel;
        public bool RadiationBelow => radiationBelow;

        public int RequiredSpice => requiredSpice;

        /// <summary>
        /// A duration of zero or less is treated as never expiring. Reroll itself always picks 1 to
        /// 3.
        /// </summary>
        public bool HasInfiniteDuration => daysDuration <= 0;

        public static readonly RequirementType[] AVAILABLE_TYPES =
            (RequirementType[])Enum.GetValues(typeof(RequirementType));

        public void Reroll(IReadOnlyList<RequirementType> availableTypes,
            IReadOnlyList<int> availableRecipes, IReadOnlyList<int> availableProducts)
        {
            // An empty type list leaves every field as it was.
            if (availableTypes.Count == 0)
            {
                Debug.LogError("Couldn't perform reroll due to invalid parameters!");
                return;
            }

            type = availableTypes[UnityEngine.Random.Range(0, availableTypes.Count)];
            // The +1 makes MAX_DURATION inclusive for the int overload, giving 1, 2 or 3 days.
            daysDuration = UnityEngine.Random.Range(MIN_DURATION, MAX_DURATION + 1);

            switch (Type)
            {
                case RequirementType.Recipe:
                    RerollRecipe(availableRecipes);
                    break;
                case RequirementType.Product:
                    RerollProducts(availableProducts);
                    break;
                case RequirementType.Radiation:
                    RerollRadiation();
                    break;
                // Vegetarian needs no extra data. Stale recipe, product or radiation values from
                // earlier rolls remain but are not relevant to this type.
                case RequirementType.Vegetarian: break;
                default: break;
            }
        }

        private void RerollRadiation()
        {
            radiationLevel = UnityEngine.Random.Range(MIN_RAD_LEVEL, MAX_RAD_LEVEL);
            // A roughly even chance between requiring radiation below the threshold and above it.
            radiationBelow = UnityEngine.Random.value > 0.5f;
        }

        private void RerollProducts(IReadOnlyList<int> availableProducts)
        {
            // Counts distinct candidates other than requiredSpice. This guarantees the sampling
            // loop below can find enough unique ids and terminates.
            int eligibleCount = availableProducts.Where(x => x != requiredSpice).Distinct().Count();
            if (eligibleCount < MIN_PROD_COUNT)
            {
                Debug.LogError("Insufficient available products count!");
                return;
            }

            // With MIN and MAX both 1, the int Range call gets equal bounds and yields 1, so
            // exactly one product is picked.
            int productsCount = UnityEngine.Random.Range(MIN_PROD_COUNT, Mathf.Min(MAX_PROD_COUNT, eligibleCount));
            products.Clear();
            // Rejection sampling: random picks are retried until enough distinct ids that are not
            // the spice are collected.
            while (products.Count != productsCount)
            {
                int productId = availableProducts[UnityEngine.Random.Range(0, availableProducts.Count)];
                if (!products.Contains(productId) && productId != requiredSpice)
                    products.Add(productId);
            }
        }

        private void RerollRecipe(IReadOnlyList<int> availableRecipes)
        {
            if (availableRecipes.Count == 0)
            {
                Debug.LogError("No available recipes!");
                return;
            }

            recipeId = availableRecipes[UnityEngine.Random.Range(0, availableRecipes.Count)];
        }

        public string DebugGetRequirementTypeName() => Type.ToString();

        public string DebugGetRequirementDetails()
        {
            switch (type)
            {
                case RequirementType.Vegetarian:
                    return string.Empty;
                case RequirementType.Radiation:
                    // The int threshold is formatted with two decimals, so below 14 shows as
                    // "<14.00".
                    return (RadiationBelow ? "<" : ">") + RadiationLevel.ToString("0.00");
                case RequirementType.Product:
                    return string.Join(", ", ProductIds.Select(x => Localization.Get(TemporalSingleton<ProductsManager>.Me.GetProductGroup(x))));
                case RequirementType.Recipe:
                    return Localization.Get(
                        TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(RecipeId)
                    );
                default:
                    return "Unknown";
            }
        }

        public void ApplySave(Save save)
        {
            type = save.type;
            daysDuration = save.daysDuration;
            recipeId = save.recipeId;
            radiationLevel = save.radiationLevel;
            radiationBelow = save.radiationBelow;
            requiredSpice = save.requiredSpice;
            products.Clear();
            // Copies the saved ids into the existing list instead of adopting the saved list
            // instance.
            products.AddRange(save.products);
        }

        public Save CreateSave()
        {
            return new Save(type, daysDuration, recipeId, radiationLevel, radiationBelow, requiredSpice, products);
        }

        [Serializable]
        public class Save
        {
            public RequirementType type;
            public int daysDuration;
            public int recipeId;
            public List<int> products;
            public int radiationLevel;
            public bool radiationBelow;
            public int requiredSpice;

            [JsonConstructor]
            private Save()
            {
            }

            public Save(RequirementType type, int daysDuration, int recipeId, int radiationLevel, bool radiationBelow, int requiredSpice, IReadOnlyList<int> products)
            {
                this.type = type;
                this.daysDuration = daysDuration;
                this.recipeId = recipeId;
                this.radiationLevel = radiationLevel;
                this.radiationBelow = radiationBelow;
                this.requiredSpice = requiredSpice;
                // Takes a copy so that later rerolls, which clear and refill products, do not
                // alter this save.
                this.products = new List<int>(products);
            }
        }
    }
}
