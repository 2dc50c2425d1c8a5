/*
 * Reads a rotate time and three Euler angles from the strategy and tweens the source object's
 * MovablePhysics transform to that rotation. Once the tween finishes, it calls Initialize(true).
 * When srcData has no MovablePhysics, no tween starts and Initialize is not called here.
 */
using DG.Tweening;
using UnityEngine;


/// <summary>
/// 
///     Rotates MovablePhysics to startRotation, then initializes the strategy.
/// 
/// </summary>
public class AbsoluteRotationToSTart : BaseContextStrategy {


    public float Context_RotateTime { get; set; }

    public float Context_AddRotationX { get; set; }
    public float Context_AddRotationY { get; set; }
    public float Context_AddRotationZ { get; set; }

    private Vector3 _startRotation = Vector3.zero;
    private MovablePhysics _movablePhysics;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null) {
        
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime");
        Context_AddRotationX = GetFloatPropertyValue(strategy, "Context_AddRotationX");
        Context_AddRotationY = GetFloatPropertyValue(strategy, "Context_AddRotationY");
        Context_AddRotationZ = GetFloatPropertyValue(strategy, "Context_AddRotationZ");

        // Despite the AddRotation names, these values are an absolute target. DORotate turns to
        // them, not by them: (0, 90, 0) ends at yaw 90 whatever the starting rotation.
        _startRotation = new Vector3(Context_AddRotationX, Context_AddRotationY, Context_AddRotationZ);
        _movablePhysics = srcData.GetComponent<MovablePhysics>();

        if (_movablePhysics != null) {
            // SetUpdate follows the controller's UseUnscaledTime flag. When the flag is set, the
            // tween keeps running while Time.timeScale is 0.
            _movablePhysics.transform.DORotate(_startRotation, Context_RotateTime).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
                .OnComplete(() => {
                    Initialize(true);
                });
        }
        return this;
    }
}
