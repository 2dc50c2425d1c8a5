/*
 * Saves a container's virtual product part stats and fluid temperature on top of the base movable
 * data. On load it creates the container through an overridable factory hook, calls OnCreate, then
 * applies the stored contents.
 */
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;

public class ContainerSave : MovableSave
{
    public List<ProductPartStats> VirtualProducts;
    public float fluidsTemp;

    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);
        Container container = movable as Container;
        if (container == null)
            return this;

        // A movable that is not a Container returns early, so only the base movable fields are
        // filled.
        VirtualProducts = container.virtualProductPartStats;
        fluidsTemp = container.FluidsTemperature;
        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        // GetContainer is virtual, so a derived save can supply the container another way; a null
        // result logs an error and returns null, which makes MovableSave.AfterLoad stop before it
        // touches physics.
        Container container = GetContainer();

        if (container == null)
        {
            Debug.LogErrorFormat("Missing container {0} - {1} during loading.", movableId, assetId);
            return container;
        }

        container.OnCreate();
       
        // A save without product stats gets an empty list here, so ApplySaveData never receives
        // null.
        if (VirtualProducts == null)
            VirtualProducts = new List<ProductPartStats>();

        container.ApplySaveData(VirtualProducts, fluidsTemp);

        return container;
    }

    [CanBeNull]
    protected virtual Container GetContainer()
    {
        return Game.KitchenServices.ObjectsFactory.CreateContainer(assetId,
            position,
            scale,
            rotation);
    }

    public override void AfterRegisterToSpawnPoint(IMovable movable, SpawnPoint spawnPoint)
    {
        // Runs after the spawn point registration in MovableSave.AfterLoad; only a Container has
        // its colliders refreshed, and any other type is logged as an error.
        Container container = movable as Container;
        if (container != null)
        {
            container.UpdateColliders();
        }
        else
        {
            UnityEngine.Debug.LogError("Fatal error! ContainerSave movable type mismatch in AfterRegisterToSpawnPoint");
        }
    }
}
