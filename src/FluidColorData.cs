/*
 * Tracks a fluid's colour as weighted entries that can be mixed, transferred and drained, and
 * serializes with Json.NET. EvaluateColor blends all entries into one colour, AddColor merges
 * matching entries, and AddColors moves a share of another instance's colours into this one while
 * reducing that source through SubtractAmount.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;
using WanzyeeStudio.Json;

[Serializable]
public class FluidColorData
{
    [Serializable]
    private class ColorData
    {
        public ColorData(){}
        public ColorData(Color color, float weight, float amount)
        {
            Color = color;
            Weight = weight;
            Amount = amount;
        }

        public ColorData(ColorData colorData)
        {
            Color = colorData.Color;
            Weight = colorData.Weight;
            Amount = colorData.Amount;
        }
        [JsonConverter(typeof(ColorConverter))]
        public Color Color;
        public float Weight;
        public float Amount;
    }

    public FluidColorData() {  }

    public FluidColorData(FluidColorData other)
    {
        OverallAmount = other.OverallAmount;
        other.colorEntries.ForEach(element => colorEntries.Add(new ColorData(element)));
    }

    [JsonProperty]
    private float overallAmount;
    public float OverallAmount
    {
        get => overallAmount;
        private set => overallAmount = value;
    }
    [JsonProperty]
    private List<ColorData> colorEntries = new List<ColorData>();

    public Color EvaluateColor()
    {
        // The first entry is the base colour and the others pull it toward their own colour by
        // their share of weight × amount. With red (1, 1) and blue (1, 3), blue's share is 3/4,
        // giving r 0.25 and b 0.75. Alpha stays the first entry's value, and an empty list gives
        // an all-zero colour.
        var mixedColor = colorEntries.Count > 0 ? colorEntries[0].Color : new Color();

        float weightSum = 0;
        foreach (var colorData in colorEntries)
        {
            weightSum += colorData.Weight * colorData.Amount;
        }

        for (int i = 1; i < colorEntries.Count; i++)
        {
            var percentOfColor = colorEntries[i].Weight * colorEntries[i].Amount / weightSum;

            mixedColor.r += (colorEntries[i].Color.r - colorEntries[0].Color.r) * percentOfColor;
            mixedColor.g += (colorEntries[i].Color.g - colorEntries[0].Color.g) * percentOfColor;
            mixedColor.b += (colorEntries[i].Color.b - colorEntries[0].Color.b) * percentOfColor;
        }

        return mixedColor;
    }

    public void AddColor(Color color, float weight, float amount)
    {
        OverallAmount += amount;

        for (int i = 0; i < colorEntries.Count; i++)
        {
            // Entries merge only on exact colour and weight equality. Anything else becomes a new
            // entry.
            if (colorEntries[i].Color == color && colorEntries[i].Weight == weight)
            {
                colorEntries[i].Amount += amount;
                return;
            }
        }

        colorEntries.Add(new ColorData(color, weight, amount));
    }

    public void AddColors(FluidColorData fluidColorData, float amount)
    {
        // The share taken is capped at 1, so asking for more than the source holds copies
        // everything and empties the source.
        var amountRate = Mathf.Clamp01(amount / fluidColorData.OverallAmount);

        foreach (var colorData in fluidColorData.colorEntries)
        {
            AddColor(colorData.Color, colorData.Weight, colorData.Amount * amountRate);
        }

        fluidColorData.SubtractAmount(amount);
    }

    public void SubtractAmount(float amount)
    {
        if (amount < 0f)
        {
            return;
        }

        // Removing the whole amount or more drops all entries. Negative amounts are ignored above.
        if (OverallAmount - amount <= 0)
        {
            OverallAmount = 0f;
            colorEntries.Clear();
            return;
        }

        // Each entry shrinks by the same fraction, so removing 25 of 100 keeps 75% of every
        // amount.
        var amountRate = amount / OverallAmount;

        foreach (var colorData in colorEntries)
        {
            var clampedAmount = amountRate;

            colorData.Amount -= colorData.Amount * clampedAmount;
        }

        OverallAmount -= amount;
    }

    public void Clear()
    {
        OverallAmount = 0;
        colorEntries.Clear();
    }
}
