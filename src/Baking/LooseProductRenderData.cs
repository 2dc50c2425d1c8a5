/*
 * Reads color, metallic and glossiness values and textures from a reference material using
 * configurable shader property names, and copies them into a target material. Each Set method
 * writes one aspect. The albedo, normal and metallic textures all reuse a single offset and scale,
 * read from the property named by scaleOffsetTexturePropertyName, which defaults to the main
 * texture.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class LooseProductRenderData
    {
        /// <summary>
        /// Hidden in the inspector and written only by UpdateNiceName. For example, a display name
        /// of "Cream" with an ID of 3 gives "Cream | 3".
        /// </summary>
        [SerializeField][HideInInspector]
        private string inspectorName;
        [SerializeField]
        private string displayName;
        [SerializeField]
        private int id;

        [SerializeField]
        private string colorPropertyName = "_Color";
        [SerializeField]
        private string mainTexPropertyName = "_MainTex";
        [SerializeField]
        private string normalMapPropertyName = "_BumpMap";
        [SerializeField]
        private string metallicMapPropertyName = "_MetallicGlossMap";
        [SerializeField]
        private string metallicValuePropertyName = "_Metallic";
        [SerializeField]
        private string glossinessValuePropertyName = "_Glossiness";
        [SerializeField]
        private string scaleOffsetTexturePropertyName = "_MainTex";

        [SerializeField]
        private Material renderPropertiesMaterial;

        public int ID => id;
        public Material RenderPropertiesMaterial => renderPropertiesMaterial;

        public void UpdateNiceName()
        {
            inspectorName = $"{displayName} | {id}";
        }

        /// <summary>
        /// The parameter shadows the field of the same name. The parameter names the property set
        /// on the target material, while the field names the property GetColor reads from
        /// renderPropertiesMaterial.
        /// </summary>
        public void SetColorInMaterial(Material material, string colorPropertyName)
        {
            material.SetColor(colorPropertyName, GetColor());
        }

        public void SetAlbedoInMaterial(Material material, string albedoTextureName)
        {
            material.SetTexture(albedoTextureName, GetAlbedoTexture());
            material.SetTextureOffset(albedoTextureName, GetTexturesOffset());
            material.SetTextureScale(albedoTextureName, GetTexturesScale());
        }

        public void SetNormalInMaterial(Material material, string normalTextureName)
        {
            material.SetTexture(normalTextureName, GetNormalTexture());
            material.SetTextureOffset(normalTextureName, GetTexturesOffset());
            material.SetTextureScale(normalTextureName, GetTexturesScale());
        }

        /// <summary>
        /// With no metallic map, the fallback-enable property gets 0 and the scalar metallic and
        /// glossiness values are copied. With a map, it gets 1 and the scalar values are left
        /// unchanged. The texture is assigned in both cases, which is null when there is no map.
        /// </summary>
        public void SetMetallicInMaterial(Material material, string metallicTextureName, string valueFallbackEnableName, string metallicValueName, string glossinessValueName)
        {
            var metallicMap = GetMetallicTexture();

            material.SetTexture(metallicTextureName, metallicMap);
            material.SetTextureOffset(metallicTextureName, GetTexturesOffset());
            material.SetTextureScale(metallicTextureName, GetTexturesScale());

            if (metallicMap == null)
            {
                material.SetFloat(valueFallbackEnableName, 0);
                material.SetFloat(metallicValueName, GetMetallicValue());
                material.SetFloat(glossinessValueName, GetGlossinessValue());
            }
            else
            {
                material.SetFloat(valueFallbackEnableName, 1);
            }
        }

        public Color GetColor() => renderPropertiesMaterial.GetColor(colorPropertyName);
        public float GetMetallicValue() => renderPropertiesMaterial.GetFloat(metallicValuePropertyName);
        public float GetGlossinessValue() => renderPropertiesMaterial.GetFloat(glossinessValuePropertyName);

        /// <summary>
        /// The "as Texture2D" cast gives null when the property holds another kind of texture or is
        /// empty.
        /// </summary>
        public Texture2D GetAlbedoTexture() => renderPropertiesMaterial.GetTexture(mainTexPropertyName) as Texture2D;
        public Vector2 GetTexturesOffset() => renderPropertiesMaterial.GetTextureOffset(scaleOffsetTexturePropertyName);
        public Vector2 GetTexturesScale() => renderPropertiesMaterial.GetTextureScale(scaleOffsetTexturePropertyName);
        public Texture2D GetNormalTexture() => renderPropertiesMaterial.GetTexture(normalMapPropertyName) as Texture2D;
        /// <summary>
        /// Reads the literal "_MetallicGlossMap" property, so the metallicMapPropertyName field has
        /// no effect on this lookup.
        /// </summary>
        public Texture2D GetMetallicTexture() => renderPropertiesMaterial.GetTexture("_MetallicGlossMap") as Texture2D;
    }
}
