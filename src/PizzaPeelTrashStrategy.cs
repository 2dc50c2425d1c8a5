/*
 * Discards from a pizza peel at a trash spawn point: the pizza on the peel is moved to the trash
 * or, failing that, a dumpable peel is moved itself, and the strategy then completes.
 */
using Pizza;
using UnityEngine;

public class PizzaPeelTrashStrategy : BaseContextStrategy
{
    private PizzaPeel PizzaPeel { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }
    
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        // The destination supplies the peel and the source supplies the trash point.
        PizzaPeel = destData.GetComponent<PizzaPeel>();
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        // If either component is missing, the callback runs and the controller returns to its
        // default strategy without completing.
        if(PizzaPeel == null  || TrashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        if(PizzaPeel.AttachedPizza != null)
        {
            LanleTix.Singleton<ActionsManager>.Me.Move(PizzaPeel.AttachedPizza, TrashSpawnPoint, null, null, -1f);
        }
        else if(PizzaPeel.CanDump)
        {
            LanleTix.Singleton<ActionsManager>.Me.Move(PizzaPeel, TrashSpawnPoint, null, null, -1f);
        }
        Strategy.Complete();
        return this;
    }

}
