/*
 * Lets the player slide a movable object across a horizontal plane with strategy axes while a
 * context runs. ExecuteContext caches the object's MovablePhysics, an anchor point and a reset
 * position, and registers the movable with the controller. FixedUpdate then builds a clamped
 * offset, turns it by the camera's heading and places the rigidbody on each physics step.
 * ResetTransform tweens the object back and stops that placement until the tween ends, and
 * OnComplete clears the registered movable.
 */
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using LanleTix;

public class ControlSquareStrategy : BaseContextStrategy
{
    public float Context_ClampValueZ { get; set; }
    public float Context_ClampValueX { get; set; }
    public float Context_IsMovePositionOrNot { get; set; }
    private MovablePhysics _movablePhysics;
    private Sequence _resetPositionTween;
    private Vector2 _mouseDelta;
    private Vector2 _mouseDeltaMultiplied;
    /// <summary>
    /// Offset built up from the axes, relative to the camera's heading. x and z stay within
    /// ±Context_ClampValueX and ±Context_ClampValueZ, and y is never changed from zero.
    /// </summary>
    private Vector3 _mousePosTranslate;
    private Vector3 _position;
    private Vector3 _startPosition;
    private Vector3 defaultResetPosition;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        Context_ClampValueZ = GetFloatPropertyValue(strategy, "Context_ClampValueZ");
        Context_ClampValueX = GetFloatPropertyValue(strategy, "Context_ClampValueX");
        Context_IsMovePositionOrNot = GetFloatPropertyValue(strategy, "Context_IsMovePositionOrNot");
        _movablePhysics = srcData.GetComponent<MovablePhysics>();
        // Anchor the offset is added to. With no destination object the anchor is the world
        // origin.
        _startPosition = DestData != null ? DestData.GetStartPosition(SrcData.Type).position : Vector3.zero;
        defaultResetPosition = SrcData.transform.position;
        _mousePosTranslate = Vector3.zero;
        ContextStrategyController.Me.CurrentMovable = _movablePhysics.Movable;
        IsInitialized = true;
        if (callback != null) callback();
        return this;
    }

    protected override void Update()
    {
        base.Update();

        if (!CanExecuteContext() || _movablePhysics.IsNull()) return;

        Game.Input.Throw.GetButtonDown(true, "context_12");
    }

    protected override void FixedUpdate()
    {
        if (!CanExecuteContext()) return;

        // If the movable has been destroyed during the context, the context is closed rather than
        // left running with nothing to move.
        if (_movablePhysics.IsNull())
        {
            ContextStrategyController.Me.CloseCurrentContext();
            return;
        }

        _movablePhysics.MoveRigidbody.isKinematic = true;

        // With an axis held at 1, the offset grows by 1 × 0.005 × 0.5 = 0.0025 per physics step,
        // so a clamp value of 1 is reached after 400 steps.
        _mouseDelta = new Vector2(Game.Input.StrategyHorizontal.GetAxis(), Game.Input.StrategyVertical.GetAxis()) * 0.005f;
        _mouseDeltaMultiplied = _mouseDelta * 0.5f;
        _mousePosTranslate.z += _mouseDeltaMultiplied.y;
        _mousePosTranslate.x += _mouseDeltaMultiplied.x;
        _mousePosTranslate.z = Mathf.Clamp(_mousePosTranslate.z, -Context_ClampValueZ, Context_ClampValueZ);
        _mousePosTranslate.x = Mathf.Clamp(_mousePosTranslate.x, -Context_ClampValueX, Context_ClampValueX);
        if(Game.Input.Throw.GetButtonDown())
        {
            ResetTransform();
        }

        // Only the camera's horizontal heading is used, so pitching the view does not tilt the
        // plane of motion. The object's current height is kept below.
        var viewDirection = new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z);
        _position = _startPosition + Quaternion.LookRotation(viewDirection, Vector3.up) * new Vector3(_mousePosTranslate.x, _mousePosTranslate.y, _mousePosTranslate.z);
        if (_movablePhysics != null && _resetPositionTween == null)
        {
            // A value of zero sets the position directly. Any other value uses MovePosition, which
            // moves the kinematic body to the target through the physics step.
            if(Context_IsMovePositionOrNot == 0f)
            {
                _movablePhysics.MoveRigidbody.position = new Vector3(_position.x, SrcData.transform.position.y, _position.z);
            }
            else
            {
                _movablePhysics.MoveRigidbody.MovePosition(new Vector3(_position.x, SrcData.transform.position.y, _position.z));
            }
        }
    }

    public void ResetTransform()
    {
        // A reset that is already running is not restarted. While _resetPositionTween is set,
        // FixedUpdate skips placement so it does not overwrite the tween.
        if (_resetPositionTween != null) return;
        _resetPositionTween = DOTween.Sequence().Append(_movablePhysics.transform.DOLocalMove(defaultResetPosition, 0.25f)).
        OnComplete(() =>
       {
           var comp = GetComponent<MoveYStrategy>();
           if (comp != null) comp.CurrentLevel = -1;
           // Zeroing the offset and clearing the tween reference lets placement resume from the
           // anchor itself.
           _mousePosTranslate = Vector3.zero;
           _resetPositionTween = null;
       });
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        ContextStrategyController.Me.CurrentMovable = null;
    }
}
