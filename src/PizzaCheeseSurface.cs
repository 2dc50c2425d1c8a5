/*
 * Draws a pizza's melted-cheese surface from a cheese camera's content render texture, and
 * rebuilds its albedo, normal and metallic-smoothness-AO maps when asked. Awake gives both
 * renderers their own material copies, creates the three render textures and subscribes to the
 * pizza's decoration events. Start clones the surface mesh, shares the clone with the helper
 * filter and projects its UVs into the camera's viewport. Decoration events register renderers
 * with the camera controller and raise a refresh flag, which Update consumes with a single
 * multi-target blit. BakeSurfaceMesh reads the content texture back and displaces vertices,
 * freezing the current height into geometry.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;

public class PizzaCheeseSurface : MonoBehaviour
{
    [SerializeField]
    private PizzaBase ownerPizza;

    [SerializeField]
    private PizzaCheeseCameraController cheeseCameraController;

    [SerializeField]
    private MeshRenderer surfaceMeshRenderer;

    [SerializeField]
    private MeshRenderer helperSurfaceMeshRenderer;

    [SerializeField]
    private MeshFilter surfaceMeshFilter;

    [SerializeField]
    private MeshFilter surfaceHelperMeshFilter;

    [SerializeField]
    private Material texturesGeneratorMaterial;

    /// <summary>
    /// Width and height in pixels of each generated texture, read once in Awake.
    /// </summary>
    [SerializeField]
    private int generatedTexturesSize = 1024;

    /// <summary>
    /// Shared mesh captured in Start before the filter clones it; BakeSurfaceMesh copies from it,
    /// so baking needs Start to have run.
    /// </summary>
    private Mesh OriginalSurfaceMesh { get; set; }
    /// <summary>
    /// Per-object clone, drawn by both the main and the helper filter and destroyed in OnDestroy.
    /// </summary>
    private Mesh SurfaceMeshInstance { get; set; }

    private Material SurfaceMaterial { get; set; }
    private Material HelperSurfaceMaterial { get; set; }

    private RenderTexture generatedAlbedoTexture;
    private RenderTexture generatedNormalTexture;
    private RenderTexture generatedMetallicSmoothnessAOTexture;
    /// <summary>
    /// Color buffers of the three generated textures, bound in this index order as simultaneous
    /// render targets.
    /// </summary>
    private RenderBuffer[] TexturesGenerationRenderBuffers { get; set; }
    /// <summary>
    /// Set by decoration and cheese events and cleared by the next Update, so several events in one
    /// frame cause one regeneration.
    /// </summary>
    private bool ShouldRefreshGeneratedTextures { get; set; }

    public Renderer SurfaceMeshRenderer => surfaceMeshRenderer;

    /// <summary>
    /// Each bake starts from a fresh copy of the original mesh, so repeated bakes never stack
    /// displacement.
    /// </summary>
    [ContextMenu("Bake Surface Mesh")]
    public void BakeSurfaceMesh()
    {
        Mesh newSurfaceMeshInstance = Instantiate(OriginalSurfaceMesh);
        newSurfaceMeshInstance.name = OriginalSurfaceMesh.name;

        // Local bounds map each vertex's x and z onto 0..1 coordinates in the height texture.
        Bounds meshLocalBounds = newSurfaceMeshInstance.bounds;
        Vector3[] meshVertices = newSurfaceMeshInstance.vertices;
        Vector3[] meshNormals = newSurfaceMeshInstance.normals;

        Texture2D heightSamplingTexture = CreateHeightSamplingTexture();

        // Vertical gap between the camera's far clip plane and the surface; a sampled depth equal
        // to this gap leaves a vertex in place.
        float farClipPlaneExcess = Mathf.Abs(cheeseCameraController.FarClipPlaneWorldPositionY - surfaceMeshRenderer.transform.position.y);

        for (int i = 0; i < meshVertices.Length; i++)
        {
            Vector3 vertex = meshVertices[i];

            // InverseLerp clamps, so a vertex at bounds.min.x gives 0 and one at max.x gives 1.
            float horizontalNormalizedPosition = Mathf.InverseLerp(meshLocalBounds.min.x, meshLocalBounds.max.x, vertex.x);
            float verticalNormalizedPosition = Mathf.InverseLerp(meshLocalBounds.min.z, meshLocalBounds.max.z, vertex.z);

            // With red 0.5, distance 0.2 and excess 0.05 this gives 0.05 and moves the vertex
            // outward along its normal; red 0 gives -0.05 and pulls it inward.
            float depthToVertexDiff = heightSamplingTexture.GetPixelBilinear(horizontalNormalizedPosition, verticalNormalizedPosition).r * cheeseCameraController.RenderDistance - farClipPlaneExcess;

            meshVertices[i] = vertex + meshNormals[i] * depthToVertexDiff;
        }

        newSurfaceMeshInstance.vertices = meshVertices;
        // Passing true frees the CPU copy, so script can no longer read this mesh's vertices.
        newSurfaceMeshInstance.UploadMeshData(true);

        // Only the main filter gets the baked mesh; the helper filter keeps the clone from Start.
        surfaceMeshFilter.sharedMesh = newSurfaceMeshInstance;

        Destroy(heightSamplingTexture);
    }

    protected virtual void Awake()
    {
        // Reading .material creates a copy; assigning it as sharedMaterial binds the renderer to
        // that copy, so per-frame property changes touch only this surface and OnDestroy must free
        // it.
        SurfaceMaterial = surfaceMeshRenderer.material;
        surfaceMeshRenderer.sharedMaterial = SurfaceMaterial;

        HelperSurfaceMaterial = helperSurfaceMeshRenderer.material;
        helperSurfaceMeshRenderer.sharedMaterial = HelperSurfaceMaterial;

        generatedAlbedoTexture = new RenderTexture(generatedTexturesSize, generatedTexturesSize, 0, RenderTextureFormat.ARGB32);
        generatedNormalTexture = new RenderTexture(generatedTexturesSize, generatedTexturesSize, 0, RenderTextureFormat.ARGB32);
        generatedMetallicSmoothnessAOTexture = new RenderTexture(generatedTexturesSize, generatedTexturesSize, 0, RenderTextureFormat.ARGB32);

        TexturesGenerationRenderBuffers = new RenderBuffer[3];
        TexturesGenerationRenderBuffers[0] = generatedAlbedoTexture.colorBuffer;
        TexturesGenerationRenderBuffers[1] = generatedNormalTexture.colorBuffer;
        TexturesGenerationRenderBuffers[2] = generatedMetallicSmoothnessAOTexture.colorBuffer;

        // Removed in OnDestroy with the same handlers.
        ownerPizza.PizzaIngredientsComponent.OnDecorationProductAdded += HandleOnDecorationItemAdded;
        ownerPizza.PizzaIngredientsComponent.OnDecorationProductRemoved += HandleOnDecorationItemRemoved;
    }

    protected virtual void Start()
    {
        // Must be read before .mesh, which clones the mesh and makes the clone the filter's shared
        // mesh.
        OriginalSurfaceMesh = surfaceMeshFilter.sharedMesh;
        SurfaceMeshInstance = surfaceMeshFilter.mesh;
        // Both filters draw one instance, so the UVs written next apply to the helper surface as
        // well.
        surfaceHelperMeshFilter.sharedMesh = SurfaceMeshInstance;

        // UVs are projected only here, so they match the positions of surface and camera at Start.
        UpdateSurfaceMeshInstanceUV();
    }

    protected virtual void Update()
    {
        // Properties are set first, so the generator material has current texture arrays before
        // any blit.
        UpdateSurfaceMaterialProperties();

        if (ShouldRefreshGeneratedTextures)
        {
            // Binds all three generated textures as color targets; Blit with a null source then
            // draws the generator material as a full-screen pass into them.
            Graphics.SetRenderTarget(TexturesGenerationRenderBuffers, generatedAlbedoTexture.depthBuffer);
            texturesGeneratorMaterial.SetTexture("_ContentTex", cheeseCameraController.ContentRenderTexture);
            Graphics.Blit(null, texturesGeneratorMaterial);
        }

        ShouldRefreshGeneratedTextures = false;
    }

    /// <summary>
    /// Frees the material copies, render textures and mesh clone this component made, then detaches
    /// from the pizza's events.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Destroy(SurfaceMaterial);
        Destroy(HelperSurfaceMaterial);

        Destroy(generatedAlbedoTexture);
        Destroy(generatedNormalTexture);
        Destroy(generatedMetallicSmoothnessAOTexture);

        Destroy(SurfaceMeshInstance);
        ownerPizza.PizzaIngredientsComponent.OnDecorationProductAdded -= HandleOnDecorationItemAdded;
        ownerPizza.PizzaIngredientsComponent.OnDecorationProductRemoved -= HandleOnDecorationItemRemoved;
    }

    /// <summary>
    /// Maps each vertex to the content camera's viewport so the surface samples the content texture
    /// where the camera sees it; a vertex at the center of the view gets UV (0.5, 0.5).
    /// </summary>
    private void UpdateSurfaceMeshInstanceUV()
    {
        Vector2[] newMeshUV = SurfaceMeshInstance.uv;
        Vector3[] meshVertices = SurfaceMeshInstance.vertices;

        for (int i = 0; i < meshVertices.Length; i++)
        {
            Vector3 worldVertexPosition = surfaceMeshFilter.transform.TransformPoint(meshVertices[i]);
            Vector3 cameraViewportPoint = cheeseCameraController.ContentRenderCamera.WorldToViewportPoint(worldVertexPosition);

            // Converting Vector3 to Vector2 drops the viewport depth in z.
            newMeshUV[i] = cameraViewportPoint;
        }

        SurfaceMeshInstance.uv = newMeshUV;
    }

    private void UpdateSurfaceMaterialProperties()
    {
        // Recomputed every frame from current positions, and both materials receive the same depth
        // parameters.
        float farClipPlaneExcess = Mathf.Abs(cheeseCameraController.FarClipPlaneWorldPositionY - surfaceMeshRenderer.transform.position.y);
        SurfaceMaterial.SetFloat("_DepthCameraRenderDistance", cheeseCameraController.RenderDistance);
        SurfaceMaterial.SetFloat("_DepthCameraFarClipPlaneExcess", farClipPlaneExcess);
        SurfaceMaterial.SetTexture("_ContentTexture", cheeseCameraController.ContentRenderTexture);

        SurfaceMaterial.SetTexture("_MainTex", generatedAlbedoTexture);
        SurfaceMaterial.SetTexture("_NormalTex", generatedNormalTexture);
        SurfaceMaterial.SetTexture("_MetallicSmoothnessAOTex", generatedMetallicSmoothnessAOTexture);

        // Generator arrays are assigned only while the pizza service and its cheese resources
        // exist; otherwise the material keeps its previous textures.
        if (Game.Services.TryGetService(out PizzaService pizzaService) &&
            pizzaService.CheeseResourcesManager != null)
        {
            texturesGeneratorMaterial.SetTexture("_MainTexStage0Array", pizzaService.CheeseResourcesManager.AlbedoTextureStage0Array);
            texturesGeneratorMaterial.SetTexture("_MainTexStage1Array", pizzaService.CheeseResourcesManager.AlbedoTextureStage1Array);
            texturesGeneratorMaterial.SetTexture("_MainTexStage2Array", pizzaService.CheeseResourcesManager.AlbedoTextureStage2Array);
            texturesGeneratorMaterial.SetTexture("_MainTexStage3Array", pizzaService.CheeseResourcesManager.AlbedoTextureStage3Array);
            texturesGeneratorMaterial.SetTexture("_NormalTexArray", pizzaService.CheeseResourcesManager.NormalTexture2DArray);
            texturesGeneratorMaterial.SetTexture("_MetallicSmoothnessTexArray", pizzaService.CheeseResourcesManager.MetallicSmoothnessTexture2DArray);
            texturesGeneratorMaterial.SetTexture("_AmbientOcclusionTexArray", pizzaService.CheeseResourcesManager.AmbientOcclusionTexture2DArray);
        }

        HelperSurfaceMaterial.SetFloat("_DepthCameraRenderDistance", cheeseCameraController.RenderDistance);
        HelperSurfaceMaterial.SetFloat("_DepthCameraFarClipPlaneExcess", farClipPlaneExcess);
        HelperSurfaceMaterial.SetTexture("_ContentTexture", cheeseCameraController.ContentRenderTexture);
    }

    /// <summary>
    /// Copies the content render texture into a readable linear RGBA32 Texture2D of the same size,
    /// which the caller must destroy.
    /// </summary>
    private Texture2D CreateHeightSamplingTexture()
    {
        int textureDataWidth = cheeseCameraController.ContentRenderTexture.width;
        int textureDataHeight = cheeseCameraController.ContentRenderTexture.height;

        // ReadPixels reads from the active render texture, so the previous one is saved here and
        // restored afterwards.
        var oldNonTemporaryRenderTextureRef = RenderTexture.active;

        RenderTexture.active = cheeseCameraController.ContentRenderTexture;

        Texture2D newTextureData = new Texture2D(textureDataWidth, textureDataHeight, TextureFormat.RGBA32, false, true);
        newTextureData.ReadPixels(new Rect(0, 0, newTextureData.width, newTextureData.height), 0, 0, false);
        newTextureData.Apply();

        RenderTexture.active = oldNonTemporaryRenderTextureRef;

        return newTextureData;
    }

    /// <summary>
    /// Cheese flags a regeneration and joins the cheese camera at once if it is already melting,
    /// otherwise when MeltingBegan fires; any other non-null item becomes a minimum-height
    /// renderer, and null is ignored.
    /// </summary>
    private void HandleOnDecorationItemAdded(IPizzaDecorationProduct decorationItem)
    {

        if (decorationItem is IPizzaDecorationCheeseProduct cheeseProduct)
        {
            ShouldRefreshGeneratedTextures = true;

            if (cheeseProduct.IsMelting)
            {
                surfaceMeshRenderer.enabled = true;
                helperSurfaceMeshRenderer.enabled = true;
                cheeseCameraController.AddCheeseRenderer(cheeseProduct.CheeseSurfaceMeshRenderer);
            }
            else
            {
                cheeseProduct.MeltingBegan += HandleOnCheeseProductMeltingBegan;
            }

            // Subscribed whether or not the cheese is melting; removed in
            // HandleOnDecorationItemRemoved.
            cheeseProduct.ThermalGoodnessRatioChanged += HandleOnCheeseProductThermalGoodnessRatioChanged;
        }
        else if (decorationItem != null)
        {
            cheeseCameraController.AddMinimumHeightRenderer(decorationItem.MainMeshRenderer);
        }
    }

    private void HandleOnDecorationItemRemoved(IPizzaDecorationProduct decorationItem)
    {
        // Cheese drops its melting and thermal handlers, and leaves the cheese camera only if it
        // was registered there by melting.
        if (decorationItem is IPizzaDecorationCheeseProduct cheeseProduct)
        {
            cheeseProduct.MeltingBegan -= HandleOnCheeseProductMeltingBegan;
            cheeseProduct.ThermalGoodnessRatioChanged -= HandleOnCheeseProductThermalGoodnessRatioChanged;

            if (cheeseProduct.IsMelting)
            {
                cheeseCameraController.RemoveCheeseRenderer(cheeseProduct.CheeseSurfaceMeshRenderer);
            }
        }
        else if (decorationItem != null)
        {
            cheeseCameraController.RemoveMinimumHeightRenderer(decorationItem.MainMeshRenderer);
        }
    }

    /// <summary>
    /// Does the same as the melting branch of HandleOnDecorationItemAdded, for cheese that starts
    /// melting after it was added.
    /// </summary>
    private void HandleOnCheeseProductMeltingBegan(IPizzaDecorationCheeseProduct cheeseProduct)
    {
        surfaceMeshRenderer.enabled = true;
        helperSurfaceMeshRenderer.enabled = true;
        cheeseCameraController.AddCheeseRenderer(cheeseProduct.CheeseSurfaceMeshRenderer);
        ShouldRefreshGeneratedTextures = true;
    }

    /// <summary>
    /// Asks the camera to re-render its content, then flags the generated maps for rebuilding.
    /// </summary>
    private void HandleOnCheeseProductThermalGoodnessRatioChanged(IPizzaDecorationCheeseProduct cheeseProductComponent)
    {
        cheeseCameraController.RequestRefreshContentTexture();
        ShouldRefreshGeneratedTextures = true;
    }
}
