/*
 * Hands the source object to ActionsManager.Pick and sets the physics state of the source and
 * destination once the pick finishes. Each option is a float read from the strategy data and
 * treated as a flag. Source collision detection can be switched off before the pick and is
 * switched back on in the pick callback, which then calls Initialize(true). On either object an
 * IPhysicsObject component takes precedence over a plain Rigidbody.
 */
using System;
using UnityEngine;

/// <summary>
/// Class that registers objects as temporary parents
/// </summary>
public class RegisterMovableStrategy : BaseContextStrategy
{
    #region Private variables
    /// <summary>
    /// The source's IMovable, passed to Pick.
    /// </summary>
    private IMovable _movableObject;

    private Rigidbody _srcRigidbody;
    private Rigidbody _destRigidbody;
    /// <summary>
    /// When present, these wrappers are used instead of the Rigidbody fields.
    /// </summary>
    private IPhysicsObject _srcPhysicsObject;
    private IPhysicsObject _destPhysicsObject;

    #endregion

    #region Public properties
    /// <summary>
    /// Flags stored as floats: Convert.ToBoolean turns 0 into false and any other value into true.
    /// </summary>
    public float Context_SrcUseGravity              { get; set; }
    public float Context_SrcIsKinematic             { get; set; }
    public float Context_DestUseGravity             { get; set; }
    public float Context_DestIsKinematic            { get; set; }
    public float Context_SourceDisableDetectCollisions { get; set; }
    #endregion
    
    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy = null, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_SrcUseGravity   = GetFloatPropertyValue(strategy, "Context_SrcUseGravity");
        Context_SrcIsKinematic  = GetFloatPropertyValue(strategy, "Context_SrcIsKinematic");
        Context_DestUseGravity  = GetFloatPropertyValue(strategy, "Context_DestUseGravity");
        Context_DestIsKinematic = GetFloatPropertyValue(strategy, "Context_DestIsKinematic");
        Context_SourceDisableDetectCollisions = GetFloatPropertyValue(strategy, "Context_SourceDisableDetectCollisions");

        // Without a source there is nothing to pick, so Initialize(true) runs at once. The flags
        // have already been read by this point.
        if (SrcData == null)
        {
            Initialize(true);
            return this;
        }

        _movableObject          = SrcData.GetComponent<IMovable>();
        _srcRigidbody           = SrcData.GetComponent<Rigidbody>();
        _srcPhysicsObject       = SrcData.GetComponent<IPhysicsObject>();
        // Destination components are fetched only when there is destination data; the callback
        // checks IsDestData again before using them.
        if (IsDestData) {
            _destRigidbody          = DestData.GetComponent<Rigidbody>();
            _destPhysicsObject      = DestData.GetComponent<IPhysicsObject>();
        }

        // Collision detection stays off from here until the Pick callback restores it under the
        // same flag.
        if (_srcPhysicsObject != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions))
        {
            _srcPhysicsObject.SetDetectCollisions(false);
        }
        else if (_srcRigidbody != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions))
        {
            _srcRigidbody.detectCollisions = false;
        }

        // The pick lock is released before calling Pick.
        ActionsManager.Me.PickIsLocked = false;
        ActionsManager.Me.Pick(_movableObject, () =>
        {
            if (_srcPhysicsObject != null)
            {
                _srcPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_SrcUseGravity));
                _srcPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_SrcIsKinematic));
            }
            else if (_srcRigidbody != null)
            {
                _srcRigidbody.useGravity = Convert.ToBoolean(Context_SrcUseGravity);
                _srcRigidbody.isKinematic = Convert.ToBoolean(Context_SrcIsKinematic);
            }

            if (IsDestData && _destPhysicsObject != null)
            {
                _destPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_DestUseGravity));
                _destPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_DestIsKinematic));
            }
            else if (IsDestData && _destRigidbody != null && _destRigidbody.tag != "Repairable")
            {
                // Rigidbodies tagged "Repairable" on the destination are left unchanged; a
                // destination IPhysicsObject gets the flags regardless of tag.
                _destRigidbody.useGravity = Convert.ToBoolean(Context_DestUseGravity);
                _destRigidbody.isKinematic = Convert.ToBoolean(Context_DestIsKinematic);
            }

            if (_srcPhysicsObject != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions))
            {
                _srcPhysicsObject.SetDetectCollisions(true);
            }
            else if (_srcRigidbody != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions))
            {
                _srcRigidbody.detectCollisions = true;
            }

            // Runs inside the Pick callback, so it happens when Pick invokes it rather than when
            // ExecuteContext returns.
            Initialize(true);
        }, null, true, false);

        return this;
    }
}
