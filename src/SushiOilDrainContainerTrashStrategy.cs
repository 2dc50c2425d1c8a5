/*
 * Empties an oil drain container into a trash spawn point. It moves products out and replaces a
 * fitted paper towel with a spawned dummy object sent to the trash. If nothing was inside, the
 * container itself is moved to the trash instead.
 */
using Sushi;
using UnityEngine;
using LanleTix;

public class SushiOilDrainContainerTrashStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        
        SushiOilDrainContainer oilDrainContainer = destData.GetComponent<SushiOilDrainContainer>();
        TrashSpawnPoint trashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        // Missing components end the action early. The callback runs and the controller goes back
        // to its default strategy, with no completion.
        if (oilDrainContainer == null || trashSpawnPoint == null)
        {
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }

        if (!ClearContent(oilDrainContainer, trashSpawnPoint))
        {
            // Only an empty container, with no products and no towel, is thrown away whole.
            ActionsManager.Me.Move(oilDrainContainer, trashSpawnPoint, null, null, -1f);
        }

        Strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
        return this;
    }

    private bool ClearContent(SushiOilDrainContainer oilDrainContainer, TrashSpawnPoint trashSpawnPoint)
    {
        // Both clears are always attempted. The products are cleared before the towel check, so a
        // container with both loses both.
        bool productsCleared = ContainerHelpers.ClearAllContains(oilDrainContainer, trashSpawnPoint);

        bool paperTowelCleared = false;
        if (oilDrainContainer.HasPaperTowel)
        {
            oilDrainContainer.RemovePaperTowel();
            paperTowelCleared = true;

            Vector3 spawnPosition = oilDrainContainer.transform.position;
            Quaternion spawnRotation = oilDrainContainer.transform.rotation;

            // A dummy is spawned at the container's pose and moved to the trash, standing in for
            // the removed towel.
            DummyMovable dummy = Game.KitchenServices.ObjectsFactory.CreateDummy(6801, spawnPosition, spawnRotation, false);
            ActionsManager.Me.Move(dummy, trashSpawnPoint, null, null, -1f);
        }

        return productsCleared || paperTowelCleared;
    }
}
