/*
 * A spawn point that turns placed items by 90 degrees when that lets more copies fit its active
 * area, and draws that area in the editor.
 */
using UnityEngine;

namespace Sushi
{
    public class SushiProductsContainerSpawnPoint : SpawnPoint
    {
        [SerializeField] Bounds activeAreaBounds;

        public override bool ProvideMoveEndSetup => true;

        public override Quaternion GetMoveEndRotation(IMovable movable)
        {
            var containerWidth = activeAreaBounds.size.x;
            var containerLength = activeAreaBounds.size.z;
            var movableWidth = movable.LocalSpaceBounds.size.x;
            var movableLength = movable.LocalSpaceBounds.size.z;
            // Counts grid slots for each orientation: a 30 by 20 area with a 10 by 15 item gives 3
            // by 1 = 3 unturned and 2 by 2 = 4 turned, so the item is turned; ties also turn it.
            var rotationOption1PerSlotCount = Mathf.Floor(containerWidth / movableWidth) * Mathf.Floor(containerLength / movableLength);
            var rotationOption2PerSlotCount = Mathf.Floor(containerWidth / movableLength) * Mathf.Floor(containerLength / movableWidth);

            if (rotationOption1PerSlotCount > rotationOption2PerSlotCount) return transform.rotation;

            return transform.rotation * Quaternion.Euler(0, 90, 0);
        }

        void OnDrawGizmosSelected()
        {
            var prevColor = Gizmos.color;
            var prevMatrix = Gizmos.matrix;

            Gizmos.color = Color.green;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(activeAreaBounds.center, activeAreaBounds.size);

            Gizmos.matrix = prevMatrix;
            Gizmos.color = prevColor;
        }
    }
}
