/*
 * Picks a clickable under the on-screen virtual cursor. UpdateTarget casts a ray from the cursor's
 * screen position and stores the hit, and the TryGet methods read that stored hit by type or by
 * component. Show and Hide drive the shared kitchen cursor, and Hide also clears the target so no
 * stale hit is reported.
 */
using CS;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class VirtualCursorSelector {
        private const int RAYCAST_DISTANCE = 10;
        private Clickable highlightedObject;
        private Clickable currentTarget;
        private bool layerMaskOverriden;
        private LayerMask layerMaskOverride;

        public bool IsShown =>
            GUIKitchen.Me.WorldSpaceVirtualCursor.IsShown;

        /// <summary>
        /// The override stays in force for the life of this selector; no method restores the
        /// default mask.
        /// </summary>
        public void SetLayerMask(LayerMask layerMask) {
            layerMaskOverride = layerMask;
            layerMaskOverriden = true;
        }

        public void UpdateTarget() {
            // Without an override, only the IngredientArea layer is hit, up to 10 units away.
            int layerMask =
                layerMaskOverriden
                    ? (int)layerMaskOverride
                    : LayerMask.GetMask("IngredientArea");
            RaycastHelpers.TryHitFromScreenPosition(
                GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position,
                RAYCAST_DISTANCE,
                layerMask,
                null,
                out currentTarget,
                out _);
        }

        public void Clear() {
            currentTarget = null;
        }

        public void Show() {
            WorldSpaceVirtualCursor cursor = CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor;
            // The size callback reports the GUI's actual width and reference height, read each
            // time the callback is invoked.
            cursor.Init(
                null,
                () => new Vector2(
                    GUIKitchen.Me.actualWidth,
                    GUIKitchen.Me.referenceHeight));
            cursor.ResetToCenter();
            cursor.Show();
        }

        public void Hide() {
            GUIKitchen.Me.WorldSpaceVirtualCursor.Hide();
            Clear();
        }

        public bool TryGetTarget<T>(out T target)
            where T : Clickable {
            if (currentTarget is T castedTarget) {
                target = castedTarget;
                return true;
            }

            target = null;
            return false;
        }

        public bool TryGetTargetComponent<T>(out T targetComponent) {
            if (currentTarget != null) {
                return currentTarget.TryGetComponent(out targetComponent);
            }

            targetComponent = default;
            return false;
        }
    }
}
