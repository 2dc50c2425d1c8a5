/*
 * Shows the product being grated. Its texture offset scrolls with handle movement, and an animator
 * float follows grating progress.
 */
using UnityEngine;

namespace Sushi {
    public class WasabiGraterProductVisuals : MonoBehaviour {
        [SerializeField]
        private GameObject visualsRoot;
        [SerializeField]
        private Renderer offsetToApplyRenderer;
        [SerializeField]
        private string offsetToApplyTextureName;
        [SerializeField]
        private float offsetSpeed;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private string gratingProgressPropertyName;

        private Vector2 currentOffset;

        public void AddPositionDelta(
            Vector3 positionDelta) {
            // Only x and z count. A delta of (0.2, 0, -0.1) with an offsetSpeed of 2 shifts the
            // offset by (0.4, -0.2).
            currentOffset +=
                new Vector2(positionDelta.x, positionDelta.z) * offsetSpeed;
            // Renderer.material returns this renderer's own material instance, so only this
            // product's texture scrolls.
            offsetToApplyRenderer.material.SetTextureOffset(
                offsetToApplyTextureName,
                currentOffset);
        }

        public void UpdateVisualsByProgress(float progress01) {
            animator.SetFloat(gratingProgressPropertyName, progress01);
        }

        public void Activate() {
            // Resets the scroll on each activation so a new grating starts unshifted.
            currentOffset = Vector2.zero;
            visualsRoot.gameObject.SetActive(true);
            offsetToApplyRenderer.material.SetTextureOffset(
                offsetToApplyTextureName,
                currentOffset);
        }

        public void Deactivate() {
            visualsRoot.gameObject.SetActive(false);
        }
    }
}
