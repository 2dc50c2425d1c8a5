/*
 * Mixes a color from amounts of added colors. It stores milliliters per distinct color plus the
 * resulting blend, and both are serialized to JSON. AddColor adds to an entry with an equal color
 * or appends a new entry, then UpdateColor recomputes the blend as a milliliter-weighted average
 * of RGB with alpha forced to 1. Clear empties the entries and resets the color to white. The copy
 * constructor copies every entry into new objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Baking
{
    [System.Serializable]
    public class DyeableColorData
    {
        [JsonProperty]
        [JsonConverter(typeof(WanzyeeStudio.Json.ColorConverter))]
        private Color color;

        /// <summary>
        /// JsonIgnore keeps the value from being written twice; only the private field is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public Color Color { get => this.color; }

        [JsonProperty]
        private List<ColorData> colorMillilitersData = new List<ColorData> ();

        public DyeableColorData() { }
        
        public DyeableColorData(DyeableColorData other)
        {
            foreach (var otherColorData in other.colorMillilitersData)
            {
                // Entries are copied into new objects, so adding milliliters to one instance does
                // not affect the other.
                this.colorMillilitersData.Add(new ColorData(otherColorData));
            }

            this.color = other.color;
        }

        public void AddColor(Color color, float milliliters)
        {

            foreach (var colorData in this.colorMillilitersData)
            {
                // Merging means repeated additions of the same color build up one entry instead of
                // several.
                if(colorData.color == color)
                {
                    colorData.milliliters += milliliters;
                    this.UpdateColor();
                    return;
                }
            }

            this.colorMillilitersData.Add(new ColorData(color, milliliters));
            this.UpdateColor();
        }

        public void Clear()
        {
            this.colorMillilitersData.Clear();
            this.color = Color.white; 
        }

        private void UpdateColor()
        {
            float summaryMilliliters = 0;

            foreach (var colorData in this.colorMillilitersData)
                summaryMilliliters += colorData.milliliters;

            float red = 0f;
            float green = 0f;
            float blue = 0f;

            foreach (var colorData in this.colorMillilitersData)
            {
                var currentColorValue = colorData.color;
                // Each color is weighted by its share of the total. For example, 30 ml of red
                // (1,0,0) and 10 ml of blue (0,0,1) give ratios of 0.75 and 0.25, so the color
                // becomes (0.75, 0, 0.25, 1).
                var colorRatio = colorData.milliliters / summaryMilliliters;

                red += (currentColorValue.r * colorRatio);
                green += (currentColorValue.g * colorRatio);
                blue += (currentColorValue.b * colorRatio);
            }

            this.color.r = red;
            this.color.g = green;
            this.color.b = blue;
            this.color.a = 1f;
        }

        /// <summary>
        /// A per-color amount entry, serialized through its public fields.
        /// </summary>
        [System.Serializable]
        private class ColorData
        {
            [JsonConverter(typeof(WanzyeeStudio.Json.ColorConverter))]
            public Color color;
            public float milliliters;

            public ColorData() { }
            
            public ColorData(ColorData other)
            {
                this.color = other.color;
                this.milliliters = other.milliliters;
            }

            public ColorData(Color color, float milliliters)
            {
                this.color = color;
                this.milliliters = milliliters;
            }
        }
    }
}
