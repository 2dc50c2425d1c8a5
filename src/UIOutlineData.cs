/*
 * Settings copied into the outline material. Scale also multiplies the image's local scale, so 1.1
 * enlarges it by a tenth.
 */
using UnityEngine;

public struct UIOutlineData
{
    public Color OutlineColor;
    public float Scale;
    public float Thickness;
    public float Blur;
    public float Intensity;

    public UIOutlineData(Color outlineColor, float scale, float thickness, float blur, float intensity)
    {
        OutlineColor = outlineColor;
        Scale = scale;
        Thickness = thickness;
        Blur = blur;
        Intensity = intensity;
    }
}
