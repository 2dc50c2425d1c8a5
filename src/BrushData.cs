/*
 * Brush settings asset holding type, size, color and mask textures; the textures come either from
 * the single MaskTexture and MaskNormal fields or from a random entry of a serialized list.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleTix;

public class BrushData : ScriptableObject
{
    [SerializeField]
    private bool useTextureArray;

    [SerializeField]
    private List<TextureData> textureArray;

    [System.Serializable]
    private class TextureData
    {
        [SerializeField]
        private Texture2D maskTexture;

        [SerializeField]
        private Texture2D maskNormal;

        public Texture2D MaskTexture => maskTexture;
        public Texture2D MaskNormal => maskNormal;
    }

    public BrushType Type;
    public Texture2D MaskTexture;
    public Texture2D MaskNormal;
    [Range(0f, 100f)]
    public float MaskBrushSize;
    public Color BrushColor = Color.white;

    public void GetBrushTextures(out Texture2D maskTexture, out Texture2D maskNormal)
    {
        // With the array off, the public single textures are returned. Otherwise one TextureData
        // is picked by RandomElement, and the ?. lets a null pick yield null for both outputs.
        if (!useTextureArray)
        {
            maskTexture = MaskTexture;
            maskNormal = MaskNormal;
            return;
        }

        var textureData = textureArray.RandomElement();
        maskTexture = textureData?.MaskTexture;
        maskNormal = textureData?.MaskNormal;
    }
}
