/*
 * Builds dough and raw pizza objects and looks up their materials. GenerateDough computes dough
 * stats from ingredient quantities, or from a dough recipe's ingredients, and then instantiates
 * the prefab matching the dough type and volume level. GenerateRawPizza takes the stats and volume
 * level that GenerateDough sets on a dough and builds the matching pizza prefab and material. Each
 * prefab or material comes from an asset bundle, selected by a bundle type and a name or ID held
 * in a configuration cell.
 */
using UnityEngine;
using System.Collections.Generic;
using Pizza.Configuration;
using System;

namespace Pizza
{
    public class PizzaGenerator
    {
        /// <summary>
        /// GenerateRawPizza and GenerateDough read their asset tables from this field, while both
        /// material getters read the global pizza configuration instead.
        /// </summary>
        private PizzaGeneratorConfiguration currentPizzaGenerationConfiguration = null;

        public PizzaGenerator(PizzaGeneratorConfiguration pizzaGeneratorConfiguration)
        {
            currentPizzaGenerationConfiguration = pizzaGeneratorConfiguration;
        }

        public PizzaBase GenerateRawPizza(PizzaDough basedOn)
        {
            // Takes the first cell whose DoughType contains the dough's type and whose Volume
            // contains its volume level.
            PizzaAssetDataCell pizzaAssetDataCell = currentPizzaGenerationConfiguration.PizzaAssets.Find(x => x.DoughType.Contains(basedOn.PizzaDoughStats.DoughType) && x.Volume.Contains(basedOn.VolumeLevel));
            PizzaBase outPizza = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(pizzaAssetDataCell.AssetBundleType, pizzaAssetDataCell.ID.ToString())).GetComponent<PizzaBase>();
            // The lookup has two stages: first the material entry for the dough type, then the
            // item inside it whose volume equals the dough's volume level.
            PizzaMaterialAssetDataCell pizzaMaterialAssetData = currentPizzaGenerationConfiguration.PizzaMaterialData.Find(x => x.DoughType == basedOn.PizzaDoughStats.DoughType).PizzaMaterials.Find(x => x.volume == basedOn.VolumeLevel);
            outPizza.SetupDoughStats(basedOn.PizzaDoughStats);
            outPizza.SetupDoughMaterial(Game.AssetBundles.LoadAsset<Material>(pizzaMaterialAssetData.PizzaMaterialAssetBundleType, pizzaMaterialAssetData.PizzaMaterialName), basedOn.GetDoughColor());
            outPizza.VolumeLevel = basedOn.VolumeLevel;

            return outPizza;
        }

        /// <summary>
        /// Searches dough recipes only, and returns null when no recipe has this ID.
        /// </summary>
        public PizzaDough GenerateDough(int doughRecipeID, int volumeLevel, bool includeDangerousObject = false, bool showLog = false)
        {
            var recipe = Game.Configurations.Pizza.Recipes.GetRecipe(doughRecipeID, PizzaRecipeType.DoughRecipe);

            if (recipe != null)
            {
                return GenerateDough(recipe.GetIngredients(), volumeLevel, includeDangerousObject, showLog);
            }

            return null;
        }

        /// <summary>
        /// Returns null for volume level zero, for a missing configuration, or when no prefab
        /// loads. Otherwise it returns the instantiated PizzaDough with its stats and volume level
        /// set.
        /// </summary>
        public PizzaDough GenerateDough(Dictionary<int, float> ingredientsWithQuantity, int volumeLevel, bool includeDangerousObject = false, bool showLog = false)
        {
            PizzaDoughStats createdPizzaDoughStats;
            string log;
            PizzaDoughState doughState;

            if (volumeLevel == 0)
            {
                return null;
            }

            if (currentPizzaGenerationConfiguration == null)
            {
                Debug.LogError("PizzaGenerator has no setup configuration");
                return null;
            }

            // Stats come first because their DoughType selects the prefab below, and the log text
            // is printed only when showLog is set.
            PizzaHelpers.TryCreatePizzaDoughStats(ingredientsWithQuantity, out createdPizzaDoughStats, out log, out doughState, includeDangerousObject, true);

            PizzaAssetDataCell doughAssetDataCell = currentPizzaGenerationConfiguration.PizzaDoughAssets.Find(x => x.DoughType.Contains(createdPizzaDoughStats.DoughType) && x.Volume.Contains(volumeLevel));
            GameObject loadedDoughObject = null;
            // A missing cell throws when its fields are read, and a bundle load can fail. Both are
            // caught and logged here, which leaves loadedDoughObject null so the method returns
            // null.
            try
            {
                loadedDoughObject = Game.AssetBundles.LoadAsset<GameObject>(doughAssetDataCell.AssetBundleType, doughAssetDataCell.ID.ToString());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError(string.Format("Missing pizza dough with ID: {0}, from asset bundle: {1}", doughAssetDataCell?.ID, doughAssetDataCell?.AssetBundleType));
            }

            if (loadedDoughObject == null)
            {
                return null;
            }

            PizzaDough createdDough = UnityEngine.Object.Instantiate(loadedDoughObject).GetComponent<PizzaDough>();

            if (createdDough != null)
            {
                createdDough.SetPizzaDoughStats(createdPizzaDoughStats);
                createdDough.VolumeLevel = volumeLevel;
            }

            if (showLog)
            {
                Debug.Log(log);
            }

            return createdDough;
        }

        /// <summary>
        /// Returns a new Material copied from the bundle asset, so editing it leaves the loaded
        /// asset unchanged. Logs an error and returns null when no entry matches.
        /// </summary>
        public Material GetDoughMaterial(string doughType)
        {
            PizzaMaterialDataCell dough = Game.Configurations.Pizza.PizzaGenerator.PizzaMaterialData.Find(x => x.DoughType == doughType);
            PizzaMaterialDataCell pizza = Game.Configurations.Pizza.PizzaGenerator.PizzaMaterialData.Find(x => x.DoughType == doughType);

            if (dough == null && pizza == null)
            {
                Debug.LogError("Dough material not found, dough type: " + doughType);
                return null;
            }

            return new Material(Game.AssetBundles.LoadAsset<Material>(dough.DoughMaterialAssetBundleType, dough.DoughMaterialName));
        }

        /// <summary>
        /// Returns the loaded asset itself, not a copy. The null-conditional chain sends an unknown
        /// dough type into the same logged null result.
        /// </summary>
        public Material GetPizzaMaterial(string doughType, int volumeLevel)
        {
            PizzaMaterialAssetDataCell pizzaMaterialAssetData = Game.Configurations.Pizza.PizzaGenerator.PizzaMaterialData.Find(x => x.DoughType == doughType)?.PizzaMaterials.Find(x => x.volume == volumeLevel);

            if (pizzaMaterialAssetData == null)
            {
                Debug.LogError("Pizza material not found, dough type: " + doughType);
                return null;
            }

            return Game.AssetBundles.LoadAsset<Material>(pizzaMaterialAssetData.PizzaMaterialAssetBundleType, pizzaMaterialAssetData.PizzaMaterialName);
        }
    }
}
