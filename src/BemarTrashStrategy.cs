/*
 * Handles a context action from a trash spawn point (source) onto a bemar (destination): a filled
 * bemar is cleared and reset to an empty state, an empty one is moved to the trash point, and the
 * strategy then completes.
 */
using System;
using Pizza;

public class BemarTrashStrategy : BaseContextStrategy
{
    private BemarBase Bemar { get; set; } 
    private TrashSpawnPoint TrashSpawnPoint { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        //src, dest
        Bemar = destData.GetComponent<BemarBase>();
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        // If either component is missing, the callback runs and the controller returns to the
        // default strategy without completing this one.
        if (Bemar == null || TrashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }
          
        if (!Bemar.IsEmpty)
        {
            Bemar.BemarContains.ClearContains();
            Bemar.BemarContains.Init(int.MinValue, 0f, BemarInsidesType.None);
        }
        else
        {
            LanleTix.Singleton<ActionsManager>.Me.Move(Bemar, TrashSpawnPoint);
        }

        Strategy.Complete();

        return this;
    }
}
