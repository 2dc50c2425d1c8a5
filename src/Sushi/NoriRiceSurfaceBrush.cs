/*
 * Paints into a render texture by drawing a skinned mesh with a brush material. The brush's own
 * transform defines the painting plane and direction, and its size and clip distances bound the
 * painted area. The gizmo draws that plane as a rectangle.
 */
using UnityEngine;

namespace Sushi
{
    public class NoriRiceSurfaceBrush : MonoBehaviour
    {
        [SerializeField] private Vector2 size;
        [SerializeField] private Vector2 forwardClipDistances;
        [SerializeField] private Material brushMaterial;
        
        public void DrawMeshOnRT(SkinnedMeshRenderer skinnedMeshRenderer,
                                 RenderTexture targetRT)
        {
            // The current contents are copied into a temporary texture that the material samples
            // as _TargetTex. This lets the shader read the previous values without reading from
            // the texture it draws into.
            var temporaryRT = RenderTexture.GetTemporary(targetRT.descriptor);
            Graphics.Blit(targetRT, temporaryRT);

            UpdateMaterial(temporaryRT);
            
            PaintManager.DrawMeshWithMaterialOnTarget(skinnedMeshRenderer.sharedMesh,
                                                      skinnedMeshRenderer.localToWorldMatrix,
                                                      brushMaterial,
                                                      0,
                                                      targetRT);
            // The temporary texture goes back to Unity's pool only after the draw has been issued.
            RenderTexture.ReleaseTemporary(temporaryRT);
        }

        private void UpdateMaterial(RenderTexture target)
        {
            brushMaterial.SetTexture("_TargetTex", target);
            brushMaterial.SetMatrix("_PaintingPlaneWorldToLocal", transform.worldToLocalMatrix);
            // The direction is the negated forward axis of the brush.
            brushMaterial.SetVector("_WorldDirection", -1.0f * transform.forward);
            brushMaterial.SetVector("_BrushWorldSize", size);
            brushMaterial.SetVector("_ForwardClipDistances", forwardClipDistances);
        }

        private void OnDrawGizmos()
        {
            var cachedMatrix = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;
            // The brush area is drawn in local XY, with size.x by size.y and no depth.
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(size.x, size.y, 0.0f));
            Gizmos.matrix = cachedMatrix;
        }
    }
}
