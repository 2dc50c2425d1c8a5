/*
 * Moves the grater handle over the grating area and forwards its motion and the progress to the
 * product visuals.
 */
using UnityEngine;

namespace Sushi {
    public class WasabiGraterHandle : MonoBehaviour {
        [SerializeField]
        private WasabiGraterProductVisuals productVisuals;
        [SerializeField]
        private Vector3 localStartPosition;
        [SerializeField]
        private Vector3 localEndPosition;

        public void Activate() {
            productVisuals.Activate();
        }

        public void Deactivate() {
            productVisuals.Deactivate();
        }

        public void ResetLocalPosition(Vector3 newLocalPosition) {
            transform.localPosition = newLocalPosition;
        }

        public void MoveToLocalPosition(Vector3 newLocalPosition) {
            Vector3 previousPosition = transform.localPosition;
            transform.localPosition = newLocalPosition;
            // Passes the reverse of the movement, so the product texture scrolls opposite to the
            // handle.
            productVisuals.AddPositionDelta(previousPosition - newLocalPosition);
        }

        public void UpdateByProgress(float progress01) {
            // Slides the product from the start position to the end position as progress grows; at
            // 0.5 it sits halfway.
            productVisuals.transform.localPosition =
                Vector3.Lerp(
                    localStartPosition, localEndPosition, progress01);
            productVisuals.UpdateVisualsByProgress(progress01);
        }
    }
}
