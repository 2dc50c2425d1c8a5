/*
 * Pairs a mask render texture with its normal-map render texture.
 */
using UnityEngine;

public class MaskData
{
    public RenderTexture Texture { get; set; }
    public RenderTexture Normal { get; set; }

    public MaskData(RenderTexture texture, RenderTexture normal)
    {
        Texture = texture;
        Normal = normal;
    }
}
