/*
 * Maps a recipe id to the materials for its pizza sauce stages. Both material methods find the one
 * PizzaSauceResourcesData entry whose RecipeID matches. They then load materials from that entry's
 * asset bundle path through Game.AssetBundles, using the four per-stage asset names. One method
 * returns all four stages; the other loads a single stage chosen by index. Each gives null when no
 * entry matches.
 */
namespace Configuration
{
    using System.Collections.Generic;
    using System.Linq;
    using Pizza;
    using UnityEngine;

    /// <summary>
    /// Pizza sauce resources configuration class.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(PizzaSauceResourcesConfigurationNode))]
    public class PizzaSauceResourcesConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<PizzaSauceResourcesData> PizzaSauceResourcesDataCollection
        {
            get;
            private set;
        }

        public Material[] GetPizzaSauceMaterialsByRecipeID(int recipeID) 
        {
            // SingleOrDefault throws when two entries share a recipe id, so ids in the collection
            // must be unique; no match gives null.
            var resourcesData = this.PizzaSauceResourcesDataCollection.SingleOrDefault(value => value.RecipeID == recipeID);

            if(resourcesData != null)
            {
                // All four assets are loaded on every call; this class keeps no cache.
                Material materialOfStageOne = Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageOne);
                Material materialOfStageTwo = Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageTwo);
                Material materialOfStageThree = Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageThree);
                Material materialOfStageFour = Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageFour);

                // Array index 0 holds stage one, so positions line up with the stageIndex values 0
                // to 3 of GetPizzaSauceMaterialByRecipeID.
                return new Material[] { materialOfStageOne, materialOfStageTwo, materialOfStageThree, materialOfStageFour };
            }

            return null;
        }

        public Material GetPizzaSauceMaterialByRecipeID(int recipeID, int stageIndex) 
        {
            var resourcesData = this.GetPizzaSauceResourcesDataByRecipeID(recipeID);

            if (resourcesData != null)
            {
                // Only indices 0 to 3 load a material; any other index, like a missing recipe,
                // ends at the null return.
                switch(stageIndex)
                {
                    case 0:
                        {
                            return Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageOne);
                        }

                    case 1:
                        {
                            return Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageTwo);
                        }

                    case 2:
                        {
                            return Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageThree);
                        }

                    case 3:
                        {
                            return Game.AssetBundles.LoadAsset<Material>(resourcesData.AssetBundlePath, resourcesData.AssetBundleMaterialStageFour);
                        }
                }
            }

            return null;
        }

        public PizzaSauceResourcesData GetPizzaSauceResourcesDataByRecipeID(int recipeID)
        {
            var resourcesData = this.PizzaSauceResourcesDataCollection.SingleOrDefault(value => value.RecipeID == recipeID);

            return resourcesData;
        }
    }
}
