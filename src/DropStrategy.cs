/*
 * The config value picks the mode. A value of 1 drops the player's active movable onto the
 * destination WorkStand's main spawn point. Any other value drops onto the last main spawn point
 * of the destination when it is a Container. Either way, the strategy then initializes.
 */
using UnityEngine;
using LanleTix;
using System;

public class DropStrategy : BaseContextStrategy
{
    public float Context_IsNormalDrop { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy = null, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_IsNormalDrop = GetFloatPropertyValue(strategy, "Context_IsNormalDrop");

        // Approximately is used because the mode flag is stored as a float.
        if (Mathf.Approximately(Context_IsNormalDrop, 1f))
            NormalDrop();
        else
            Drop(destData);

        Initialize();

        return this;
    }

    void Drop(ContextObjectData objData)
    {
        if (objData == null)
        {
            return;
        }

        // Products are skipped unless they also carry a Skewer.
        if (objData.GetComponent<Product>() != null && objData.gameObject.GetComponent<Skewer>() == null)
        {
            return;
        }

        IMovable movable = objData.gameObject.GetComponent<IMovable>();

        if (movable == null)
        {
            Debug.LogError("Object to drop is null.", objData.gameObject);
            return;
        }

        SpawnPoint spawnPointToDropOn = null;

        Container container = movable as Container;

        if (container != null)
        {
            // Only containers provide a spawn point here; any other movable ends without a drop.
            spawnPointToDropOn = container.LastMainSpawnPoint;
        }

        if (ActionsManager.Me != null && spawnPointToDropOn != null)
        {
            ActionsManager.Me.Drop(spawnPointToDropOn);
        }
    }

    void NormalDrop()
    {
        SpawnPoint dropSpawnPoint = null;

        if (DestData != null)
            dropSpawnPoint = DestData.GetComponent<WorkStand>().MainSpawnPoint;

        // Dropping requires the player to be holding a movable.
        if (Player.Me.ActiveMovable != null && dropSpawnPoint != null)
        {
            ActionsManager.Me.Drop(dropSpawnPoint);
        }
    }
}
