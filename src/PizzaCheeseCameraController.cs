/*
 * Keeps two helper cameras, one drawing a minimum-height map and one drawing the cheese content
 * texture, and redraws each one only after its inputs changed. Every add, remove or clear of
 * renderers is passed to the matching camera and raises that camera's refresh flag. LateUpdate
 * redraws the flagged cameras and then lowers both flags. Callers can also raise the content flag
 * directly when the content changed without any renderer being added or removed.
 */
using UnityEngine;

public class PizzaCheeseCameraController : MonoBehaviour
{
    [SerializeField]
    private PizzaCheeseMinimumHeightCamera minimumHeightCamera;
    [SerializeField]
    private PizzaCheeseContentProcessingCamera contentProcessingCamera;

    /// <summary>
    /// Both flags start true, so each texture is drawn in the first LateUpdate even if no renderer
    /// has been registered yet.
    /// </summary>
    private bool ShouldRefreshMinimumHeightmap { get; set; } = true;
    private bool ShouldRefreshContentTexture { get; set; } = true;

    public Camera ContentRenderCamera => contentProcessingCamera.RenderCamera;
    public RenderTexture ContentRenderTexture => contentProcessingCamera.ContentRenderTexture;
    public float NearClipPlaneWorldPositionY => contentProcessingCamera.NearClipPlaneWorldPositionY;
    public float FarClipPlaneWorldPositionY => contentProcessingCamera.FarClipPlaneWorldPositionY;
    public float RenderDistance => contentProcessingCamera.RenderDistance;

    public void AddMinimumHeightRenderer(Renderer renderer)
    {
        minimumHeightCamera.AddMinimumHeightRenderer(renderer);
        ShouldRefreshMinimumHeightmap = true;
    }

    public void RemoveMinimumHeightRenderer(Renderer renderer)
    {
        minimumHeightCamera.RemoveMinimumHeightRenderer(renderer);
        ShouldRefreshMinimumHeightmap = true;
    }

    public void AddCheeseRenderer(Renderer renderer)
    {
        contentProcessingCamera.AddCheeseRenderer(renderer);
        ShouldRefreshContentTexture = true;
    }

    public void RemoveCheeseRenderer(Renderer renderer)
    {
        contentProcessingCamera.RemoveCheeseRenderer(renderer);
        ShouldRefreshContentTexture = true;
    }
    
    public void RequestRefreshContentTexture()
    {
        ShouldRefreshContentTexture = true;
    }

    public void ClearMinimumHeightRenderers()
    {
        minimumHeightCamera.ClearMinimumHeightRenderers();
        ShouldRefreshMinimumHeightmap = true;
    }

    public void ClearCheeseRenderers()
    {
        contentProcessingCamera.ClearCheeseRenderers();
        ShouldRefreshContentTexture = true;
    }

    /// <summary>
    /// Because this runs after every Update, a request made anywhere earlier in the frame is drawn
    /// in that same frame rather than the next.
    /// </summary>
    protected virtual void LateUpdate()
    {
        // Optimization for only refreshing the textures when needed
        if (ShouldRefreshMinimumHeightmap)
        {
            minimumHeightCamera.RedrawMinimumHeightmap();
        }

        if (ShouldRefreshContentTexture)
        {
            contentProcessingCamera.RedrawContentTexture();
        }

        // Reset the flag
        ShouldRefreshMinimumHeightmap = false;
        // Both flags are cleared after the redraws, so a request raised from inside a redraw call
        // is not kept for the next frame.
        ShouldRefreshContentTexture = false;
    }
}
