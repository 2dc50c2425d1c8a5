/*
 * Renders a list of cheese renderers through a disabled camera into a float content texture and a
 * single-channel heightmap, then blurs the content at reduced resolution. RedrawContentTexture
 * re-records the four command buffers that Awake attached to the camera, then renders the camera
 * once. During that render, the heightmap draw and gather run after the depth texture, the clear
 * prepass runs before opaque geometry, and the merge and blur run after it. The blur reads the
 * minimum heightmap owned by the linked PizzaCheeseMinimumHeightCamera, so its output reflects
 * that component's last redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PizzaCheeseContentProcessingCamera : MonoBehaviour
{
    //Temporary fields while developing
    [SerializeField] private int contentRenderTextureSize = 512;
    [SerializeField] private int depthRenderTextureSize = 512;
    
    //Fields needed for render
    [SerializeField] private PizzaCheeseMinimumHeightCamera minimumHeightCamera;
    /// <summary>
    /// Each entry is drawn with its sharedMaterial on submesh 0. The list is read again on every
    /// RedrawContentTexture, so Add and Remove only take effect at the next redraw.
    /// </summary>
    [SerializeField] private List<Renderer> cheeseRenderers;
    
    //Render settings
    [SerializeField] private int depthBlurIterations;
    /// <summary>
    /// This is a right shift applied to the content size: 512 with 1 gives 256 by 256 blur targets,
    /// and with 2 gives 128.
    /// </summary>
    [SerializeField] private int depthBlurDownsample;
    /// <summary>
    /// Sampled at loop index 1, 2, and so on before each step pass inside the loop, then pushed as
    /// the global float neighbourIndexCalculationPower.
    /// </summary>
    [SerializeField] private AnimationCurve neighbourIndexCalculationPowerByBlurIteration;
    
    
    //Scene required fields
    [SerializeField] private Camera renderCamera;
    [SerializeField] private Material contentClearMaterial;
    [SerializeField] private Material depthGatherMaterial;
    [SerializeField] private Material textureMergeMaterial;
    [SerializeField] private Material depthBlurMaterial;
    
    //Internal fields
    private RenderTexture contentRenderTexture;
    private RenderTexture heightmapRenderTexture;
    private const string SHADOWCASTER_PASS_NAME = "ShadowCaster";
    /// <summary>
    /// These index passes of depthBlurMaterial. Pass 0 is also used as the pass index on each
    /// cheese renderer's own material in the process buffer.
    /// </summary>
    private const int SUBTRACT_MINIMUM_HEIGHT_PASS_ID = 0;
    private const int CONTENT_TEXTURE_PROCESSING_STEP_PASS_ID = 1;
    private const int ADD_MINIMUM_HEIGHT_PASS_ID = 2;
    private const int CONTENT_TEXTURE_PROCESSING_FINAL_PASS_ID = 3;

    
    //Exposed properties
    public Camera RenderCamera => renderCamera;
    public RenderTexture ContentRenderTexture { get => contentRenderTexture; private set => contentRenderTexture = value; }
    public RenderTexture HeightmapRenderTexture { get => heightmapRenderTexture; private set => heightmapRenderTexture = value; }
    /// <summary>
    /// These are the camera's Y minus the clip distances, so they give world heights of the clip
    /// planes only when the camera faces straight down. For example, camera Y 10 with near 0.3 and
    /// far 5 gives 9.7 and 5.
    /// </summary>
    public float NearClipPlaneWorldPositionY => renderCamera.transform.position.y - renderCamera.nearClipPlane;
    public float FarClipPlaneWorldPositionY => renderCamera.transform.position.y - renderCamera.farClipPlane;
    /// <summary>
    /// Equals far minus near for positive clip distances: 4.7 in the example above.
    /// </summary>
    public float RenderDistance => Mathf.Abs(NearClipPlaneWorldPositionY - FarClipPlaneWorldPositionY);
    
    //Internals
    private CommandBuffer HeightmapCollectCommandBuffer { get; set; }
    private CommandBuffer ContentTexturePrepassCommandBuffer { get; set; }
    private CommandBuffer ContentTextureProcessCommandBuffer { get; set; }
    private CommandBuffer HeightmapRenderCommandBuffer { get; set; }
    /// <summary>
    /// Cached ID of the built-in shadow bias vector. It is zeroed before the ShadowCaster draws so
    /// that depth is written without the light's bias offset.
    /// </summary>
    private int UnityLightShadowBiasPropertyID { get; set; }

    #region Public

    public void AddCheeseRenderer(Renderer renderer)
    {
        cheeseRenderers.Add(renderer);
    }
    public void RemoveCheeseRenderer(Renderer renderer)
    {
        cheeseRenderers.Remove(renderer);
    }
    public void ClearCheeseRenderers()
    {
        cheeseRenderers.Clear();
    }

    /// <summary>
    /// The buffers are re-recorded before Render because each captures the renderer list and blur
    /// settings at recording time. Depth texture mode makes the camera run the depth pass that the
    /// AfterDepthTexture buffers hook into. Target and mode are reset afterwards.
    /// </summary>
    public void RedrawContentTexture()
    {
        UpdateRenderHeightmapCommandBuffer();
        UpdateHeightmapCollectCommandBuffer();
        UpdateContentTexturePrepassCommandBuffer();
        UpdateContentTextureProcessCommandBuffer();
        RenderCamera.depthTextureMode = DepthTextureMode.Depth;
        RenderCamera.targetTexture = ContentRenderTexture;
        RenderCamera.Render();
        RenderCamera.targetTexture = null;
        RenderCamera.depthTextureMode = DepthTextureMode.None;
    }

    #endregion

    #region MonoBehaviour

    protected virtual void Awake()
    {
        // Disabled so that it renders only through the explicit Render call in
        // RedrawContentTexture. An aspect of 1 matches the square textures.
        RenderCamera.enabled = false;
        RenderCamera.aspect = 1f;
        
        HeightmapCollectCommandBuffer = new CommandBuffer {name = "Heightmap Generate Command Buffer"};
        ContentTexturePrepassCommandBuffer = new CommandBuffer {name = "Content Texture Prepass"};
        ContentTextureProcessCommandBuffer = new CommandBuffer {name = "Content Texture Process"};
        HeightmapRenderCommandBuffer = new CommandBuffer {name = "Heightmap Render"};

        ContentRenderTexture = new RenderTexture(contentRenderTextureSize, contentRenderTextureSize, 16, RenderTextureFormat.ARGBFloat, RenderTextureReadWrite.Linear);
        ContentRenderTexture.filterMode = FilterMode.Point;
        HeightmapRenderTexture = new RenderTexture(depthRenderTextureSize, depthRenderTextureSize, 16, RenderTextureFormat.RFloat, RenderTextureReadWrite.Linear);
        
        UnityLightShadowBiasPropertyID = Shader.PropertyToID("unity_LightShadowBias");

        // Buffers at the same camera event run in the order they were added, so the ShadowCaster
        // draws come before the gather blit into HeightmapRenderTexture.
        RenderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, HeightmapRenderCommandBuffer);
        RenderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, HeightmapCollectCommandBuffer);
        // The prepass resets the content texture with contentClearMaterial before opaque geometry
        // draws. The process buffer then works on the rendered result.
        RenderCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, ContentTexturePrepassCommandBuffer);
        RenderCamera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, ContentTextureProcessCommandBuffer);
    }
    protected virtual void OnDestroy()
    {
        Destroy(ContentRenderTexture);
        Destroy(HeightmapRenderTexture);
    }
    
    #endregion

    #region Private

    private void UpdateRenderHeightmapCommandBuffer()
    {
        // Clearing first stops the previous redraw's commands from being replayed alongside the
        // new ones.
        HeightmapRenderCommandBuffer.Clear();
        HeightmapRenderCommandBuffer.SetGlobalVector(UnityLightShadowBiasPropertyID, Vector4.zero);
        foreach (var cheeseRenderer in cheeseRenderers)
        {
            HeightmapRenderCommandBuffer.DrawRenderer
            (
                cheeseRenderer,
                cheeseRenderer.sharedMaterial, 
                0,
                cheeseRenderer.sharedMaterial.FindPass(SHADOWCASTER_PASS_NAME)
            );
        }
    }
    private void UpdateHeightmapCollectCommandBuffer()
    {
        HeightmapCollectCommandBuffer.Clear();
        // Blits into HeightmapRenderTexture through depthGatherMaterial, right after the
        // ShadowCaster draws at the same event.
        HeightmapCollectCommandBuffer.Blit(null, HeightmapRenderTexture, depthGatherMaterial);
    }
    private void UpdateContentTexturePrepassCommandBuffer()
    {
        ContentTexturePrepassCommandBuffer.Clear();
        ContentTexturePrepassCommandBuffer.Blit(null, contentRenderTexture, contentClearMaterial);
    }
    private void UpdateContentTextureProcessCommandBuffer()
    {
        ContentTextureProcessCommandBuffer.Clear();
        // The loop casts each entry to MeshRenderer, so any other Renderer type in the list throws
        // while the buffer is being recorded. These draws use pass 0 of each cheese material, not
        // its ShadowCaster pass.
        foreach (MeshRenderer cheeseRenderer in cheeseRenderers)
        {
            ContentTextureProcessCommandBuffer.DrawRenderer
            (
                cheeseRenderer, 
                cheeseRenderer.sharedMaterial, 
                0, 
                SUBTRACT_MINIMUM_HEIGHT_PASS_ID
            );
        }

        // The merge is recorded before processing because the blur's first pass reads
        // contentRenderTexture with the heightmap already merged in.
        InsertMergeTextures(ContentTextureProcessCommandBuffer);
        InsertProcessContentTexture(ContentTextureProcessCommandBuffer);
    }
    /// <summary>
    /// Copies the content into a temporary, blits the heightmap onto that copy with
    /// textureMergeMaterial, then copies the result back, so the merge writes into a copy rather
    /// than into contentRenderTexture directly.
    /// </summary>
    private void InsertMergeTextures(CommandBuffer commandBuffer)
    {
        // When either texture is missing, nothing is recorded and the content keeps only the
        // opaque render.
        if(contentRenderTexture == null || HeightmapRenderTexture == null) return;

        // The temporary matches the content texture's size and depth, and it exists only between
        // GetTemporaryRT and ReleaseTemporaryRT within this buffer.
        var contentRenderTemporaryRT = Shader.PropertyToID("_HelperRT");
        
        var sourceRt = new RenderTargetIdentifier(contentRenderTemporaryRT);

        commandBuffer.GetTemporaryRT(contentRenderTemporaryRT,
            contentRenderTexture.width, contentRenderTexture.height,
            contentRenderTexture.depth, 
            FilterMode.Bilinear, RenderTextureFormat.ARGBFloat);

        InsertBlitCommand(commandBuffer, contentRenderTexture, sourceRt);
        InsertBlitCommand(commandBuffer, HeightmapRenderTexture, sourceRt, textureMergeMaterial);
        InsertBlitCommand(commandBuffer, sourceRt, contentRenderTexture);

        commandBuffer.ReleaseTemporaryRT(contentRenderTemporaryRT);
    }
    /// <summary>
    /// Ping-pongs between two reduced-size temporaries. The sequence is: subtract pass into RT2,
    /// first step into RT1, alternating step passes, an add-minimum-height pass, and a final pass.
    /// The result is then copied back into contentRenderTexture.
    /// </summary>
    private void InsertProcessContentTexture(CommandBuffer commandBuffer)
    {
        if(HeightmapRenderTexture == null) return;
        
        var processingContentRenderTextureWidth = contentRenderTexture.width >> depthBlurDownsample;
        var processingContentRenderTextureHeight = contentRenderTexture.height >> depthBlurDownsample;
        var temporaryRT1 = Shader.PropertyToID("_DepthBlurTemporaryFirst");
        var temporaryRT2 = Shader.PropertyToID("_DepthBlurTemporarySecond");
        var temporaryRT1Id = new RenderTargetIdentifier(temporaryRT1);
        var temporaryRT2Id = new RenderTargetIdentifier(temporaryRT2);
        // These track which temporary holds the newest result once the loop ends. With one
        // iteration or fewer the loop never runs, the result stays in RT1 and RT2 is the other one.
        var orderedContentRTId1 = temporaryRT1Id;
        var orderedContentRTId2 = temporaryRT2Id;

        // SetTexture acts on the material immediately rather than being recorded. The bound
        // texture's contents are read only when the buffer executes.
        depthBlurMaterial.SetTexture(Shader.PropertyToID("_MinDepthTex"), minimumHeightCamera.MinimumHeightmapRenderTexture);
        
        commandBuffer.GetTemporaryRT(temporaryRT1, processingContentRenderTextureWidth, processingContentRenderTextureHeight, contentRenderTexture.depth, FilterMode.Point, RenderTextureFormat.ARGBFloat);
        commandBuffer.GetTemporaryRT(temporaryRT2, processingContentRenderTextureWidth, processingContentRenderTextureHeight, contentRenderTexture.depth, FilterMode.Point, RenderTextureFormat.ARGBFloat);
        
        // The subtract pass writes into RT2 so that the first step lands in RT1, which is where
        // the loop expects the newest result at i = 1.
        InsertBlitCommand(commandBuffer, contentRenderTexture, temporaryRT2Id, depthBlurMaterial, SUBTRACT_MINIMUM_HEIGHT_PASS_ID);

        InsertBlitCommand(commandBuffer, temporaryRT2Id, temporaryRT1Id, depthBlurMaterial, CONTENT_TEXTURE_PROCESSING_STEP_PASS_ID);
        
        // Trace for 3 iterations: the step before the loop writes into RT1, i = 1 writes RT1 to
        // RT2, and i = 2 writes RT2 to RT1, leaving RT1 newest.
        for (var i = 1; i < depthBlurIterations; i++)
        {
            commandBuffer.SetGlobalFloat("neighbourIndexCalculationPower", neighbourIndexCalculationPowerByBlurIteration.Evaluate(i));
            
            if (i % 2 == 1)
            {
                orderedContentRTId1 = temporaryRT2Id;
                orderedContentRTId2 = temporaryRT1Id;
                InsertBlitCommand(commandBuffer, temporaryRT1Id, temporaryRT2Id, depthBlurMaterial, CONTENT_TEXTURE_PROCESSING_STEP_PASS_ID);
            }
            else
            {
                orderedContentRTId1 = temporaryRT1Id;
                orderedContentRTId2 = temporaryRT2Id;
                InsertBlitCommand(commandBuffer, temporaryRT2Id, temporaryRT1Id, depthBlurMaterial, CONTENT_TEXTURE_PROCESSING_STEP_PASS_ID);
            }
        }
        
        depthBlurMaterial.SetTexture("_OriginalContentTex", contentRenderTexture);
        
        // Two more swaps follow: the add pass writes into the older target, and the final pass
        // writes back into orderedContentRTId1.
        InsertBlitCommand(commandBuffer, orderedContentRTId1, orderedContentRTId2, depthBlurMaterial, ADD_MINIMUM_HEIGHT_PASS_ID);
        InsertBlitCommand(commandBuffer, orderedContentRTId2, orderedContentRTId1, depthBlurMaterial, CONTENT_TEXTURE_PROCESSING_FINAL_PASS_ID);
        
        // After the final blit, the active target is orderedContentRTId1, which holds the finished
        // result. This copies it into the full-size content texture before the temporaries are
        // released.
        commandBuffer.Blit(new RenderTargetIdentifier(BuiltinRenderTextureType.CurrentActive), contentRenderTexture);
        
        commandBuffer.ReleaseTemporaryRT(temporaryRT1);
        commandBuffer.ReleaseTemporaryRT(temporaryRT2);
    }
    
    /// <summary>
    /// Sets the target explicitly before blitting. Without a material the blit is a plain copy;
    /// with a material, pass -1 draws all of its passes.
    /// </summary>
    private void InsertBlitCommand(CommandBuffer commandBuffer, RenderTargetIdentifier source, RenderTargetIdentifier target, Material material = null, int pass = -1)
    {
        commandBuffer.SetRenderTarget(target);
        if (material != null)
            commandBuffer.Blit(source, target, material, pass);
        else
            commandBuffer.Blit(source, target);
    }
    /// <summary>
    /// Same behaviour as the overload above, for a RenderTexture source such as
    /// contentRenderTexture or HeightmapRenderTexture.
    /// </summary>
    private void InsertBlitCommand(CommandBuffer commandBuffer, RenderTexture source, RenderTargetIdentifier target, Material material = null, int pass = -1)
    {
        commandBuffer.SetRenderTarget(target);
        if (material != null)
            commandBuffer.Blit(source, target, material, pass);
        else
            commandBuffer.Blit(source, target);
    }
    
    #endregion
}
