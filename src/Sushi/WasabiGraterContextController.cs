/*
 * Drives the wasabi grating minigame. Begin centres the handle and brush in the grating area and
 * resets progress. ProcessMinigameInput moves both by each input step, clamped to the area, and
 * adds the travelled distance to progress. End hides the product. The handle shows the product's
 * position and animation for the current progress, and the brush paints the trail.
 */
using System;
using UnityEngine;

namespace Sushi {
    [Serializable]
    public class WasabiGraterContextController : MonoBehaviour {
        [SerializeField]
        private WasabiGraterBrush brush;
        [SerializeField]
        private WasabiGraterVisuals visuals;

        [SerializeField]
        private WasabiGraterHandle graterHandle;
        [SerializeField]
        private SpawnPoint productMoveSpawnPoint;
        [SerializeField]
        private Rect gratingAreaRect;
        [SerializeField]
        private float progressMultiplier;

        private Vector3 previousLocalPosition;
        private Vector3 currentLocalPosition;

        public SpawnPoint ProductMoveSpawnPoint => productMoveSpawnPoint;

        public float CurrentProgress01 { get; private set; }

        public void Begin() {
            CurrentProgress01 = 0f;

            currentLocalPosition =
                new Vector3(
                    gratingAreaRect.center.x,
                    0f, gratingAreaRect.center.y);
            // Rect x maps to local x and rect y maps to local z. The brush reset leaves its
            // accumulated distance untouched.
            brush.ResetLocalPosition(currentLocalPosition);

            graterHandle.ResetLocalPosition(currentLocalPosition);
            graterHandle.Activate();
            graterHandle.UpdateByProgress(CurrentProgress01);
        }

        public void ProcessMinigameInput(Vector2 input) {
            // Order matters: UpdateProgress reads the previous and current positions that
            // UpdatePositions has just set.
            UpdatePositions(input);
            UpdateProgress();
            UpdateComponents();
        }

        private void UpdatePositions(Vector2 input) {
            Vector3 newLocalPosition =
                GetNewLocalPosition(input);

            graterHandle.MoveToLocalPosition(newLocalPosition);
            brush.MoveToLocalPosition(newLocalPosition);

            previousLocalPosition = currentLocalPosition;
            currentLocalPosition = newLocalPosition;
        }

        private Vector3 GetNewLocalPosition(Vector2 input) {
            Vector3 value =
                currentLocalPosition +
                new Vector3(input.x, 0f, input.y);
            // Example: an area x from -0.1 to 0.1, a current x of 0.08 and an input x of 0.05 give
            // 0.13, which is clamped to 0.1.
            value.x = Mathf.Clamp(
                value.x,
                gratingAreaRect.min.x,
                gratingAreaRect.max.x);
            value.z = Mathf.Clamp(
                value.z,
                gratingAreaRect.min.y,
                gratingAreaRect.max.y);

            return value;
        }

        private void UpdateProgress() {
            // Measures the clamped movement, so pushing against an edge adds no progress. In the
            // example above, only 0.02 counts.
            var distanceTraveled =
                (currentLocalPosition - previousLocalPosition).magnitude;
            // With a multiplier of 0.5, a 0.2 step adds 0.1; progress stops at 1.
            CurrentProgress01 = Mathf.Clamp01(
                CurrentProgress01 +
                distanceTraveled * progressMultiplier);
        }

        private void UpdateComponents() {
            graterHandle.UpdateByProgress(CurrentProgress01);
        }

        public void End() {
            graterHandle.Deactivate();
        }

        private void OnDrawGizmosSelected() {
            // Draws the area as a flat box in this transform's local space, then restores the
            // previous gizmo matrix.
            Matrix4x4 cachedMatrix = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(
                new Vector3(
                    gratingAreaRect.center.x,
                    0f,
                    gratingAreaRect.center.y),
                new Vector3(
                    gratingAreaRect.size.x,
                    0f,
                    gratingAreaRect.size.y));
            Gizmos.matrix = cachedMatrix;
        }
    }
}
