namespace Pizza
{
    using System.Collections.Generic;
    using UnityEngine;
    using Newtonsoft.Json;

    /// <summary>
    /// Base for every pizza component.
    /// </summary>
    [System.Serializable]
    public class PizzaComponentStatsBase
    {
        /// <summary>
        /// Expected ingredients (recipe ID is the key) and value
        /// </summary>
        [JsonProperty]
        protected Dictionary<int, float> ingredients;

        /// <summary>
        /// The recipe identifier.
        /// </summary>
        [JsonProperty]
        protected int recipeID;

        /// <summary>
        /// Gets the recipe identifier.
        /// </summary>
        /// <value>
        /// The recipe identifier.
        /// </value>
        [JsonIgnore]
        public int RecipeID => recipeID;

        /// <summary>
        /// The this component is dangerous to eat.
        /// </summary>
        [JsonProperty]
        protected bool isDangerous;

        /// <summary>
        /// Gets a value indicating whether [this component is dangerous to eat].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [this component is dangerous to eat]; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool IsDangerous => isDangerous;

        /// <summary>
        /// The localization key for the ingredients.
        /// </summary>
        [JsonIgnore]
        public virtual string LocalizationKey { get; }

        /// <summary>
        /// Gets the ingredients.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<int, float> Ingredients => this.ingredients;

        /// <summary>
        /// Initializes a new instance of the <see cref="PizzaComponentStatsBase"/> class.
        /// </summary>
        public PizzaComponentStatsBase() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PizzaComponentStatsBase"/> class.
        /// </summary>
        /// <param name="inputIngredients">The expected ingredients.</param>
        /// <param name="recipeID">The recipe identifier.</param>
        /// <param name="dangerous">if set to <c>true</c> is the pizza component full of dangerous ingredients.</param>
        public PizzaComponentStatsBase(Dictionary<int, float> inputIngredients, int recipeID, bool dangerous)
        {
            // A fresh dictionary is always created, so the stats never hold the caller's
            // dictionary and a null input yields no ingredients.
            this.ingredients = new Dictionary<int, float>();
            this.isDangerous = dangerous;
            this.recipeID = recipeID;

            if (inputIngredients != null)
            {
                foreach (KeyValuePair<int, float> ingredient in inputIngredients)
                {
                    // Duplicate keys go through SafeAdd rather than Add.
                    ingredients.SafeAdd(ingredient.Key, ingredient.Value);
                }
            }
        }

        /// <summary>
        /// Determines whether this component can change color.
        /// </summary>
        /// <returns><c>true</c> if this component is able to change color; otherwise, <c>false</c>.</returns>
        public virtual bool CanChangeColor()
        {
            return true;
        }

        /// <summary>
        /// Gets the associated color to this pizza component. Evaluated from add color weight.
        /// </summary>
        /// <returns>The evaluated color to this pizza component.</returns>
        public virtual Color GetColor()
        {
            // Colour is a weighted mean of each ingredient's group colour, weighted by
            // addColorWeight times amount; e.g. red weight 1 and blue weight 3 give (0.25, 0,
            // 0.75).
            float firstPart = 0;
            float secondPart = 0;
            float thirdPart = 0;
            float add = 0;

            foreach (KeyValuePair<int, float> pair in this.ingredients)
            {
                ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pair.Key);

                // Key 4009 uses fixed white with alpha 20/255 instead of its group colour; only
                // the rgb channels enter the mean.
                Color tempColor = (pair.Key == 4009) ? new Color(1f, 1f, 1f, 20f / 255f) : productGroup.stats.color;

                float value = productGroup.stats.addColorWeight * pair.Value;
                firstPart += tempColor.r * value;
                secondPart += tempColor.g * value;
                thirdPart += tempColor.b * value;
                add += value;
            }

            // Alpha of the result is always 1, since only rgb are averaged.
            return new Color(firstPart / add, secondPart / add, thirdPart / add);
        }
    }
}
