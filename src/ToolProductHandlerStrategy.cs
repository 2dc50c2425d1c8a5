/*
 * Watches the roll of a held tool while the context is active. It releases the product part held
 * by its ToolProductHandler once the tool leans past Context_AngleTreshold to either side. It also
 * releases the part when the strategy completes.
 */
using System;
using UnityEngine;

public class ToolProductHandlerStrategy : BaseContextStrategy
{
    public float Context_AngleTreshold { get; set; }

    private MovableTool _movableObject;
    private ToolProductHandler _hand;
    private Rigidbody _rigibody;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_AngleTreshold = GetFloatPropertyValue(strategy, "Context_AngleTreshold");

        _movableObject = srcData.GetComponent<MovableTool>();
        _hand = srcData.GetComponent<ToolProductHandler>();
        // The tool's move rigidbody is cached here, and Update reads its rotation every frame.
        _rigibody = _movableObject.PhysicsController.MoveRigidbody;

        // There is no setup animation, so the callback fires and the strategy initializes
        // immediately.
        callback?.Invoke();
        IsInitialized = true;

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        float axisZ = _rigibody.rotation.eulerAngles.z;

        // Euler z lies in [0, 360), so one side reads as small values and the other as values just
        // under 360. With a threshold of 30, z = 45 or z = 320 releases the part, while z = 10 or
        // z = 350 does not. Exactly 180 matches neither clause.
        if (axisZ > Context_AngleTreshold && axisZ < 180f ||
            axisZ < 360f - Context_AngleTreshold && axisZ > 180f)
        {
            if (_hand.CurrentProductPart != null)
            {
                ResetHandTool();
            }
        }
    }

    protected override void OnComplete()
    {
        ResetHandTool();
    }

    private void ResetHandTool()
    {
        // Collision entry is turned off even when the hand holds nothing.
        _hand.CanCollisionEnter = false;

        if (_hand.CurrentProductPart != null)
        {
            // Objects listed in NullParentWhenInHand are unparented, the product bones become
            // non-kinematic, and then the hand is cleared.
            _hand.CurrentProductPart.NullParentWhenInHand.ForEach(value => value.transform.SetParent(null));
            _hand.SetKinematicInAllProductBones(false);
            _hand.Clear();
        }
    }
}
