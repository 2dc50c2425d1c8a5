/*
 * Moves a tool over a rice surface and, while the tool is lowered, carries heightmap content with
 * it: each frame it copies and cuts through the stamp tool before moving, then pastes after
 * moving. Activate sets up the target surface, the two heights and a stamp render texture.
 * MoveToPosition and SetLowered steer the tool. Update eases the position and a tilt toward their
 * targets. Deactivate drops the surface and destroys the stamp texture, so the stamp calls need an
 * active tool.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class NoriRiceSpreadingTool : Clickable
    {
        [SerializeField] private float movementSpeed = 10f;
        [SerializeField] private float rotationSpeed = 10f;
        [SerializeField] private NoriRiceSurfaceStampTool stampTool;
        [SerializeField] private Transform rotatingTransform;
        [SerializeField] private int stampRTSize;
        /// <summary>
        /// Exists only between Activate and Deactivate. It is shown read-only in the inspector so
        /// the live texture can be watched.
        /// </summary>
        [SerializeField, ReadOnly] private RenderTexture stampRT;

        private Vector3 targetPosition;
        private Quaternion targetLocalRotation;
        private NoriRiceSurface noriRiceSurface;
        private bool isLowered;
        private float liftedHeight;
        private float loweredHeight;

        public bool IsActive { get; private set; }

        public void Activate(NoriRiceSurface noriRiceSurface, float liftedHeight, float loweredHeight)
        {
            // A second Activate without Deactivate would replace stampRT without destroying the
            // old one, so it throws instead.
            if (IsActive)
            {
                throw new InvalidOperationException("Can't activate because is active.");
            }
            
            IsActive = true;
            this.noriRiceSurface = noriRiceSurface;
            this.liftedHeight = liftedHeight;
            this.loweredHeight = loweredHeight;
            // The texture is square with side stampRTSize. The helper turns on random write so
            // compute shaders can write into it.
            stampRT = CreateRenderTexture(stampRTSize, RenderTextureFormat.ARGB32);
            // Both targets start at the current pose, so the first Update does not ease toward
            // values left from an earlier activation.
            targetPosition = transform.position;
            targetLocalRotation = Quaternion.identity;
        }

        private RenderTexture CreateRenderTexture(int size, RenderTextureFormat textureFormat)
        {
            // The zero depth argument gives the texture no depth buffer, since it only holds
            // colour data.
            return new RenderTexture(size, size, 0, textureFormat)
            {
                enableRandomWrite = true,
            };
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                throw new InvalidOperationException("Can't deactivate because is not active.");
            }
            
            IsActive = false;
            noriRiceSurface = null;
            // After this, the stamp methods would dereference a null surface, so callers must not
            // use them until Activate runs again.
            Destroy(stampRT);
        }

        [ContextMenu("Copy Stamp")]
        public void CopyStamp()
        {
            // Each of the three stamp methods marks the surface dirty afterwards. This makes its
            // properties checker recompute from the changed heightmap.
            stampTool.CopyStamp(noriRiceSurface.SurfaceSkinnedMeshRenderer,
                                noriRiceSurface.HeightmapRT,
                                stampRT);
            noriRiceSurface.SetDirty();
        }
        
        [ContextMenu("Cut Stamp")]
        public void CutStamp()
        {
            stampTool.CutStamp(noriRiceSurface.SurfaceSkinnedMeshRenderer,
                               noriRiceSurface.HeightmapRT);
            noriRiceSurface.SetDirty();
        }
        
        [ContextMenu("Paste Stamp")]
        public void PasteStamp()
        {
            stampTool.PasteStamp(noriRiceSurface.SurfaceSkinnedMeshRenderer,
                                 stampRT,
                                 noriRiceSurface.HeightmapRT);
            noriRiceSurface.SetDirty();
        }

        public void SetLowered(bool isLowered)
        {
            this.isLowered = isLowered;
        }

        public void MoveToPosition(Vector3 newPosition)
        {
            // The caller's y is ignored. Height always comes from the lowered or lifted value
            // given to Activate.
            newPosition.y = isLowered ? loweredHeight : liftedHeight;
            targetPosition = newPosition;

            var currentLocalPosition = noriRiceSurface.transform.InverseTransformPoint(transform.position);
            var targetLocalPosition = noriRiceSurface.transform.InverseTransformPoint(targetPosition);
            // The delta is current minus target in the surface's local space, with y flattened.
            // For example, current local z 0 and target z 2 give delta z -2, which picks a 45°
            // tilt about x; an equal z gives no tilt.
            var localDelta = (currentLocalPosition - targetLocalPosition).With(y: 0.0f);

            if (localDelta.z == 0.0f)
            {
                targetLocalRotation = Quaternion.identity;
                return;
            }
            
            targetLocalRotation = localDelta.z < 0.0f ? Quaternion.Euler(45.0f, 0.0f, 0.0f) : Quaternion.Euler(-45.0f, 0.0f, 0.0f);
        }

        protected virtual void Update()
        {
            // An inactive tool neither moves nor touches the heightmap.
            if (!IsActive)
            {
                return;
            }

            // Copy and cut happen at the pose from before this frame's move. Paste happens after
            // the move, so a lowered tool moves the cut content along with it.
            if (isLowered)
            {
                CopyStamp();
                CutStamp();
            }

            // Lerp with t = deltaTime * movementSpeed closes a fixed share of the remaining gap
            // each frame. At 60 fps and speed 10, t is about 0.17. Lerp clamps t to 1, so very low
            // frame rates snap to the target.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * movementSpeed);
            
            //this biases the local z rotation when the z moment is relative to the incline
            rotatingTransform.localRotation = Quaternion.Slerp(rotatingTransform.localRotation, targetLocalRotation, Time.deltaTime * rotationSpeed);
            
            if (isLowered)
            {
                PasteStamp();
            }
        }
    }
}
