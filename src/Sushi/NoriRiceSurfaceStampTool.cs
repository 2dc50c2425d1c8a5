/*
 * Copies, cuts and pastes a rectangular region of painted render textures by drawing a skinned
 * renderer's shared mesh through PaintManager with one of three material instances. The tool's own
 * transform defines the stamp rectangle: its world-to-local matrix, reversed forward direction,
 * size and forward clip distances are pushed into the chosen material right before each draw. Copy
 * clears the stamp texture and draws the source into it. Cut and paste first copy the texture
 * being drawn into to a temporary texture, so the shader can sample the old contents while the
 * draw writes to the original, and then release that copy. Awake creates the material instances
 * that every public call uses, and OnDestroy destroys them.
 */
using UnityEngine;

namespace Sushi
{
    public class NoriRiceSurfaceStampTool : MonoBehaviour
    {
        /// <summary>
        /// Width and height of the stamp rectangle in the tool's local XY plane; it is sent as
        /// _BrushWorldSize and drawn by the gizmo.
        /// </summary>
        [SerializeField] 
        private Vector2 size;

        /// <summary>
        /// Sent unchanged as _ForwardClipDistances to all three materials.
        /// </summary>
        [SerializeField] 
        private Vector2 forwardClipDistances;
        
        [SerializeField] 
        private Material copyStampMaterial;
        
        [SerializeField] 
        private Material cutStampMaterial;
        
        [SerializeField] 
        private Material pasteStampMaterial;

        /// <summary>
        /// Only copy and cut take a mask vector; the paste material is given none.
        /// </summary>
        [SerializeField] 
        private Vector4 copyStampMaterialMaskVector;
        
        [SerializeField] 
        private Vector4 cutStampMaterialMaskVector;
        
        private Material copyStampMaterialInstance;
        private Material cutStampMaterialInstance;
        private Material pasteStampMaterialInstance;

        private void Awake()
        {
            // Per-tool copies, so the SetTexture, SetMatrix and SetVector calls below do not
            // change the shared material assets.
            copyStampMaterialInstance = Instantiate(copyStampMaterial);
            cutStampMaterialInstance = Instantiate(cutStampMaterial);
            pasteStampMaterialInstance = Instantiate(pasteStampMaterial);
        }

        private void OnDestroy()
        {
            Destroy(copyStampMaterialInstance);
            Destroy(cutStampMaterialInstance);
            Destroy(pasteStampMaterialInstance);

            copyStampMaterialInstance = null;
            cutStampMaterialInstance = null;
            pasteStampMaterialInstance = null;
        }

        public void CopyStamp(SkinnedMeshRenderer skinnedMeshRenderer, RenderTexture sourceRT, RenderTexture stampRT)
        {
            // Clears the stamp first, so texels the copy draw does not touch hold no data left
            // from an earlier copy.
            PaintManager.ClearRT(stampRT);
            
            UpdateCopyStampMaterial(sourceRT);
            
            // Draws sub-mesh 0 with the renderer's local-to-world matrix straight into the stamp
            // texture.
            PaintManager.DrawMeshWithMaterialOnTarget(skinnedMeshRenderer.sharedMesh, skinnedMeshRenderer.localToWorldMatrix, copyStampMaterialInstance, 0, stampRT);
        }

        private void UpdateCopyStampMaterial(RenderTexture targetRT)
        {
            copyStampMaterialInstance.SetTexture("_TargetTex", targetRT);
                
            copyStampMaterialInstance.SetMatrix("_PaintingPlaneWorldToLocal", transform.worldToLocalMatrix);
            // The reversed forward vector of the tool is the direction passed to the shader.
            copyStampMaterialInstance.SetVector("_WorldDirection", -1 * transform.forward);
            
            copyStampMaterialInstance.SetVector("_BrushWorldSize", size);
            copyStampMaterialInstance.SetVector("_ForwardClipDistances", forwardClipDistances);
                
            copyStampMaterialInstance.SetVector("_StampMaskVector", copyStampMaterialMaskVector);
        }
        
