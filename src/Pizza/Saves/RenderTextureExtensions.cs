using UnityEngine;

namespace Pizza.Saves
{
    public static class RenderTextureExtensions
    {
        /// <summary>
        /// Copies the render texture into a new readable texture of the same size; the active
        /// render texture is restored afterwards.
        /// </summary>
        public static Texture2D ConvertRenderTextureToTexture2D(this RenderTexture renderTexture, TextureFormat textureFormat, bool mipChain)
        {
            var texture = new Texture2D(renderTexture.width, renderTexture.height, textureFormat, mipChain);
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = previous;
            return texture;
        }
    }
}
