/*
 * Extends the shared pizza component stats with a dough type and a dough state, from which the
 * spoiled and proper-dough flags come. JSON serialization skips those flags, and the constructor
 * passes the spoiled flag for its state to the base.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaDoughStats : PizzaComponentStatsBase
    {
        public string DoughType { get; set; }
        public PizzaDoughState DoughState { get; set; }

        [JsonIgnore]
        public bool DoughIsSpoiled => IsSpoiled(DoughState);

        [JsonIgnore]
        public bool IsPizzaDough => IsProperPizzaDough(DoughState);

        [JsonIgnore]
        public override string LocalizationKey => "pizzaDough_" + (RecipeID != -1 ? RecipeID.ToString() : DoughType);

        public PizzaDoughStats()
        {

        }

        public PizzaDoughStats(Dictionary<int, float> inputIngredients, PizzaDoughState state = PizzaDoughState.Perfect, int recipeID = -1) : base(inputIngredients, recipeID, IsSpoiled(state))
        {
            this.DoughState = state;
        }

        public override bool CanChangeColor()
        {
            // Colour can change unless material data for this DoughType exists and blocks it.
            var materialData = Game.Configurations.Pizza.PizzaGenerator.PizzaMaterialData.Find(x => x.DoughType == this.DoughType);
            return materialData == null || !materialData.IsChangeColorBlocked;
        }

        private static bool IsSpoiled(PizzaDoughState state)
        {
            return state == PizzaDoughState.Spoiled;
        }

        private static bool IsProperPizzaDough(PizzaDoughState state)
        {
            return state != PizzaDoughState.Uncalculated;
        }
    }
}
