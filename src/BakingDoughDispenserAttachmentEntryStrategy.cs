/*
 * Starts the dough dispenser attachment change. First it rotates the dispenser to face the
 * player's horizontal forward at a configured degrees-per-second speed. When that tween ends, it
 * builds a camera point from the dispenser's default camera settings, a depth-of-field target and
 * a temporary stand at the dispenser. It then locks the stand onto the camera point. The callback
 * and Strategy.Complete run only after the lock finishes, and OnDestroy removes the temporary
 * stand.
 */
using UnityEngine;
using DG.Tweening;
using Baking;

#pragma warning disable 0618
#pragma warning disable 0109

/// <summary>
/// 
///     Allow to start change of baking dough dispenser attachment.
/// 
/// </summary>
public class BakingDoughDispenserAttachmentEntryStrategy : BaseContextStrategy
{
    public float Context_RotateDegreeSpeed { get; set; }
    public float Context_StandLockTime { get; set; }
    
    private BakingDoughDispenser _doughDispenser;
    private BakingDoughDispenserAttachment _doughAttachment;

    private Transform _cameraPoint;
    private Stand _stand;
    private bool _isTempStand;

    private GameObject _tempDofTarget;


    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, 
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_RotateDegreeSpeed = GetFloatPropertyValue(strategy, "Context_RotateDegreeSpeed") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
        Context_StandLockTime = GetFloatPropertyValue(strategy, "Context_StandLockTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;

        _doughDispenser = SrcData.GetComponent<BakingDoughDispenser>();
        _doughAttachment = DestData.GetComponent<BakingDoughDispenserAttachment>();

        TriggerRotateToStart(strategy, callback);

        return this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only a stand created by TriggerStandLock is destroyed, so before the rotation finishes
        // there is nothing to remove.
        if (_isTempStand)
        {
            UnityEngine.Object.Destroy(_stand.gameObject);
        }

    }

    private void TriggerRotateToStart(ContextStrategies strategy, System.Action callback)
    {
        // Because up × (forward × up) equals forward minus its vertical part, the look direction
        // is the player's forward flattened onto the ground plane. For example, forward (0, -0.5,
        // 0.866) becomes (0, 0, 0.866).
        var normal = Vector3.Cross(Player.Me.transform.forward, Vector3.up);
        var from = Quaternion.LookRotation(Vector3.Cross(Vector3.up, normal), Vector3.up);

        // Duration is angle over speed, so 90° at 180°/s takes 0.5 s. An already aligned dispenser
        // gets a zero-length tween.
        var calculatedDuration = Quaternion.Angle(_doughDispenser.transform.rotation, from) / Context_RotateDegreeSpeed;

        _doughDispenser.transform.DORotate(from.eulerAngles, calculatedDuration)
            .SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime).OnComplete(() =>
            {
                TriggerStandLock(strategy, callback);
            });
    }

    private void TriggerStandLock(ContextStrategies strategy, System.Action callback)
    {
        // The camera point is a root-level object that copies the pose of
        // SrcData.DefaultCameraSettings. Stand.Lock moves the camera to it.
        _cameraPoint = new GameObject().transform;

        Transform from = SrcData.DefaultCameraSettings;

        _cameraPoint.SetParent(null);

        _tempDofTarget = new GameObject();
        _tempDofTarget.transform.position = SrcData.transform.position;

        _cameraPoint.position = from.position;
        _cameraPoint.rotation = from.rotation;

        Stand newStand = Game.KitchenServices.Stands.CreateTemporaryStand();
        newStand.transform.position = SrcData.transform.position;
        newStand.transform.rotation = SrcData.transform.rotation;

        _stand = newStand;
        _isTempStand = true;
        // The depth-of-field change runs over the same Context_StandLockTime as the lock, focusing
        // on the dispenser's position.
        _stand.LerpDof(_tempDofTarget.transform, 32f, Context_StandLockTime);

        // IsInitialized is set before locking starts, while Strategy.Complete waits for the lock
        // callback.
        IsInitialized = true;
        _stand.Lock(_cameraPoint, () =>
        {
            // The camera point is destroyed after the lock completes. The null check skips it if
            // Unity has already destroyed the object.
            if (_cameraPoint != null)
            {
                UnityEngine.Object.Destroy(_cameraPoint.gameObject);
            }

            callback?.Invoke();
            Strategy.Complete();
        }, Context_StandLockTime);
    }
}
