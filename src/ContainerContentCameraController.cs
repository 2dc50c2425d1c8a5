/*
 * Renders a container's contents through a dedicated camera into render textures, and can turn
 * that camera's depth into a processed depth texture. SetMaskActive and SetDepthActive set flags
 * and call UpdateRenderingState, which creates the textures when first needed and enables the
 * camera only while either flag is on. Each frame, Update reapplies a fixed world rotation, copies
 * a local position and rescales the orthographic size. LateUpdate then replaces the camera's
 * command buffer with a new one that gathers, blurs and clips depth after the depth texture is
 * produced. Camera callbacks are relayed to subscribers, and OnDestroy destroys the textures and
 * material copies.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class ContainerContentCameraController : MonoBehaviour
{
    [SerializeField]
    private Camera contentRenderCamera = null;
    [SerializeField]
    private Material depthGatherMaterial = null;
    [SerializeField]
    private Material depthBlurMaterial = null;
    [SerializeField]
    private Material depthClipMaterial = null;
    [SerializeField]
    private Transform transformToCopyLocalPosition = null;
    [SerializeField]
    private Vector3 transformToCopyLocalPositionMask = Vector3.zero;
    [SerializeField]
    private Transform depthMinValueTransform = null;
    [SerializeField]
    private Transform depthTopClipTransform = null;
    [SerializeField]
    private int contentRenderTextureSize = 512;
    [SerializeField]
    private int depthRenderTextureSize = 512;
    /// <summary>
    /// Total number of blur passes. The first pass reads the depth texture and the remaining passes
    /// alternate between two temporary targets.
    /// </summary>
    [SerializeField]
    private int depthBlurIterations = 4;
    /// <summary>
    /// Right shift applied to the depth texture size to get the blur target size, so 512 with a
    /// value of 3 gives 64.
    /// </summary>
    [SerializeField]
    private int depthBlurDownsample = 3;
    /// <summary>
    /// Written to this object's world rotation on every Update, so parent rotation never affects
    /// the camera's facing.
    /// </summary>
    [SerializeField]
    private Vector3 globalRotationToKeep = new Vector3(90.0f, 0.0f, 0.0f);
    [SerializeField]
    private bool scaleWithTransfrom = false;

    /// <summary>
    /// Orthographic size and lossy scale captured in Awake. Scale multiplies the camera size
    /// against these.
    /// </summary>
    private float cameraStartSize = 0;
    private Vector3 startScale;
    /// <summary>
    /// Starts as the zero vector, so the first Scale call with scaling enabled recomputes the size
    /// unless lossyScale is also zero.
    /// </summary>
    private Vector3 lastScale;
    private RenderTexture contentRenderTexture;
    private RenderTexture depthRenderTexture;

    public event Action OnCameraPreRender;
    public event Action OnCameraPostRender;
    public event Action OnCameraPreCull;
    public Camera ContentRenderCamera => contentRenderCamera;
    public bool IsActiveByAny => MaskIsActive || DepthIsActive;
    public bool MaskIsActive { get; private set; } = false;
    public bool DepthIsActive { get; private set; } = false;
    public RenderTexture ContentRenderTexture
    {
        get => contentRenderTexture;
        private set => contentRenderTexture = value;
    }
    public RenderTexture DepthRenderTexture
    {
        get => depthRenderTexture;
        private set => depthRenderTexture = value;
    }
    /// <summary>
    /// Treats the near plane as nearClipPlane units below the camera, which assumes a downward
    /// view. A camera at y 10 with near 0.3 gives 9.7.
    /// </summary>
    public float NearClipPlaneWorldPositionY => contentRenderCamera.transform.position.y - contentRenderCamera.nearClipPlane;
    public float FarClipPlaneWorldPositionY => contentRenderCamera.transform.position.y - contentRenderCamera.farClipPlane;
    public float RenderDistance => Mathf.Abs(NearClipPlaneWorldPositionY - FarClipPlaneWorldPositionY);
    private CommandBuffer CurrentCommandBuffer { get; set; } = null;
    private Material DepthGatherMaterialInstance { get; set; } = null;
    private Material DepthClipMaterialInstance { get; set; } = null;

    #region Public methods
    public void SetMaskActive(bool active)
    {
        MaskIsActive = active;
        UpdateRenderingState();
    }

    public void SetDepthActive(bool active)
    {
        DepthIsActive = active;
        UpdateRenderingState();
    }
    #endregion

    #region MonoBehaviour
    protected virtual void Awake()
    {
        cameraStartSize = contentRenderCamera.orthographicSize;
        startScale = transform.lossyScale;
        // Instantiate makes copies, so the per-frame property writes in UpdateMaterialsProperties
        // don't touch the shared material assets.
        DepthGatherMaterialInstance = Instantiate(depthGatherMaterial);
        DepthClipMaterialInstance = Instantiate(depthClipMaterial);
    }

    protected virtual void Update()
    {
        gameObject.transform.rotation = Quaternion.Euler(globalRotationToKeep);
        if (transformToCopyLocalPosition != null)
        {
            transform.localPosition = transformToCopyLocalPosition.localPosition;
        }
        Scale();
    }

    protected void Scale()
    {
        // Example: start scale (1,1,1) and current scale (2,2,4) give a ratio of (2+2+4)/3 ≈ 2.67,
        // so the start size 5 becomes about 13.3.
        if (scaleWithTransfrom && lastScale != transform.lossyScale)
        {
            lastScale = transform.lossyScale;
            float ratio = (lastScale.x / startScale.x + lastScale.y / startScale.y + lastScale.z / startScale.z);
            ratio /= 3;
            contentRenderCamera.orthographicSize = cameraStartSize * ratio;
        }
    }

    protected virtual void LateUpdate()
    {
        // The previous frame's buffer is removed first; without this, a new buffer would pile up
        // on the camera every frame.
        if (CurrentCommandBuffer != null)
        {
            contentRenderCamera.RemoveCommandBuffer(CameraEvent.AfterDepthTexture, CurrentCommandBuffer);
        }

        if (DepthIsActive)
        {
            // Properties are refreshed before the rebuild because the camera and the reference
            // transforms may move between frames.
            UpdateMaterialsProperties();
            CurrentCommandBuffer = CreateDepthStepCommandBuffer();
            contentRenderCamera.AddCommandBuffer(CameraEvent.AfterDepthTexture, CurrentCommandBuffer);
        }
    }

    protected virtual void OnDestroy()
    {
        if (ContentRenderTexture != null)
        {
            Destroy(ContentRenderTexture);
        }

        if (DepthRenderTexture != null)
        {
            Destroy(DepthRenderTexture);
        }

        if (DepthGatherMaterialInstance != null)
        {
            Destroy(DepthGatherMaterialInstance);
        }

        if (DepthClipMaterialInstance != null)
        {
            Destroy(DepthClipMaterialInstance);
        }
    }

    // Camera events
    protected virtual void OnPreRender()
    {
        OnCameraPreRender?.Invoke();
    }

    protected virtual void OnPostRender()
    {
        OnCameraPostRender?.Invoke();
    }

    protected virtual void OnPreCull()
    {
        OnCameraPreCull?.Invoke();
    }
    #endregion

    #region Private methods
    private void UpdateRenderingState()
    {
        // Textures are created once and kept after deactivation, so reactivating reuses them. The
        // content texture serves both the mask and depth modes.
        if (ContentRenderTexture == null && IsActiveByAny)
        {
            ContentRenderTexture = new RenderTexture(contentRenderTextureSize, contentRenderTextureSize, 16, RenderTextureFormat.RG16);
        }
        if (DepthRenderTexture == null && DepthIsActive)
        {
            DepthRenderTexture = new RenderTexture(depthRenderTextureSize, depthRenderTextureSize, 16, RenderTextureFormat.RFloat);
        }

        // The depth texture is requested only in depth mode, and the AfterDepthTexture command
        // buffer is attached only then.
        contentRenderCamera.depthTextureMode = DepthIsActive ? DepthTextureMode.Depth : DepthTextureMode.None;
        contentRenderCamera.targetTexture = ContentRenderTexture;
        contentRenderCamera.enabled = IsActiveByAny;
    }

    private void UpdateMaterialsProperties()
    {
        // Example: near-plane Y 9.7, far-plane Y 0 and a min transform at Y 4.85 give
        // (9.7−4.85)/9.7 = 0.5, so the gather shader receives 1−0.5 = 0.5.
        float minValue01 = NearClipPlaneWorldPositionY - depthMinValueTransform.transform.position.y;
        minValue01 /= RenderDistance;

        DepthGatherMaterialInstance.SetFloat("_DepthMinValue01", 1.0f - minValue01);
        DepthClipMaterialInstance.SetVector("_NearClipPlanePosition", contentRenderCamera.transform.position - Vector3.up * contentRenderCamera.nearClipPlane);
        DepthClipMaterialInstance.SetFloat("_CameraRenderDistance", RenderDistance);
        DepthClipMaterialInstance.SetVector("_TopClipPlanePosition", depthTopClipTransform.position);
        DepthClipMaterialInstance.SetVector("_TopClipPlaneNormal", depthTopClipTransform.up);
        DepthClipMaterialInstance.SetVector("_UVOrigin", new Vector2(0.5f, 0.5f));
        // Full side length of the orthographic view, so a size of 5 gives 10 on both X and Z.
        DepthClipMaterialInstance.SetVector("_CameraXZRange", Vector2.one * (contentRenderCamera.orthographicSize * 2));
    }

    private CommandBuffer CreateDepthStepCommandBuffer()
    {
        CommandBuffer commandBuffer = new CommandBuffer();
        commandBuffer.name = "Depth Step";

        // Gather depth
        InsertGatherDepth(commandBuffer);

        // Blur depth
        InsertBlurDepth(commandBuffer);

        // Clip depth
        InsertClipDepth(commandBuffer);

        return commandBuffer;
    }

    private void InsertGatherDepth(CommandBuffer commandBuffer)
    {
        // The depth texture exists only after depth has been activated at least once; until then
        // this step adds nothing.
        if (depthRenderTexture == null)
        {
            return;
        }

        commandBuffer.Blit(null, depthRenderTexture, DepthGatherMaterialInstance);
    }

    private void InsertBlurDepth(CommandBuffer commandBuffer)
    {
        if (depthRenderTexture == null)
        {
            return;
        }

        // Example: 512 shifted by 3 gives 64×64 blur targets.
        int width = depthRenderTexture.width >> depthBlurDownsample;
        int height = depthRenderTexture.height >> depthBlurDownsample;

        int firstPropertyId = Shader.PropertyToID("_DepthBlurTemporaryFirst");
        int secondPropertyId = Shader.PropertyToID("_DepthBlurTemporarySecond");

        var firstTempIdentifier = new RenderTargetIdentifier(firstPropertyId);
        var secondTempIdentifier = new RenderTargetIdentifier(secondPropertyId);

        commandBuffer.GetTemporaryRT(firstPropertyId, width, height, depthRenderTexture.depth, FilterMode.Bilinear, RenderTextureFormat.RFloat);
        commandBuffer.GetTemporaryRT(secondPropertyId, width, height, depthRenderTexture.depth, FilterMode.Bilinear, RenderTextureFormat.RFloat);

        InsertBlitCommand(commandBuffer, depthRenderTexture, firstTempIdentifier, depthBlurMaterial);

        // With 4 iterations, the passes run depth→first, then first→second, second→first and
        // first→second. Odd i values read the first target and even i values read the second.
        for (int i = 1; i < depthBlurIterations; i++)
        {
            if (i % 2 == 1)
            {
                InsertBlitCommand(commandBuffer, firstTempIdentifier, secondTempIdentifier, depthBlurMaterial);
            }
            else
            {
                InsertBlitCommand(commandBuffer, secondTempIdentifier, firstTempIdentifier, depthBlurMaterial);
            }
        }

        // CurrentActive is the last target set by InsertBlitCommand (second after 4 iterations,
        // first when iterations ≤ 2), so the blurred result is copied back to full size.
        commandBuffer.Blit(BuiltinRenderTextureType.CurrentActive, depthRenderTexture);

        commandBuffer.ReleaseTemporaryRT(firstPropertyId);
        commandBuffer.ReleaseTemporaryRT(secondPropertyId);
    }

    private void InsertClipDepth(CommandBuffer commandBuffer)
    {
        if (depthRenderTexture == null)
        {
            return;
        }

        int propertyId = Shader.PropertyToID("_HelperRT");
        var identifier = new RenderTargetIdentifier(propertyId);

        // The helper target has the same size as the depth texture, so the clip shader writes a
        // separate texture instead of the one it reads.
        commandBuffer.GetTemporaryRT(propertyId, depthRenderTexture.width, depthRenderTexture.height, depthRenderTexture.depth, FilterMode.Bilinear, RenderTextureFormat.RFloat);

        InsertBlitCommand(commandBuffer, depthRenderTexture, identifier, DepthClipMaterialInstance);
        // Copies the clipped result back into the depth texture without a material.
        InsertBlitCommand(commandBuffer, identifier, depthRenderTexture, null);

        commandBuffer.ReleaseTemporaryRT(propertyId);
    }

    private void InsertBlitCommand(CommandBuffer commandBuffer, RenderTargetIdentifier source, RenderTargetIdentifier target, Material material = null)
    {
        // The render target is set explicitly before each blit, which is what the later
        // CurrentActive copy reads from.
        commandBuffer.SetRenderTarget(target);
        if (material != null)
        {
            commandBuffer.Blit(source, target, material);
        }
        else
        {
            commandBuffer.Blit(source, target);
        }
    }
    #endregion
}
