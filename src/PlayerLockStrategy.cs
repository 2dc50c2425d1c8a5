/*
 * Locks the player for a configured time and completes its strategy right away, without waiting
 * for the lock to end.
 */
using System;

/// <summary>
/// Class to support Player Lock mechanic
/// </summary>
public class PlayerLockStrategy : BaseContextStrategy
{
    /// <summary>
    /// Lock duration after scaling by the controller's speed multiplier. Example: 2 with a
    /// multiplier of 0.5 gives 1.
    /// </summary>
    public float Context_LockTime { get; set; }

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        // Set properties according to ProferyData
        Context_LockTime = GetFloatPropertyValue(strategy, "Context_LockTime") * ContextStrategyController.Me.ContextsSpeedMutlipier;

        // The depth-of-field lerp uses the same scaled duration as the lock.
        Player.Me.LerpDof(null, 0f, Context_LockTime);

        IsInitialized = true;
        callback?.Invoke();

        Stand tempStand = null;

        // A temporary stand is created only when no stand is locked, and the lock's callback
        // destroys it. If a stand was already locked, tempStand stays null and nothing is
        // destroyed.
        if (Stand.LockedStand == null)
        {
            tempStand = Game.KitchenServices.Stands.CreateTemporaryStand();
            Stand.LockedStand = tempStand;
        }

        Player.Me.Lock(() => 
        {
            if (tempStand != null)
            {
                UnityEngine.Object.Destroy(tempStand.gameObject);
            }
        }, Context_LockTime);

        // Runs as soon as Lock is started, not after Context_LockTime.
        strategy.Complete();
        return this;
    }
}
