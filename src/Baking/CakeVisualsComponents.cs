/*
 * Drives the material on the cake's dough renderer from the cake's ingredients and bake points.
 * Initialize creates a default dough material copy with a random texture offset and subscribes to
 * the cake's bake-point and volume events. AfterInitialized and volume changes look up a
 * recipe-dedicated material and UVs. That material is used once the minimum bake points are
 * reached; until then the dough material found from ingredient stats is used. Each update ends by
 * recolouring for under- or over-baking, and the texture offset is saved and restored through the
 * nested save class.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    public class CakeVisualsComponents : CakeComponent
    {
        [SerializeField]
        private MeshRenderer cakeMeshRenderer = null;

        private Material predefinedMaterial = null;
        /// <summary>
        /// Set when the recipe material is applied so it is applied only once, and cleared by
        /// UpdateStandardMaterials. While set, it also blocks texture offset updates.
        /// </summary>
        private bool isPredefinedMaterialSet = false;
        private Vector2[] predefinedUVs = null;

        private const string TEXTURE_OFFSET_NAME = "_MainTex";

        /// <summary>
        /// Kept and saved even while the predefined material is shown and the offset is not
        /// applied.
        /// </summary>
        private Vector2 genericMaterialTextureOffset = Vector2.zero;

        /// <summary>
        /// Both property names are read from configuration on every access.
        /// </summary>
        private string ColorPropertyName
        {
            get { return Game.Configurations.Baking.DoughVisuals.DoughMaterialColorPropertyName; }
        }

        private string GlossinessPropertyName
        {
            get { return Game.Configurations.Baking.DoughVisuals.DoughMaterialGlossinessPropertyName; }
        }

        /// <summary>
        /// The events are only subscribed when an owner exists, but the renderer is prepared either
        /// way.
        /// </summary>
        public override void Initialize(Cake cake)
        {
            base.Initialize(cake);

            if(OwnerCake != null)
            {
                OwnerCake.BakePointsChanged     += HandleOnCakeBakePointsChanged;
                OwnerCake.MillilitersVolumeChanged += HandleOnCakeMillilitersVolumeChanged;
            }

            PrepareRenderersState();
        }

        /// <summary>
        /// Colour is applied last because changing or copying the material would overwrite the
        /// colour property.
        /// </summary>
        public override void AfterInitialized(Cake cake)
        {
            FindPredefinedMaterial();   
            if(!TryUpdatePredefinedMaterial())
            {
                UpdateStandardMaterials();
            }
            UpdateMaterialColor();
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            if(OwnerCake != null)
            {
                OwnerCake.BakePointsChanged     -= HandleOnCakeBakePointsChanged;
                OwnerCake.MillilitersVolumeChanged -= HandleOnCakeMillilitersVolumeChanged;
            }
        }

        /// <summary>
        /// Always stores the offset, which is what gets saved, but applies it only while no
        /// predefined material is set.
        /// </summary>
        public void SetGenericMaterialTextureOffset(Vector2 genericMaterialTextureOffset)
        {
            this.genericMaterialTextureOffset = genericMaterialTextureOffset;
            UpdateGenericMaterialTextureOffset();
        }
        
        protected override CakeComponentSave CreateSaveInstance()
        {
            return new CakeVisualsComponentSave(genericMaterialTextureOffset);
        }

        private void PrepareRenderersState()
        {
            // An empty stats list selects the default dough material. The copy keeps later
            // property edits off the configured asset.
            cakeMeshRenderer.sharedMaterial = new Material(Game.Configurations.Baking.DoughVisuals.FindDoughMaterial(new List<BakingProductStats>()));
            SetGenericMaterialTextureOffset(new Vector2(UnityEngine.Random.value, UnityEngine.Random.value));
            UpdateGenericMaterialTextureOffset();
        }

        private void ChangeMaterial(Material mat, List<BakingProductStats> stats)
        {
            cakeMeshRenderer.sharedMaterial = new Material(mat);
            UpdateMaterialValues(mat, stats);
        }

        /// <summary>
        /// Copies every property of the given material onto the current copy, then overrides
        /// glossiness from the stats and reapplies the offset.
        /// </summary>
        private void UpdateMaterialValues(Material material, List<BakingProductStats> stats)
        {
            float glossiness = Game.Configurations.Baking.DoughVisuals.EvaluateDoughMaterialGlossiness(stats);

            cakeMeshRenderer.sharedMaterial.CopyPropertiesFromMaterial(material);
            cakeMeshRenderer.sharedMaterial.SetFloat(GlossinessPropertyName, glossiness);
            UpdateGenericMaterialTextureOffset();
        }

        /// <summary>
        /// The recipe id is worked out from the cake's current contents. The material and UVs may
        /// each be null when the recipe has none.
        /// </summary>
        private void FindPredefinedMaterial()
        {
            int recipeItemId = Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes(OwnerCake);
            predefinedMaterial = Game.Configurations.Baking.Recipes.GetRecipeDedicatedMaterial(recipeItemId, OwnerCake.id);
            predefinedUVs = Game.Configurations.Baking.Recipes.GetRecipeDedicatedMeshUVs(recipeItemId, OwnerCake.id);
        }

        /// <summary>
        /// Returns true whenever the bake threshold is reached and a recipe material exists, even
        /// if it was already applied earlier and nothing changes now.
        /// </summary>
        private bool TryUpdatePredefinedMaterial()
        {
            bool found = false;

            if(OwnerCake.MinBakePointsReached && predefinedMaterial != null)
            {
                if(!isPredefinedMaterialSet)
                {
                    isPredefinedMaterialSet = true;
                    ChangeMaterial(predefinedMaterial, BakingProductStats.GetBakingProductStats(CollectCakeDoughIngredients()));

                    if(predefinedUVs != null)
                    {
                        MeshFilter meshFilter = cakeMeshRenderer.GetComponent<MeshFilter>();
                        if(meshFilter != null)
                        {
                            // Replaces the UVs on the filter's mesh. Unity requires the array
                            // length to match the mesh's vertex count.
                            meshFilter.mesh.uv = predefinedUVs;
                        }
                    }
                } 
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Reuses the existing material copy instead of creating a new one, and clears the flag so
        /// the generic offset applies again.
        /// </summary>
        private void UpdateStandardMaterials()
        {
            List<BakingProductStats> stats = BakingProductStats.GetBakingProductStats(CollectCakeDoughIngredients());
            Material mat = Game.Configurations.Baking.DoughVisuals.FindDoughMaterial(stats);
            isPredefinedMaterialSet = false;
            UpdateMaterialValues(mat, stats);
        }

        /// <summary>
        /// Worked example: minimum 100 and a percentage of 0.5 give a lowest point of 50. An
        /// optimal of 200 gives a range of 150. At 125 bake points the underbaked factor is 0.5. At
        /// 200 it reaches 1, switching to the overbaked branch, and with a maximum of 300 the
        /// overbaked factor is 0 there and 0.5 at 250.
        /// </summary>
        private void UpdateMaterialColor()
        {
            if(OwnerCake == null)
            {
                return;
            }

            Color goalColor = DoughStats.CalculateColorValue(BakingProductStats.GetBakingProductStats(CollectCakeDoughIngredients()));
            float minBakePoints = OwnerCake.BakingParameters.MinimumBakePoints;
            float optimalBakePoints = OwnerCake.BakingParameters.OptimalBakePoints;
            float maxBakePoints = OwnerCake.BakingParameters.MaximumBakePoints;
            float underbakedBlendingLowestBakePoints = minBakePoints * Game.Configurations.Baking.DoughVisuals.UnderbakedMinimumBakePointsPercentage;
            float underbakedBlendingBakePointsRange = optimalBakePoints - underbakedBlendingLowestBakePoints;
            float underbakedBlendFactor = (OwnerCake.BakePoints - underbakedBlendingLowestBakePoints) / underbakedBlendingBakePointsRange;
            float overbakedBlendFactor = (OwnerCake.BakePoints - optimalBakePoints) / (maxBakePoints - optimalBakePoints);

            // A zero range at exactly that bake point gives 0/0, which is NaN and is treated as
            // fully underbaked.
            if(Single.IsNaN(underbakedBlendingLowestBakePoints) || underbakedBlendFactor < 1f)
            {
                underbakedBlendFactor = Single.IsNaN(underbakedBlendFactor) ? 0 : underbakedBlendFactor;
                cakeMeshRenderer.sharedMaterial.SetColor(ColorPropertyName, GetUnderbakedColor(goalColor, Mathf.Clamp01(underbakedBlendFactor)));
            }
            else
            {
                // When maximum equals optimal and the cake sits exactly there, the factor is NaN
                // and the colour is left unchanged.
                if(!Single.IsNaN(overbakedBlendFactor))
                {
                    cakeMeshRenderer.sharedMaterial.SetColor(ColorPropertyName, GetOverbakedColor(goalColor, Mathf.Clamp01(overbakedBlendFactor)));
                }
            }
        }

        /// <summary>
        /// Only saturation is changed, and it is capped at the original so it never rises. Example:
        /// saturation 0.8 with a 0.25 decrease gives a lowest value of 0.6, and a curve value of
        /// 0.5 gives 0.7.
        /// </summary>
        private Color GetUnderbakedColor(Color originalColor, float blendParameter)
        {
            Color.RGBToHSV(originalColor, out float hue, out float saturation, out float value);

            float satBlendValue = Game.Configurations.Baking.DoughVisuals.UnderbakedToOptimalSaturationBlendCurve.Evaluate(blendParameter);
            float lowestSaturation = (1 - Game.Configurations.Baking.DoughVisuals.UnderbakedColorSaturationPercentageDecrease) * saturation;
            float highestSaturation = saturation;
            saturation = Mathf.Min(Mathf.Lerp(lowestSaturation, highestSaturation, satBlendValue), saturation);

            return Color.HSVToRGB(hue, saturation, value);
        }

        /// <summary>
        /// The start colour is the underbaked colour at blend 1, which the curve then moves toward
        /// the configured overbaked colour.
        /// </summary>
        private Color GetOverbakedColor(Color originalColor, float blendParameter)
        {
            //get optimal color
            Color optimalBlendTargetColor = GetUnderbakedColor(originalColor, 1f);

            Color overbakedBlendTargetColor = Game.Configurations.Baking.DoughVisuals.OverbakedColor;

            //blend optimal with overbaked
            float colorBlendValue = Game.Configurations.Baking.DoughVisuals.OptimalToOverbakedColorBlendCurve.Evaluate(blendParameter);
            return Color.Lerp(optimalBlendTargetColor, overbakedBlendTargetColor, colorBlendValue);
        }

        /// <summary>
        /// Sums milliliters per ingredient id across all dough layers. For example, layers {3:100}
        /// and {3:50, 7:20} give {3:150, 7:20}.
        /// </summary>
        private Dictionary<int, float> CollectCakeDoughIngredients()
        {
            Dictionary<int, float> result = new Dictionary<int, float>();
            foreach(CakeDoughLayer doughLayer in OwnerCake.Layers.FindLayersTopDown<CakeDoughLayer>())
            {
                foreach(var ingredient in doughLayer.IngredientsMillilitersVolumes)
                {
                    if(!result.ContainsKey(ingredient.Key))
                    {
                        result.Add(ingredient.Key, ingredient.Value);
                    }
                    else
                    {
                        result[ingredient.Key] += ingredient.Value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only bake points changed, so the recipe is not looked up again and there is no fallback
        /// to the standard material.
        /// </summary>
        private void HandleOnCakeBakePointsChanged()
        {
            TryUpdatePredefinedMaterial();
            UpdateMaterialColor();
        }

        /// <summary>
        /// A volume change can change which recipe matches, so the full lookup path from
        /// AfterInitialized runs again.
        /// </summary>
        private void HandleOnCakeMillilitersVolumeChanged()
        {
            FindPredefinedMaterial();
            if(!TryUpdatePredefinedMaterial())
            {
                UpdateStandardMaterials();
            }
            UpdateMaterialColor();
        }

        /// <summary>
        /// Leaves the predefined material's offset as it came.
        /// </summary>
        private void UpdateGenericMaterialTextureOffset()
        {
            if(isPredefinedMaterialSet)
            {
                return;
            }

            cakeMeshRenderer.sharedMaterial.SetTextureOffset(TEXTURE_OFFSET_NAME, genericMaterialTextureOffset);
        }

        /// <summary>
        /// Holds only the texture offset; ApplySaveData passes it back to the cake's visuals
        /// component, if the cake has one.
        /// </summary>
        [Serializable]
        private class CakeVisualsComponentSave : CakeComponentSave
        {
            [JsonProperty]
            private Vector2 genericMaterialTextureOffset;

            /// <summary>
            /// The parameterless constructor is used when a save is deserialized; the JsonProperty
            /// attribute makes the private field part of the save.
            /// </summary>
            public CakeVisualsComponentSave()
            {}

            public CakeVisualsComponentSave(Vector2 genericMaterialTextureOffset)
            {
                this.genericMaterialTextureOffset = genericMaterialTextureOffset;
            }

            public override void ApplySaveData(Cake cake)
            {
                cake.GetCakeComponent<CakeVisualsComponents>()?.SetGenericMaterialTextureOffset(genericMaterialTextureOffset);
            }
        }
    }
}
