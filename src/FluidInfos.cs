/*
 * Serializable fluid settings: mixture, cream, dressing and soup IDs, ratios for the last three,
 * and temperature and taste values.
 */
using UnityEngine;
using System;

[Serializable]
public class FluidInfos
{
    public int MixtureID;
    public int CreamID;
    public int DressingID;
    public int SoupID;

    public float CreamRatio;
    public float DressingRatio;
    public float SoupRatio;

    public float sinkWarmWaterTemperature;
    public float tasteContentValue;
    public float StartingFluidsTemperature;
}
