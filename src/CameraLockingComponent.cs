/*
 * Inspector-configured MonoBehaviour that supplies what CameraLocking reads from a lock target:
 * the camera pose, tween duration, field of view and whether input stays blocked while locked.
 * Every value is exposed read-only.
 */
using UnityEngine;

    public class CameraLockingComponent : MonoBehaviour, ILockableByCameraData
    {
        [Header("Lock data")]
        [SerializeField] protected float _lockTime;
        public Transform DesiredCameraTransform {
            get {
                // Falls back to this object's own transform when no custom transform is assigned.
                // Unity's null check also treats a destroyed transform as missing.
                if (CustomDesiredCameraTransform != null)
                    return CustomDesiredCameraTransform;
                else
                    return transform;
            }
        }
        [SerializeField] protected Transform CustomDesiredCameraTransform;
        public float LockTime {
            get {
                return _lockTime;
            }
        }
        [SerializeField] protected float _desiredFOV;
        public float DesiredFOV {
            get {
                return _desiredFOV;
            }
        }
        [SerializeField] protected bool _blockInput;
        public bool BlockInput {
            get {
                return _blockInput;
            }
        }
    }
