using System;

/// <summary>
/// Class to support Player Focus Lock mechanic
/// </summary>
public class PlayerMoveUnlockStrategy : BaseContextStrategy
{
    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
        UnityEngine.Debug.Log("UnLock");
        callback?.Invoke();
        IsInitialized = true;

        strategy.Complete();
        return this;
    }
}
