/*
 * Sets physics flags on the source and destination context objects from strategy properties and,
 * if the source movable is in the player's hand, releases it from the main spawn point on the next
 * frame. Every property is a float that Convert.ToBoolean reads as a flag. For each side an
 * IPhysicsObject component takes precedence, and a bare Rigidbody is used only when none is
 * present. If the flag is set, the source's collision detection is switched off for the strategy's
 * lifetime, and OnDestroy switches it back on.
 */
using System;


using UnityEngine;

using LanleTix;

/// <summary>
/// Context strategy that unregisters the current movable from the player's hand.
/// </summary>
public class UnregisterMovableStrategy : BaseContextStrategy
{
    /// <summary>
    /// Each value is a flag: 0 gives false and any other value gives true, so 1 and 0.5 both give
    /// true.
    /// </summary>
    [ShowWhen(nameof(IsCS), null)]
    public float Context_SrcUseGravity { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_SrcIsKinematic { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_DestUseGravity { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_DestIsKinematic { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_SourceDisableDetectCollisions { get; set; }


    /// <summary>
    /// Cached in ExecuteContext so that OnDestroy can reach the same source components when it
    /// re-enables collisions.
    /// </summary>
    private IMovable _movableObject;
    private Rigidbody _srcRigidbody;
    private Rigidbody _destRigidbody;
    private IPhysicsObject _srcPhysicsObject;
    private IPhysicsObject _destPhysicsObject;


    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_SrcUseGravity = GetFloatPropertyValue(strategy, nameof(Context_SrcUseGravity));
        Context_SrcIsKinematic = GetFloatPropertyValue(strategy, nameof(Context_SrcIsKinematic));

        Context_DestUseGravity = GetFloatPropertyValue(strategy, nameof(Context_DestUseGravity));
        Context_DestIsKinematic = GetFloatPropertyValue(strategy, nameof(Context_DestIsKinematic));

        Context_SourceDisableDetectCollisions = GetFloatPropertyValue(strategy, nameof(Context_SourceDisableDetectCollisions));

        _movableObject = srcData.GetComponent<IMovable>();

        _srcRigidbody = srcData.GetComponent<Rigidbody>();
        _srcPhysicsObject = srcData.GetComponent<IPhysicsObject>();

        _destRigidbody = destData.GetComponent<Rigidbody>();
        _destPhysicsObject = destData.GetComponent<IPhysicsObject>();

        // Uses the physics object when present and otherwise the Rigidbody; with neither
        // component, nothing is disabled.
        if (_srcPhysicsObject != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions)) _srcPhysicsObject.SetDetectCollisions(false);
        else if (_srcRigidbody != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions)) _srcRigidbody.detectCollisions = false;

        if (_srcPhysicsObject != null)
        {
            _srcPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_SrcUseGravity));
            _srcPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_SrcIsKinematic));
        }
        else if (_srcRigidbody != null)
        {
            _srcRigidbody.useGravity = Convert.ToBoolean(Context_SrcUseGravity);

            _srcRigidbody.IsKinematicExtended(Convert.ToBoolean(Context_SrcIsKinematic));
        }

        if (_destPhysicsObject != null)
        {
            _destPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_DestUseGravity));
            _destPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_DestIsKinematic));
        }
        else if (_destRigidbody != null)
        {
            _destRigidbody.useGravity = Convert.ToBoolean(Context_DestUseGravity);

            _destRigidbody.IsKinematicExtended(Convert.ToBoolean(Context_DestIsKinematic));
        }

        // Initialize(true) is called here only, inside the deferred callback, so when the movable
        // is not in hand this method returns without initializing.
        if (_movableObject != null && Game.KitchenServices.KitchenInput.IsInPlayerHand(_movableObject))
        {
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                Player.Me.MainSpawnPoint.UnregisterMovable();
                Initialize(true);
            });
        }

        return this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Sets detection to true rather than restoring the earlier value. If ExecuteContext never
        // ran, the cached components are null and the flag is 0, so nothing happens.
        if (_srcPhysicsObject != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions)) _srcPhysicsObject.SetDetectCollisions(true);
        else if (_srcRigidbody != null && Convert.ToBoolean(Context_SourceDisableDetectCollisions)) _srcRigidbody.detectCollisions = true;
    }
}
