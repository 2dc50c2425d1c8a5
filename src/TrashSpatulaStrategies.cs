using System.Collections;
using System.Collections.Generic;

using Baking;

using LanleTix;

using UnityEngine;

/// <summary>
/// Context strategy of trash spatula type.
/// </summary>
public class TrashSpatulaStrategies : BaseContextStrategy
{
    private SpatulaController SpatulaController { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }


    /// <summary>
    /// Execute the context.
    /// If the spatula's trigger object list contain nothing, moves the active movable to the trash spawn point.
    /// Otherwise starts clearing the spatula.
    /// </summary>
    /// <param name="srcData">Source of the context. Contain the data of the context object used with this strategy.</param>
    /// <param name="destData">Destination of the context. Contain the data of the context object used with this strategy.</param>
    /// <param name="strategy">Strategy that was used to execute it.</param>
    /// <param name="callback">Action to execute after the strategy complete the execution.</param>
    /// <returns>Complete strategy object that execute the script.</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();
        SpatulaController = destData.GetComponent<SpatulaController>();

        if ((TrashSpawnPoint == null) || (SpatulaController == null))
        {
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }

        // A spatula carrying products is cleared over several frames, so completion and closing
        // happen inside the coroutine instead of here.
        if (SpatulaController.IsToolWithProducts()) StartCoroutine(ClearSpatula(SpatulaController, callback));
        else
        {
            // With nothing on the spatula, the spatula itself goes to the trash and the context
            // closes at once.
            ActionsManager.Me.Move(Player.Me.ActiveMovable, TrashSpawnPoint);
            Strategy.Complete();
            ContextStrategyController.Me.CloseCurrentContext(callback);
        }
        return this;
    }


    /// <summary>
    /// Moves the movables in spatula's trigger object list to the trash spawn point.
    /// </summary>
    /// <param name="spatula">Spatula that will be cleared.</param>
    /// <param name="callback">Action to execute after the strategy complete the execution.</param>
    private IEnumerator ClearSpatula(SpatulaController spatula, System.Action callback)
    {
        // Iterates backwards because each Move may remove the movable from the trigger's list,
        // which would shift later indices in a forward loop.
        for (int i = spatula.TTrigger.Movables.Count - 1; i >= 0; i--)
        {
            IMovable movable = spatula.TTrigger.Movables[i];
            ActionsManager.Me.Move(movable, TrashSpawnPoint);
            // The short wait spaces out the trash moves, one movable every 0.1 seconds.
            yield return new WaitForSeconds(0.1f);
        }
        Strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
    }
}
