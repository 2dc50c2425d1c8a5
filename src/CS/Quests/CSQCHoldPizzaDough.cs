/*
 * Accepts a held PizzaDough only if it passes the optional recipe and volume filters, and each
 * filter applies only when its require flag is set.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldPizzaDough : CSQCHoldObjectBase
    {
        [SerializeField] private bool requireVolumeLevel;
        [SerializeField] private int requiredVolumeLevel;
        [SerializeField] private bool requireConcreteRecipe;
        [SerializeField] private int requiredRecipeID;

        protected override bool IsObjectCorrect(object targetObject)
        {
            var pizzaDough = targetObject as PizzaDough;

            // Example: with requireConcreteRecipe true and requiredRecipeID 3, a dough with
            // RecipeID 5 fails here whatever its volume.
            if (pizzaDough == null || (requireConcreteRecipe && pizzaDough.PizzaDoughStats.RecipeID != requiredRecipeID))
            {
                return false;
            }

            if (requireVolumeLevel && pizzaDough.VolumeLevel != requiredVolumeLevel)
            {
                return false;
            }

            return true;
        }
    }
}
