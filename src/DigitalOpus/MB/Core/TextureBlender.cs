using UnityEngine;

namespace DigitalOpus.MB.Core {

    /**
     * \brief Interface for implementing support for new shaders.
     */
    public interface TextureBlender
    {

        /** 
         * \brief This texture blender does it's blending on shaders with this name.
         * This check is case sensitive and should match the names in the shader combo. 
         */
        bool DoesShaderNameMatch(string shaderName);

        /** 
         * \brief Called before tinting a texture. Gives texture blender the opportunity to force the texture
         * to be readable and/or a specific texture format.
         */
        void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);

        /** 
         * \brief Implement this method to describe how a texture is to be combined with a material property. 
         */
        Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);

        /** 
         * \brief Returns true if the non-texture part of the shader are the same
         */
        bool NonTexturePropertiesAreEqual(Material a, Material b);

        /**
         * \brief Allows the texture blender to set any non-texture properties required on the resultMaterial when
         * the objects are baked. eg colors and floats.
         */
        void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);

        /** 
         * \brief In some scenarios (like a strip material) it might be necessary to combine this color with the color
         * chosen by the user. Allows the bake to work out what the color of the resulting material should be if the
         * source material did not have any source texture.
         */
        Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
    }
}
