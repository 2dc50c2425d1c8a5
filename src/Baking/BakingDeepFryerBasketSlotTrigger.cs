/*
 * Polls a box-shaped volume at a fixed real-time interval and exposes whether any collider on the
 * chosen layers overlaps it, ignoring colliders under a given parent. The BoxCollider only
 * supplies the shape: it is disabled, and a coroutine started in OnEnable and stopped in OnDisable
 * runs Physics.OverlapBox with the collider's world center, rotation and size.
 */
using UnityEngine;
using System.Collections;
using LanleTix;

namespace Baking
{
    public class BakingDeepFryerBasketSlotTrigger : MonoBehaviour
    {
        [SerializeField] private float triggerCheckSecondsIntervals;
        [SerializeField] private BoxCollider triggerBoxCollider;
        [SerializeField] private Transform commonParentToIgnoreCollisions;
        [SerializeField] private LayerMask layersToCheckCollision;
        
        public bool IsAnythingIn { get; private set; }

        protected virtual void Awake()
        {
            // Disabled so it does not act as a physics trigger; its center and size are still read
            // for the overlap query.
            triggerBoxCollider.enabled = false;
        }

        protected virtual void OnEnable()
        {
            StartCoroutine(TriggerUpdateCoroutine());
        }

        protected virtual void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator TriggerUpdateCoroutine()
        {
            while (true)
            {
                // The first check runs as soon as the component is enabled, then after each wait.
                // Between checks, and after the component is disabled, the property keeps the last
                // result.
                IsAnythingIn = CheckIsAnythingIn();
                // The wait uses real time, so the polling rate does not depend on Time.timeScale.
                yield return new WaitForSecondsRealtime(triggerCheckSecondsIntervals);
            }
        }

        private bool CheckIsAnythingIn()
        {
            Vector3 triggerWorldCenterPosition = triggerBoxCollider.transform.TransformPoint(triggerBoxCollider.center);
            Quaternion triggerRotation = triggerBoxCollider.transform.rotation;
            Vector3 triggerWorldHalfExtents = GetTriggerWorldSize() * 0.5f;
            Collider[] colliders = Physics.OverlapBox(triggerWorldCenterPosition, triggerWorldHalfExtents, triggerRotation, layersToCheckCollision);
            foreach (Collider collider in colliders)
            {
                // Colliders parented under commonParentToIgnoreCollisions are skipped, so the
                // first collider from anywhere else makes the result true.
                if (!LanleTix.Utils.HasParent(collider.transform, commonParentToIgnoreCollisions))
                    return true;
            }

            return false;
        }

        private Vector3 GetTriggerWorldSize()
        {
            Vector3 localSize = triggerBoxCollider.size;
            // Each local axis, scaled by the box size, is carried into world space and its length
            // is taken. This includes the hierarchy's scale but cancels rotation; for example,
            // size (1, 2, 1) under scale (2, 1, 3) gives (2, 2, 3).
            Vector3 worldSizeX = triggerBoxCollider.transform.TransformVector(Vector3.Scale(localSize, Vector3.right));
            Vector3 worldSizeY = triggerBoxCollider.transform.TransformVector(Vector3.Scale(localSize, Vector3.up));
            Vector3 worldSizeZ = triggerBoxCollider.transform.TransformVector(Vector3.Scale(localSize, Vector3.forward));

            return new Vector3(
                worldSizeX.magnitude,
                worldSizeY.magnitude,
                worldSizeZ.magnitude
            );
        }
    }
}
