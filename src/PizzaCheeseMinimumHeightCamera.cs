/*
 * Builds a minimum heightmap from two groups of renderers by drawing their ShadowCaster depth
 * through a disabled camera. RedrawMinimumHeightmap re-records both command buffers and renders
 * the camera once into a throwaway temporary target. The output that persists is
 * MinimumHeightmapRenderTexture, written only by blits inside the buffers. At the depth-texture
 * event, the render buffer draws the absolute group, collects it, clears depth, then draws the
 * second group; the gather buffer then collects again into the same texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PizzaCheeseMinimumHeightCamera : MonoBehaviour
{
    //Temporary fields while developing
    [SerializeField] private int minimumHeightTextureSize = 512;
    
    //Fields needed for render
    [SerializeField] private List<Renderer> absoluteMinimumHeightRenderers;
    /// <summary>
    /// These are drawn after depth has been cleared, so the gather buffer collects them apart from
    /// the absolute group.
    /// </summary>
    [SerializeField] private List<Renderer> minimumHeightRenderers;
    
    //Scene required fields
    [SerializeField] private Camera renderCamera;
    [SerializeField] private Material absoluteMinimumHeightCollectMaterial;
    [SerializeField] private Material minimumHeightCollectMaterial;

    private RenderTexture minimumHeightmapRenderTexture;
    private const string SHADOWCASTER_PASS_NAME = "ShadowCaster";
    private const int SUBTRACT_MINIMUM_HEIGHT_PASS_ID = 0;
    private const int CONTENT_TEXTURE_PROCESSING_STEP_PASS_ID = 1;
    private const int ADD_MINIMUM_HEIGHT_PASS_ID = 2;
    private const int CONTENT_TEXTURE_PROCESSING_FINAL_PASS_ID = 3;

    //Exposed properties
    public RenderTexture MinimumHeightmapRenderTexture { get => minimumHeightmapRenderTexture; private set => minimumHeightmapRenderTexture = value; }
    
    //Internals
    private CommandBuffer MinimumHeightmapRenderCommandBuffer { get; set; }
    private CommandBuffer MinimumHeightmapGatherCommandBuffer { get; set; }
    private int UnityLightShadowBiasPropertyID { get; set; }

    #region Public

    public void RedrawMinimumHeightmap()
    {
        // The setup calls must run in this order: only the first clears the render buffer, and the
        // next two append to it.
        SetupInitialMinimumHeightmapRendering();
        SetupAbsoluteMinimumHeightRendering();
        SetupMinimumHeightRendering();
        SetupHeightmapGatherCommandBuffer();
        
        // The camera's colour target is a temporary released right after rendering. Results reach
        // MinimumHeightmapRenderTexture only through the blits recorded in the buffers.
        var globalHeightmapRenderTexture = RenderTexture.GetTemporary(minimumHeightTextureSize, minimumHeightTextureSize, 16, RenderTextureFormat.RGFloat, RenderTextureReadWrite.Linear);
        globalHeightmapRenderTexture.filterMode = FilterMode.Point;
        // Depth mode makes the camera run the depth pass that the AfterDepthTexture buffers attach
        // to. Both settings are reset afterwards.
        renderCamera.depthTextureMode = DepthTextureMode.Depth;
        renderCamera.targetTexture = globalHeightmapRenderTexture;
        renderCamera.Render();
        renderCamera.targetTexture = null;
        renderCamera.depthTextureMode = DepthTextureMode.None;
        RenderTexture.ReleaseTemporary(globalHeightmapRenderTexture);
    }
    public void AddMinimumHeightRenderer(Renderer renderer)
    {
        minimumHeightRenderers.Add(renderer);
    }
    public void RemoveMinimumHeightRenderer(Renderer renderer)
    {
        minimumHeightRenderers.Remove(renderer);
    }
    public void AddAbsoluteMinimumHeightRenderer(Renderer renderer)
    {
        absoluteMinimumHeightRenderers.Add(renderer);
    }
    public void RemoveAbsoluteMinimumHeightRenderer(Renderer renderer)
    {
        absoluteMinimumHeightRenderers.Remove(renderer);
    }
    public void ClearMinimumHeightRenderers()
    {
        minimumHeightRenderers.Clear();
    }
    public void ClearAbsoluteMinimumHeightRenderers()
    {
        absoluteMinimumHeightRenderers.Clear();
    }
    
    #endregion

    #region MonoBehaviour

    protected virtual void Awake()
    {
        // Disabled so that it renders only when RedrawMinimumHeightmap calls Render. An aspect of
        // 1 matches the square textures.
        renderCamera.enabled = false;
        renderCamera.aspect = 1f;
        
        MinimumHeightmapRenderCommandBuffer = new CommandBuffer {name = "Minimum Heightmap Render"};
        MinimumHeightmapGatherCommandBuffer = new CommandBuffer {name = "Minimum Heightmap Gather"};
        
        // The size is read only here, so changing minimumHeightTextureSize later leaves this
        // texture unchanged, while the temporary in RedrawMinimumHeightmap uses the current value.
        MinimumHeightmapRenderTexture = new RenderTexture(minimumHeightTextureSize, minimumHeightTextureSize, 16, RenderTextureFormat.RGFloat, RenderTextureReadWrite.Linear);
        
        UnityLightShadowBiasPropertyID = Shader.PropertyToID("unity_LightShadowBias");

        // Same-event buffers run in the order added, so the draws and first collect come before
        // the gather blit.
        renderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, MinimumHeightmapRenderCommandBuffer);
        renderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, MinimumHeightmapGatherCommandBuffer);
    }
    protected virtual void OnDestroy()
    {
        Destroy(MinimumHeightmapRenderTexture);
    }
    
    #endregion

    #region Private

    private void SetupInitialMinimumHeightmapRendering()
    {
        MinimumHeightmapRenderCommandBuffer.Clear();
        // Zero shadow bias lets the ShadowCaster passes write depth without the light's offset.
        MinimumHeightmapRenderCommandBuffer.SetGlobalVector(UnityLightShadowBiasPropertyID, Vector4.zero);
    }
    private void SetupAbsoluteMinimumHeightRendering()
    {
        foreach (var heightCasterRenderer in absoluteMinimumHeightRenderers)
        {
            MinimumHeightmapRenderCommandBuffer.DrawRenderer
            (
                heightCasterRenderer,
                heightCasterRenderer.sharedMaterial, 
                0,
                heightCasterRenderer.sharedMaterial.FindPass(SHADOWCASTER_PASS_NAME)
            );
        }
        // Collects the absolute group into the texture first. Depth and colour are then cleared to
        // black so the next group is drawn on its own.
        MinimumHeightmapRenderCommandBuffer.Blit(null, MinimumHeightmapRenderTexture, absoluteMinimumHeightCollectMaterial);
        MinimumHeightmapRenderCommandBuffer.SetRenderTarget(new RenderTargetIdentifier(BuiltinRenderTextureType.Depth));
        MinimumHeightmapRenderCommandBuffer.ClearRenderTarget(true, true, Color.black);
    }
    private void SetupMinimumHeightRendering()
    {
        // Appends to the same buffer after the clear, so it relies on
        // SetupAbsoluteMinimumHeightRendering having run first.
        foreach (var heightCasterRenderer in minimumHeightRenderers)
        {
            MinimumHeightmapRenderCommandBuffer.DrawRenderer
            (
                heightCasterRenderer, 
                heightCasterRenderer.sharedMaterial, 
                0, 
                heightCasterRenderer.sharedMaterial.FindPass(SHADOWCASTER_PASS_NAME)
            );
        }
    }
    private void SetupHeightmapGatherCommandBuffer()
    {
        MinimumHeightmapGatherCommandBuffer.Clear();
        // Runs after the render buffer at the same event, collecting the second group's depth into
        // the same texture through minimumHeightCollectMaterial.
        MinimumHeightmapGatherCommandBuffer.Blit(null, MinimumHeightmapRenderTexture, minimumHeightCollectMaterial);
    }
    
    #endregion
}
