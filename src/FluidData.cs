/*
 * Unity asset, created from the CS/FluidData menu, that stores one fluid's settings: an integer
 * id, a FluidType and ten float values for wave tiling, offsets and speeds, refraction, depth
 * transparency and shore fading.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="FluidData", menuName ="CS/FluidData", order =102)]
public class FluidData : ScriptableObject
{
    public int Id;

    public FluidType FluidType;
    
    public float SmallWavesTiling;
    public float LargeWavesTiling;
    public float OffsetSmallBigSmall;
    public float OffsetSmallBigSmallBig;
    public float SmallWavesSpeed;
    public float LargeWavesSpeed;
    public float Refraction;
    public float DepthTransparency;
    public float ShoreFade;
    public float ShoreTransparency;
}
