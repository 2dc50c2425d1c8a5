/*
 * Finds the point on a snap collider that is nearest to a world position. SetCollider picks the
 * first collider on this object or its children.
 */
using UnityEngine;

namespace Baking
{
    public class FillingSnapController : MonoBehaviour
    {
        [SerializeField]
        private Collider snapDetectionCollider;

        public void SetCollider()
        {
            this.snapDetectionCollider = this.GetComponentInChildren<Collider>();
        }

        public Vector3 GetSnapPosition(Vector3 worldPosition)
        {
            // Uses the collider's own world position and rotation; a point already inside the
            // collider comes back unchanged.
            return Physics.ClosestPoint(worldPosition,
                this.snapDetectionCollider,
                this.snapDetectionCollider.transform.transform.position,
                this.snapDetectionCollider.transform.rotation);
        }
    }
}
