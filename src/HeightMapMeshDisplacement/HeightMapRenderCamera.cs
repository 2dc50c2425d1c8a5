/*
 * Renders a height map from a chosen set of renderers with an off-screen camera that only renders
 * when called. Initialize turns the camera off for automatic rendering and creates the target and
 * height map textures if they are missing. It then attaches two command buffers at the
 * AfterDepthTexture event: one draws each renderer's ShadowCaster pass with the shadow bias
 * zeroed, and the other blits through depthGatherMaterial into the height map. Each public render
 * call runs Initialize, rebuilds both buffers, renders once and then runs Deinitialize, so the
 * buffers exist only for the length of that call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace HeightMapMeshDisplacement
{
    [RequireComponent(typeof(Camera))]
    public class HeightMapRenderCamera : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Looked up on each renderer's shared material so that depth is drawn with the material's
        /// shadow caster pass.
        /// </summary>
        private const string SHADOWCASTER_PASS_NAME = "ShadowCaster";

        #region SerializedFields

        [SerializeField] private Camera renderCamera;
        [SerializeField] private Material depthGatherMaterial;
        [SerializeField] private Material maxColorMaterial;

        /// <summary>
        /// Side length in pixels for the camera target and the height map when Initialize creates
        /// them; textures that are already assigned keep their own size.
        /// </summary>
        [TextureSize]
        [SerializeField]
        private int textureSize = 512;
        
        /// <summary>
        /// When left null, Initialize creates a linear ARGB32 texture of textureSize.
        /// </summary>
        [SerializeField] private RenderTexture heightMap;

        #endregion

        #region Inner

        private RenderTexture HeightMap
        {
            get => heightMap;
            set => heightMap = value;
        }

        private CommandBuffer HeightmapRenderCommandBuffer { get; set; }
        private CommandBuffer HeightmapCollectCommandBuffer { get; set; }
        /// <summary>
        /// Cached id of unity_LightShadowBias, which the render buffer sets to zero before it
        /// draws.
        /// </summary>
        private int UnityLightShadowBiasPropertyID { get; set; }

        #endregion

        #endregion


        #region Properties

        public Camera Camera => renderCamera;
        public int TextureSize => textureSize;
        /// <summary>
        /// Computed as if the camera faces straight down: a camera at y = 10 with a near plane of
        /// 0.3 gives 9.7.
        /// </summary>
        public float NearClipPlaneWorldPositionY => renderCamera.transform.position.y - renderCamera.nearClipPlane;
        /// <summary>
        /// The same camera with a far plane of 5 gives y = 5.
        /// </summary>
        public float FarClipPlaneWorldPositionY => renderCamera.transform.position.y - renderCamera.farClipPlane;
        /// <summary>
        /// With the numbers above, |9.7 - 5| = 4.7, which is far minus near.
        /// </summary>
        public float RenderDistance => Mathf.Abs(NearClipPlaneWorldPositionY - FarClipPlaneWorldPositionY);

        public bool Initialized { get; private set; }

        #endregion


        #region StateHandlers
        public void Initialize()
        {
            // Repeated calls do nothing until Deinitialize clears the flag.
            if (Initialized) return;
            
            if (renderCamera == null) renderCamera = GetComponent<Camera>();

            // Disabled so the camera renders only on the explicit Render calls below.
            renderCamera.enabled = false;
            
            
            if (Camera.targetTexture == null)
                Camera.targetTexture = new RenderTexture(textureSize, textureSize, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);

            if (HeightMap == null)
                HeightMap = new RenderTexture(textureSize, textureSize, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);


            UnityLightShadowBiasPropertyID = Shader.PropertyToID("unity_LightShadowBias");


            HeightmapCollectCommandBuffer = new CommandBuffer
            {
                name = "Heightmap Generate Command Buffer" 
            };
            

            HeightmapRenderCommandBuffer = new CommandBuffer
            {
                name = "Heightmap Render"
            };


            // Requesting a depth texture makes the camera run the depth pass that raises
            // AfterDepthTexture, where both buffers are attached.
            renderCamera.depthTextureMode = DepthTextureMode.Depth;


            // Both buffers share one event and are added in this order, so the renderers are drawn
            // before the collect blit runs.
            renderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, HeightmapRenderCommandBuffer);
            renderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, HeightmapCollectCommandBuffer);
            
            
            Initialized = true;
        }

        /// <summary>
        /// Removes every command buffer on the camera, not only these two, and releases both
        /// buffers; the next Initialize builds new ones.
        /// </summary>
        public void Deinitialize()
        {
            if (!Initialized) return;
            
            renderCamera?.RemoveAllCommandBuffers();
            HeightmapRenderCommandBuffer?.Release();
            HeightmapCollectCommandBuffer?.Release();

            Initialized = false;
        }
        #endregion


        #region ModifyingMethods
        
        /// <summary>
        /// Returns the same HeightMap instance every time, so a later render overwrites what an
        /// earlier caller holds.
        /// </summary>
        public RenderTexture RenderToHeightMapRT(List<Renderer> renderers)
        {
            Initialize();
            
            UpdateRenderHeightmapCommandBuffer(renderers);
            UpdateHeightmapCollectCommandBuffer();

            renderCamera.Render();

            Deinitialize();

            return HeightMap;
        }

        /// <summary>
        /// Allocates a new non-temporary texture sized like baseTex on each call; releasing it is
        /// the caller's job.
        /// </summary>
        public RenderTexture UpdateRenderTextureWithRenderers(RenderTexture baseTex, List<Renderer> renderers)
        {
            Initialize();
            
            UpdateRenderHeightmapCommandBuffer(renderers);
            UpdateHeightmapCollectCommandBuffer();

            renderCamera.Render();
            var resultTexture = new RenderTexture(baseTex.width, baseTex.height, 0, RenderTextureFormat.ARGB32);
            // Binds the freshly rendered map as _SecondaryTex so the blit's material receives both
            // baseTex and the new map.
            maxColorMaterial.SetTexture("_SecondaryTex", HeightMap);
            Graphics.Blit(baseTex, resultTexture, maxColorMaterial);
            
            Deinitialize();
            
            return resultTexture;
        }

        #endregion

        #region CommandBufferUpdates

        private void UpdateRenderHeightmapCommandBuffer(List<Renderer> renderers)
        {
            // Cleared so the draws from the previous call are not repeated.
            HeightmapRenderCommandBuffer.Clear();

            HeightmapRenderCommandBuffer.SetGlobalVector(UnityLightShadowBiasPropertyID, Vector4.zero);
            

            // A null list leaves only the bias reset, so nothing new is drawn.
            if (renderers == null) return;

            foreach (var renderer in renderers)
            {
                // Draws submesh 0 with the pass index returned by FindPass, so each renderer must
                // have a shared material.
                HeightmapRenderCommandBuffer.DrawRenderer(renderer, renderer.sharedMaterial, 0, renderer.sharedMaterial.FindPass(SHADOWCASTER_PASS_NAME));
            }
        }

        private void UpdateHeightmapCollectCommandBuffer()
        {
            HeightmapCollectCommandBuffer.Clear();
            // The null source means depthGatherMaterial supplies its own inputs and writes the
            // result into HeightMap.
            HeightmapCollectCommandBuffer.Blit((Texture)null, HeightMap, depthGatherMaterial);
        }

        #endregion

        #region GarbageCollector

        /// <summary>
        /// Releases the buffers if the component is destroyed while it is still initialized.
        /// </summary>
        private void OnDestroy()
        {
            Deinitialize();
        }

        #endregion
    }
}
