/*
 * Base save record for movable objects: Set snapshots the id, transform, physics values and spawn
 * point, and AfterLoad restores them around the virtual AfterLoadMovable, which subclasses
 * override to create the object. Once physics state and id are reapplied, the object is reattached
 * to its saved spawn point and the AfterRegisterToSpawnPoint hook runs. An optional nested binary
 * block travels separately, keyed by movableId, through BinaryData and DeserializeBinary.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

public class MovableSave : ISavePack
{
    public int movableId;

    // object
    public int assetId = -1;
    /// <summary>
    /// A value of -1 means no spawn point; AfterLoad only looks up ids above zero.
    /// </summary>
    public int spawnPointId = -1;


    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    public Vector3 velocity;
    public Vector3 angularVelocity;

    public float temperature;
    public bool temperatureReduction;

    [System.NonSerialized]
    [Newtonsoft.Json.JsonIgnore]
    protected BinarySave binarySave = null;


    public virtual MovableSave Set(IMovable movable)
    {
        movableId = movable.GlobalId;

        position = movable.gameObject.transform.position;
        rotation = movable.gameObject.transform.rotation;
        // lossyScale is the world-space scale, including any parent scaling.
        scale = movable.gameObject.transform.lossyScale;

        // Velocities and temperature are read only when a rigidbody is present. Otherwise they
        // keep their defaults, and the case is logged unless the movable is a ProductPart that has
        // an owner skewer.
        if (movable.PhysicsController != null && movable.PhysicsController.MoveRigidbody != null)
        {
            velocity = movable.PhysicsController.MoveRigidbody.velocity;
            angularVelocity = movable.PhysicsController.MoveRigidbody.angularVelocity;
            temperature = movable.PhysicsController.Temperature;
            temperatureReduction = movable.PhysicsController.temperatureReduction;
        }
        else if (movable is ProductPart)
        {
            if (((ProductPart)movable).OwnerSkewer == null)
                Debug.Log("ProductPart has missing MoveRigidbody component");
        }
        else
        {
            Debug.Log("Movables has missing MoveRigidbody component");
        }

        if (movable.OwnerSpawnPoint != null)
            spawnPointId = movable.OwnerSpawnPoint.id;

        assetId = movable.AssetId;


        return this;
    }

    public void AfterLoad()
    {
        // The id is registered before the object is created, even when creation then returns null.
        Game.SaveLoadManager.GlobalIds.Add(movableId);

        IMovable movable = AfterLoadMovable();

        // The base AfterLoadMovable returns null, so a subclass must override it for anything
        // beyond id registration to happen.
        if (movable == null)
            return;

        // This relies on the created movable having a PhysicsController with a MoveRigidbody.
        movable.PhysicsController.MoveRigidbody.velocity = this.velocity;
        movable.PhysicsController.MoveRigidbody.angularVelocity = this.angularVelocity;
        movable.PhysicsController.Temperature = temperature;

        movable.GlobalId = this.movableId;
        movable.LoadStart = true;


        // A spawn point id that resolves to no SpawnPoint tool is logged, and the movable stays
        // where it was created.
        if (spawnPointId > 0)
        {
            Tool tool = Game.KitchenServices.Tools.GetNonZeroTool(spawnPointId);
            if (tool != null)
            {
                SpawnPoint spawnPoint = tool as SpawnPoint;
                if (spawnPoint != null)
                {
                    spawnPoint.RegisterMovable(movable, false, false, false, true);

                    AfterRegisterToSpawnPoint(movable, spawnPoint);

                    return;
                }
            }
            Debug.LogError("LOAD: Missing MovableSpawnPoint " + movableId + " " + spawnPointId);
        }

    }

    public virtual IMovable AfterLoadMovable()
    {
        return null;
    }

    public virtual void AfterRegisterToSpawnPoint(IMovable movable, SpawnPoint spawnPoint)
    {

    }


    public void BeforeSave()
    {

    }

    public bool BinaryData(out int id, out byte[] data)
    {
        // Only a non-null binarySave produces data, returned under movableId; otherwise the method
        // returns false with int.MinValue to signal there is no payload.
        if (binarySave != null)
        {
            data = Utils.ObjectToByteArray(binarySave);
            id = movableId;
            return true;
        }

        data = null;
        id = int.MinValue;
        return false;
    }


    public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
    {
        byte[] bytes = null;
        // If the key is absent, binarySave keeps its current value.
        if (data.TryGetValue(movableId, out bytes))
        {
            binarySave = Utils.ByteArrayToObject<BinarySave>(bytes);
        }
    }

    [System.Serializable]
    public class BinarySave
    {
        
    }
}