        /// <summary>
        /// Modifies sourceRT in place, using a snapshot of its previous contents as the shader's
        /// input.
        /// </summary>
        public void CutStamp(SkinnedMeshRenderer skinnedMeshRenderer, RenderTexture sourceRT)
        {
            // The snapshot matches the source's descriptor, so the blit copies at the same size
            // and format.
            var sourceRTCache = RenderTexture.GetTemporary(sourceRT.descriptor);
            
            Graphics.Blit(sourceRT, sourceRTCache);
            
            // The material reads from the snapshot while the draw below writes into sourceRT, so
            // input and output are never the same texture.
            UpdateCutStampMaterial(sourceRTCache);
            
            PaintManager.DrawMeshWithMaterialOnTarget(skinnedMeshRenderer.sharedMesh, skinnedMeshRenderer.localToWorldMatrix, cutStampMaterialInstance, 0, sourceRT);
            
            // Released after the draw; skipping this would leak one temporary texture per cut.
            RenderTexture.ReleaseTemporary(sourceRTCache);
        }
        
        private void UpdateCutStampMaterial(RenderTexture targetRT)
        {
            cutStampMaterialInstance.SetTexture("_TargetTex", targetRT);
            
            cutStampMaterialInstance.SetMatrix("_PaintingPlaneWorldToLocal", transform.worldToLocalMatrix);
            cutStampMaterialInstance.SetVector("_WorldDirection", -1 * transform.forward);
            
            cutStampMaterialInstance.SetVector("_BrushWorldSize", size);
            cutStampMaterialInstance.SetVector("_ForwardClipDistances", forwardClipDistances);
            
            cutStampMaterialInstance.SetVector("_StampMaskVector", cutStampMaterialMaskVector);
        }

        /// <summary>
        /// Draws the stamp onto targetRT, with the shader also reading a snapshot of targetRT's
        /// previous contents.
        /// </summary>
        public void PasteStamp(SkinnedMeshRenderer skinnedMeshRenderer, RenderTexture stampRT, RenderTexture targetRT)
        {
            var targetRTCache = RenderTexture.GetTemporary(targetRT.descriptor);
            
            Graphics.Blit(targetRT, targetRTCache);
            
            // The stamp texture and the target snapshot are both bound, so the shader can combine
            // them before the draw overwrites targetRT.
            UpdatePasteStampMaterial(stampRT, targetRTCache);
            
            PaintManager.DrawMeshWithMaterialOnTarget(skinnedMeshRenderer.sharedMesh, skinnedMeshRenderer.localToWorldMatrix, pasteStampMaterialInstance, 0, targetRT);
            
            RenderTexture.ReleaseTemporary(targetRTCache);
        }
        
        private void UpdatePasteStampMaterial(RenderTexture stampRT, RenderTexture targetRT)
        {
            pasteStampMaterialInstance.SetTexture("_StampTex", stampRT);
            pasteStampMaterialInstance.SetTexture("_TargetTex", targetRT);
            
            pasteStampMaterialInstance.SetMatrix("_PaintingPlaneWorldToLocal", transform.worldToLocalMatrix);
            pasteStampMaterialInstance.SetVector("_WorldDirection", -1 * transform.forward);
            
            pasteStampMaterialInstance.SetVector("_BrushWorldSize", size);
            pasteStampMaterialInstance.SetVector("_ForwardClipDistances", forwardClipDistances);
        }

        /// <summary>
        /// Draws the stamp rectangle in the tool's local space as a flat box of size.x by size.y,
        /// then restores the gizmo matrix for other drawers.
        /// </summary>
        private void OnDrawGizmos()
        {
            var savedMatrix = Gizmos.matrix;
            
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(size.x, size.y, 0));
            
            Gizmos.matrix = savedMatrix;
        }
    }
}
