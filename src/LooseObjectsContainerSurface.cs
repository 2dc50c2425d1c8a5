/*
 * Drives the visible liquid surface of a container that holds loose products. Each frame it keeps
 * itself world-aligned, places itself at the fill height or at a lower leak point, limits the tilt
 * and height of a top clip plane, and shows its renderers only while the holder has products. The
 * container camera's pre-cull and post-render events bracket each render: they switch the mask and
 * the products' deformation renderers on and off, and feed depth and content textures into two
 * per-instance materials. Holder events recolour the surface from the render data of whichever
 * product ID has the most quantity, then blend from old to new over surfaceTextureSwapSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;


public class LooseObjectsContainerSurface : MonoBehaviour
{
    #region Constants



    #endregion

    #region Fields

    [SerializeField]
    private LooseObjectsHolder looseObjectsHolder;
    
    [SerializeField]
    private ContainerContentCameraController cameraController;

    [SerializeField]
    private WaterSurfaceLeakController leakController;
    
    [SerializeField]
    private MeshRenderer surfaceMeshRenderer;

    [SerializeField]
    private MeshRenderer surfaceMaskMeshRenderer;
    
    [SerializeField]
    private Transform defaultUpPositionTransform;
    
    [SerializeField]
    private Transform transformToCopyLocalPosition;

    /// <summary>
    /// Per-axis selector for the copy in UpdateSelfPosition. A component of 1 takes that axis from
    /// transformToCopyLocalPosition, and 0 keeps this object's own value.
    /// </summary>
    [SerializeField]
    private Vector3 transformToCopyLocalPositionMask;

    [SerializeField]
    private Transform topClipPlaneTransform;

    [SerializeField]
    private Transform topClipPlaneDefaultTransform;

    [SerializeField]
    private float surfaceTextureSwapSeconds = 0.5f;

    /// <summary>
    /// Largest tilt in degrees, measured from world up, that the top clip plane may keep; a steeper
    /// default tilt is clamped to this.
    /// </summary>
    [SerializeField]
    private float topClipPlaneMaximumAngle = 30;

    /// <summary>
    /// The running surface blend, kept so that a new product change can stop it before starting the
    /// next one.
    /// </summary>
    private IEnumerator SurfaceTextureSwapLerpCoroutineHandler;
    
    #endregion
    
    #region Properties

    public float SurfaceWorldHeight => surfaceMeshRenderer.transform.position.y;

    private Material SurfaceMaterial { get; set; }
    
    private Material SurfaceMaskMaterial { get; set; }
    
    private float UVRotationAngle { get; set; }
    
    /// <summary>
    /// Product ID whose render data was applied last; -1 means none has been seen yet.
    /// </summary>
    private int LastMostQuantityProductID { get; set; } = -1;

    #endregion
    
    #region MonoBehaviour

    protected virtual void Awake()
    {
        // Both renderers stay hidden until UpdateState finds products in the holder.
        surfaceMeshRenderer.enabled = false;
        surfaceMaskMeshRenderer.enabled = false;

        // Reading Renderer.material yields a per-renderer instance, so shader values set on it do
        // not reach other objects sharing the asset. OnDestroy destroys these instances.
        SurfaceMaterial = surfaceMeshRenderer.material;
        surfaceMeshRenderer.material = SurfaceMaterial;
        
        SurfaceMaskMaterial = surfaceMaskMeshRenderer.material;
        surfaceMaskMeshRenderer.material = SurfaceMaskMaterial;
        
        // These subscriptions pair with the removals in OnDestroy. The camera events bracket each
        // container camera render, and the holder events drive surface recolouring.
        cameraController.OnCameraPreCull += HandleOnCameraPreCull;
        cameraController.OnCameraPostRender += HandleOnCameraPostRender;

        looseObjectsHolder.LooseProductAdded += HandleOnLooseProductAdded;
        looseObjectsHolder.LooseProductsRemoved += HandleOnLooseProductsRemoved;
        looseObjectsHolder.LooseProductPartStatsChanged += HandleOnLooseProductPartStatsChanged;
    }

    protected virtual void Update()
    {
        UpdateRotation();
        UpdatePosition();
        UpdateState();
    }

    protected virtual void OnDestroy()
    {
        if (SurfaceMaterial != null)
        {
            Destroy(SurfaceMaterial);
        }
        
        if (SurfaceMaskMaterial != null)
        {
            Destroy(SurfaceMaskMaterial);
        }
        
        cameraController.OnCameraPreCull -= HandleOnCameraPreCull;
        cameraController.OnCameraPostRender -= HandleOnCameraPostRender;

        looseObjectsHolder.LooseProductAdded -= HandleOnLooseProductAdded;
        looseObjectsHolder.LooseProductsRemoved -= HandleOnLooseProductsRemoved;
        looseObjectsHolder.LooseProductPartStatsChanged -= HandleOnLooseProductPartStatsChanged;
    }
    #endregion
    
    #region Update

    private void UpdateRotation()
    {
        UpdateSelfRotation();
        UpdateTopClipPlaneRotation();
    }

    /// <summary>
    /// Pins the surface to the world identity rotation every frame, so it stays level however the
    /// container is tilted.
    /// </summary>
    private void UpdateSelfRotation()
    {
        //NOTE see https://forum.unity.com/threads/how-do-i-make-an-object-always-relative-to-world-space.989077/#post-6496873
        transform.rotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Starts from the default transform's rotation each frame. If that tilts more than
    /// topClipPlaneMaximumAngle from world up, the plane is stood upright facing along the
    /// horizontal tilt axis (the cross product of up and the tilted up) and turned about that axis
    /// by exactly the maximum. With a default tilt of 45 degrees and the default maximum of 30, the
    /// plane ends up tilted 30 degrees.
    /// </summary>
    private void UpdateTopClipPlaneRotation()
    {
        topClipPlaneTransform.rotation = topClipPlaneDefaultTransform.rotation;

        if (Vector3.Angle(Vector3.up, topClipPlaneTransform.up) > topClipPlaneMaximumAngle)
        {
            Vector3 Axis = Vector3.Cross(Vector3.up, topClipPlaneTransform.up);
            topClipPlaneTransform.rotation = Quaternion.LookRotation(Axis, Vector3.up);
            
            topClipPlaneTransform.Rotate(Axis, topClipPlaneMaximumAngle, Space.World);
        }
    }
    
    private void UpdatePosition()
    {
        UpdateSelfPosition();
        UpdateTopClipPlanePosition();
    }

    /// <summary>
    /// Sets the world height to the lower of the default up position and any leak point. With a
    /// default at y 1.2 and a leak point at y 0.8, the surface sits at 0.8; a leak point above the
    /// default has no effect.
    /// </summary>
    private void UpdateSelfPosition()
    {
        float lowerBound = defaultUpPositionTransform.position.y;
        
        // check for a leak point
        if (leakController != null && leakController.DestinationLeakPoint != null)
        {
            // pick the lowest value if leak present
            // this means, next to the leak point the water surface go down
            float leakPointHeight = leakController.DestinationLeakPoint.transform.position.y;
            lowerBound = lowerBound > leakPointHeight ? leakPointHeight : lowerBound;
        }
        
        Vector3 pos = transform.position;

        pos.y = lowerBound ;
        
        transform.position = pos;

        // check for copy local position
        if (transformToCopyLocalPosition != null)
        {
            // Blends per axis by transformToCopyLocalPositionMask using the other transform's
            // world position. With a mask of (1, 0, 1), x and z come from that transform while y
            // keeps the height just set.
            Vector3 lockedPos = Vector3.Scale(transformToCopyLocalPositionMask, transformToCopyLocalPosition.position);
            lockedPos += Vector3.Scale(Vector3.one - transformToCopyLocalPositionMask, transform.position);
            transform.position = lockedPos;
        }
    }
    
    private void UpdateTopClipPlanePosition()
    {
        // The clip plane sits at its default position unless a leak point lies below it.
        float lowerBound = topClipPlaneDefaultTransform.position.y;
        
        // check for a leak point
        if (leakController != null && leakController.DestinationLeakPoint != null)
        {
            float leakPointHeight = leakController.DestinationLeakPoint.transform.position.y;
            // Only a leak point below the default moves the plane, and then the plane takes the
            // leak point's full world position, not just its height.
            if ( lowerBound > leakPointHeight )
            {
                topClipPlaneTransform.position = leakController.DestinationLeakPoint.transform.position;
                return;
            }
        }

        topClipPlaneTransform.position = topClipPlaneDefaultTransform.position;
    }
    
    /// <summary>
    /// Depth rendering and both surface renderers are on only while the holder has at least one
    /// product.
    /// </summary>
    private void UpdateState()
    {
        if ( looseObjectsHolder.LooseProductsRead.Count > 0 && cameraController != null)
        {
            cameraController.SetDepthActive(true);
            surfaceMeshRenderer.enabled = true;
            surfaceMaskMeshRenderer.enabled = true;
        }
        else
        {
            cameraController.SetDepthActive(false);
            surfaceMeshRenderer.enabled = false;
            surfaceMaskMeshRenderer.enabled = false;
        } 
    }
    #endregion
    
    
    #region Update Material Properties
    
    //NOTE this uses copies of each render material to generate unique material instances to avoid conflicts with materials, then input their own data.
    private void UpdateSurfaceMaterialProperties()
    {
        // Vertical distance between the camera's far clip plane and the surface; Mathf.Abs keeps
        // it non-negative.
        float farClipPlaneExcess= Mathf.Abs(cameraController.FarClipPlaneWorldPositionY- transform.position.y);
        // Only the yaw of the default up transform is used, converted to radians.
        UVRotationAngle = defaultUpPositionTransform.rotation.eulerAngles.y * Mathf.Deg2Rad;
        
        float cos = Mathf.Cos(UVRotationAngle);
        float sin = Mathf.Sin(UVRotationAngle);
        // Packs a 2D rotation matrix row by row. At a yaw of 90 degrees, cos is 0 and sin is 1,
        // giving (0, -1, 1, 0).
        Vector4 UVRotationMatrix = new Vector4(cos, -sin, sin, cos);
        
        SurfaceMaterial.SetFloat("_DepthCameraRenderDistance", cameraController.RenderDistance);
        SurfaceMaterial.SetFloat("_DepthCameraFarClipPlaneExcess", farClipPlaneExcess);
        SurfaceMaterial.SetTexture("_DisplacementTexture", cameraController.DepthRenderTexture);
        SurfaceMaterial.SetTexture("_MaskTexture", cameraController.ContentRenderTexture);
        SurfaceMaterial.SetVector("_UVRotationMatrix", UVRotationMatrix);
    }
    
    private void UpdateSurfaceMaskMaterialProperties()
    {
        SurfaceMaskMaterial.SetTexture("_DepthTex", cameraController.DepthRenderTexture);
        SurfaceMaskMaterial.SetFloat("_CameraPosition", cameraController.NearClipPlaneWorldPositionY);
        SurfaceMaskMaterial.SetFloat("_CameraRenderDistance", cameraController.RenderDistance);
    }
    #endregion
    
    #region Container Camera Handlers

    /// <summary>
    /// Runs before the container camera culls. The mask renderer and every held product's
    /// deformation renderer are switched on, and both materials receive the camera's current
    /// textures and distances, so all of them are ready for this render.
    /// </summary>
    private void HandleOnCameraPreCull()
    {
        if (surfaceMaskMeshRenderer != null)
        {
            surfaceMaskMeshRenderer.enabled = true;
        }
        
        foreach (ProductPartLooseComponent looseComponent in looseObjectsHolder.LooseProductsRead)
        {
            looseComponent.SetSurfaceDeformationRendererEnabled( true );
        }

        UpdateSurfaceMaterialProperties();
        UpdateSurfaceMaskMaterialProperties();
    }

    /// <summary>
    /// Switches the same renderers off after the container camera renders, so they take part only
    /// in that camera's pass.
    /// </summary>
    private void HandleOnCameraPostRender()
    {
        if (surfaceMaskMeshRenderer != null)
        {
            surfaceMaskMeshRenderer.enabled = false;
        }
        
        foreach (ProductPartLooseComponent looseComponent in looseObjectsHolder.LooseProductsRead)
        {
            looseComponent.SetSurfaceDeformationRendererEnabled( false );
        }
    }
    #endregion

    #region Loose Objects Handlers

    private void HandleOnLooseProductsRemoved(ProductPartLooseComponent looseComponent) => UpdateSurfaceMaterial();

    private void HandleOnLooseProductPartStatsChanged(ProductPartLooseComponent looseComponent) => UpdateSurfaceMaterial();

    private void HandleOnLooseProductAdded(ProductPartLooseComponent looseComponent) => UpdateSurfaceMaterial();

    /// <summary>
    /// Both paths run, and each returns early unless its own game state flag is set.
    /// </summary>
    private void UpdateSurfaceMaterial()
    {
        UpdateSurfaceMaterialByBaking();
        UpdateSurfaceMaterialBySushi();
    }

    private void UpdateSurfaceMaterialByBaking()
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Baking))
        {
            return;
        }

        // MostQuantityProductID is -1 when the holder is empty. That case leaves the surface
        // unchanged but still records -1.
        var currentMostQuantityID = looseObjectsHolder.MostQuantityProductID;
        
        if (currentMostQuantityID != -1 && currentMostQuantityID != LastMostQuantityProductID)
        {
            // On the first product seen, previous is made equal to current, so the blend shows no
            // visible change. Later, previous keeps the ID applied last: with a last ID of 4 and a
            // current ID of 9, previous is 4 and current is 9.
            LastMostQuantityProductID = (LastMostQuantityProductID == -1) ? currentMostQuantityID : LastMostQuantityProductID;

            var currentData = Game.Configurations.Baking.LooseProducts.FindLooseProductRenderData(currentMostQuantityID);
            var previousData = Game.Configurations.Baking.LooseProducts.FindLooseProductRenderData(LastMostQuantityProductID);

            UpdateSurfaceVisuals(currentData, previousData);
        }

        // The ID is recorded even when it is unchanged or -1, so the next event compares against
        // it.
        LastMostQuantityProductID = currentMostQuantityID;
    }

    private void UpdateSurfaceMaterialBySushi()
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sushi))
        {
            return;
        }

        var currentMostQuantityID = looseObjectsHolder.MostQuantityProductID;

        // Same rule as the baking path, but the render data comes from the sushi configuration.
        if (currentMostQuantityID != -1 && currentMostQuantityID != LastMostQuantityProductID)
        {
            LastMostQuantityProductID = (LastMostQuantityProductID == -1) ? currentMostQuantityID : LastMostQuantityProductID;

            var currentData = Game.Configurations.Sushi.LooseProducts.FindLooseProductRenderData(currentMostQuantityID);
            var previousData = Game.Configurations.Sushi.LooseProducts.FindLooseProductRenderData(LastMostQuantityProductID);

            UpdateSurfaceVisuals(currentData, previousData);
        }

        LastMostQuantityProductID = currentMostQuantityID;
    }

    /// <summary>
    /// Loads the current product's colour and maps into the main slots and the previous product's
    /// into the Previous slots. The shader then blends between them through _PreviousToMainLerp.
    /// </summary>
    private void UpdateSurfaceVisuals(Baking.LooseProductRenderData currentData, Baking.LooseProductRenderData previousData)
    {
        currentData.SetColorInMaterial(SurfaceMaterial, "_Color");
        currentData.SetAlbedoInMaterial(SurfaceMaterial, "_MainTex");
        currentData.SetNormalInMaterial(SurfaceMaterial, "_NormalMap");
        currentData.SetMetallicInMaterial(SurfaceMaterial, "_MetallicGlossTex", "_UseMetallicTex", "_MetallicValue", "_GlossinesValue");
        
        previousData.SetColorInMaterial(SurfaceMaterial, "_PreviousColor");
        previousData.SetAlbedoInMaterial(SurfaceMaterial, "_PreviousMainTex");
        previousData.SetNormalInMaterial(SurfaceMaterial, "_PreviousNormalMap");
        previousData.SetMetallicInMaterial(SurfaceMaterial, "_PreviousMetallicGlossTex", "_UsePreviousMetallicTex", "_PreviousMetallicValue", "_PreviousGlossinessValue");

        // Stopping the running blend first keeps two coroutines from writing the blend value at
        // once. The blend runs on Game.Coroutines rather than on this component.
        if (SurfaceTextureSwapLerpCoroutineHandler != null)
        {
            Game.Coroutines.StopCoroutine(SurfaceTextureSwapLerpCoroutineHandler);
        }
        
        SurfaceTextureSwapLerpCoroutineHandler = SurfaceTextureSwapLerpCoroutine();
        Game.Coroutines.StartCoroutine(SurfaceTextureSwapLerpCoroutineHandler);
    }

    /// <summary>
    /// Raises _PreviousToMainLerp from 0 to 1 over surfaceTextureSwapSeconds of frame time; 0.5
    /// seconds at 60 frames per second is about 30 steps. The loop stops short of 1, so the final
    /// line sets exactly 1, and a duration of 0 or less jumps straight there.
    /// </summary>
    private IEnumerator SurfaceTextureSwapLerpCoroutine()
    {
        float currentTime = 0;
        
        while (currentTime < surfaceTextureSwapSeconds)
        {
            SurfaceMaterial.SetFloat("_PreviousToMainLerp", Mathf.Clamp01(currentTime / surfaceTextureSwapSeconds));
            currentTime += Time.deltaTime;

            yield return null;
        }

        SurfaceMaterial.SetFloat("_PreviousToMainLerp", 1);
    }
    #endregion
}
