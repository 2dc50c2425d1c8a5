/*
 * Paints the grating trail onto the wasabi surface as the brush moves. Movement distance
 * accumulates across calls. Each time it reaches distanceBetweenPaints, stamps are spread evenly
 * along the latest segment and the used distance is subtracted, keeping the remainder for the next
 * move. Each stamp positions the mesh, raycasts down onto the paint collider, paints through
 * PaintManager into a temporary buffer and refreshes the visuals.
 */
using UnityEngine;

namespace Sushi {
    public class WasabiGraterBrush : MonoBehaviour {
        [SerializeField]
        private GameObject brushMeshObject;
        [SerializeField]
        private BrushData brushData;
        [SerializeField]
        private float distanceBetweenPaints;

        [SerializeField]
        private WasabiGraterVisuals visuals;

        private float accumulatedDistance;

        public void ResetLocalPosition(
            Vector3 newLocalPosition) {
            // Jumps the mesh without accumulating distance or painting, so a reset does not leave
            // a stroke.
            brushMeshObject.transform.localPosition = newLocalPosition;
        }

        /// <summary>
        /// Distance is measured from the mesh object's local position, which this method moves to
        /// the new position after each step.
        /// </summary>
        public void MoveToLocalPosition(Vector3 newLocalPosition) {
            Vector3 previousPosition = brushMeshObject.transform.localPosition;
            float distance =
                Vector3.Distance(previousPosition, newLocalPosition);
            accumulatedDistance += distance;

            if (accumulatedDistance >= distanceBetweenPaints) {
                PaintUsingCurrentPath(previousPosition, newLocalPosition);
            }
            brushMeshObject.transform.localPosition = newLocalPosition;
        }

        private void PaintUsingCurrentPath(
            Vector3 previousPosition,
            Vector3 newPosition) {
            if (accumulatedDistance < distanceBetweenPaints) {
                return;
            }

            // Example: a spacing of 0.1, a leftover of 0.05 and a 0.27 move give 0.32. That makes
            // 3 stamps, at 1/3, 2/3 and the end of the segment, and leaves 0.02 for the next move.
            int amountOfPaints =
                Mathf.FloorToInt(
                    accumulatedDistance / distanceBetweenPaints);
            for (int i = 0; i < amountOfPaints; i++) {
                float paintNormalized = (i + 1) / (float)amountOfPaints;
                Vector3 paintedPosition =
                    Vector3.Lerp(
                        previousPosition,
                        newPosition,
                        paintNormalized);
                // Each stamp faces along the segment from its start, which sets the brush's yaw
                // for the paint call.
                Vector3 paintedLocalRotation =
                    paintedPosition - previousPosition;
                TryPaintOnVisuals(
                    paintedPosition,
                    Quaternion.LookRotation(
                        paintedLocalRotation,
                        Vector3.up));
            }

            accumulatedDistance -=
                amountOfPaints * distanceBetweenPaints;
        }

        private void TryPaintOnVisuals(
            Vector3 localPosition,
            Quaternion localDirection) {
            PaintData paintData = GetPaintData();

            // Moving the mesh here is temporary during the loop; MoveToLocalPosition sets the
            // final position afterwards.
            brushMeshObject.transform.localPosition = localPosition;
            brushMeshObject.transform.localRotation = localDirection;

            // Casts straight down from one unit above the brush. If the ray misses the paint
            // collider, nothing is painted.
            var ray = new Ray(brushMeshObject.transform.position + Vector3.up, Vector3.down);
            if (!paintData.Collider.Raycast(ray, out RaycastHit hitInfo, float.MaxValue)) {
                return;
            }

            // The buffer matches the mask texture's descriptor and is released after the paint
            // calls.
            RenderTexture brushBuffer = RenderTexture.GetTemporary(
                visuals.PaintedMaskRenderTexture.descriptor);

            PaintInfoData paintInfoData = GetPaintInfoData(paintData, hitInfo);

            PaintManager.Me.Paint(paintInfoData, ref brushBuffer, false);
            float brushRotationAngle =
                brushMeshObject.transform.rotation.eulerAngles.y;
            PaintManager.Me.Paint(
                paintInfoData,
                brushRotationAngle,
                ref brushBuffer,
                false);

            visuals.UpdateMaterials();
            RenderTexture.ReleaseTemporary(brushBuffer);
        }

        private PaintData GetPaintData() {
            // Prefers the clone when ClonedObject tests true, and falls back to the original
            // PaintData otherwise.
            return
                visuals.PaintData.ClonedObject
                    ? visuals.PaintData.ClonedObject
                    : visuals.PaintData;
        }

        private PaintInfoData GetPaintInfoData(
            PaintData paintData, RaycastHit hitInfo) {
            // The paint origin sits 0.1 units above the hit point and projects straight down.
            Vector3 hitPointTransformPosition = hitInfo.point + Vector3.up * 0.1f;

            return new PaintInfoData(
                hitInfo,
                brushData,
                hitPointTransformPosition,
                Vector3.down,
                null,
                paintData.Id);
        }
    }
}
