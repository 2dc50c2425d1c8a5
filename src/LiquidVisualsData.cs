/*
 * Value pair that carries a color together with a FluidData asset.
 */
using UnityEngine;

public struct LiquidVisualsData
{
    public LiquidVisualsData(Color color, FluidData data)
    {
        Color = color;
        Data = data;
    }

    public Color Color;
    public FluidData Data;
}
