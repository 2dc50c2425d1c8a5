/*
 * Holds an Image's material and local scale as saved before outlining.
 */
using UnityEngine;

public struct UIOutlineCachedData
{
    public Material Material;
    public Vector3 Scale;

    public UIOutlineCachedData(Material material, Vector3 scale)
    {
        Material = material;
        Scale = scale;
    }
}
