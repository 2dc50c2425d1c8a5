/*
 * Per-tool cream state layered on a shared CreamDataDefinition: the mixed dye color, which is
 * serialized with Json.NET, and a runtime material instance tinted to that color. The definition
 * and the material are ignored by JSON. After loading, SetupData must supply the definition again
 * before any material or color call uses it. Color changes create the material from the line
 * material on first use and push the mixed color into its color property.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Baking.Cream
{
    public sealed class CreamDataDefinitionInstance
    {
        [JsonProperty] private DyeableColorData dyeableColorData;
        [JsonIgnore] private Material creamDataMaterial;
        [JsonIgnore] private CreamDataDefinition creamDataDefinition;

        /// <summary>
        /// Starting amount of white, also used as the amount of the reset color.
        /// </summary>
        private const float InitialColorMilliliters = 5f;

        [JsonIgnore] public DyeableColorData DyeableColorData => dyeableColorData;
        [JsonIgnore] public Material CreamDataMaterial => creamDataMaterial ??= null;
        [JsonIgnore] public CreamDataDefinition CreamDataDefinition => creamDataDefinition;

        public CreamDataDefinitionInstance(CreamDataDefinition data)
        {
            creamDataDefinition = data;
            dyeableColorData = new DyeableColorData();
            // A new instance starts as 5 ml of white.
            dyeableColorData.AddColor(Color.white, InitialColorMilliliters);
        }

        public CreamDataDefinitionInstance SetupData(CreamDataDefinition data)
        {
            creamDataDefinition = data;
            return this;
        }

        public void AddColor(Color color, float milliliters)
        {
            if (CreamDataMaterial == null)
                InitializeMaterial();

            dyeableColorData.AddColor(color, milliliters);
            CreamDataMaterial.SetColor(CreamDataDefinition.CreamMaterialColorPropertyName, dyeableColorData.Color);
        }

        public void ResetColor(Color toColor)
        {
            if (CreamDataMaterial == null)
                InitializeMaterial();

            // Clearing first and then adding the color at 5 ml makes the result exactly that
            // color.
            dyeableColorData.Clear();
            AddColor(toColor, InitialColorMilliliters);
        }

        public void InitializeMaterial()
        {
            if (CreamDataMaterial == null)
                CreateCreamMaterial<LineCreamComponent>();
        }

        /// <summary>
        /// Returns null without a definition. Otherwise it instantiates a copy of the chosen
        /// material so tinting never alters the shared asset, and stores the copy as the current
        /// material.
        /// </summary>
        public Material CreateCreamMaterial<T>() where T : BaseCreamComponent
        {
            if (CreamDataDefinition == null)
                return null;

            Material material = null;
            if (typeof(T) == typeof(LineCreamComponent))
                material = CreamDataDefinition.LineCreamMaterial;
            else if (typeof(T) == typeof(ShapeCreamComponent))
                material = CreamDataDefinition.ShapeCreamMaterial;

            creamDataMaterial = Object.Instantiate(material);
            creamDataMaterial.SetColor(CreamDataDefinition.CreamMaterialColorPropertyName, DyeableColorData.Color);
            return creamDataMaterial;
        }
    }
}
