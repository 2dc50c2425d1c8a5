/*
 * Saves and restores the item counts of custom spawners. Spawners add themselves through
 * RegisterCustomSpawner, and SaveYourself writes one DataCell per spawner with its type, ID and
 * count. Save.AfterLoad hands the pack back to this service through the current shelter game
 * service. Loading waits until the end of the frame, then applies each cell to the first spawner
 * with the same type and ID, logging an error when none matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using UnityEngine;
using LanleTix;

public class SpawnersContentService : IInitializable, ISaveable
{
    public bool Initialized { get; private set; }

    [Serializable]
    public class DataCell
    {
        public CustomSpawner.SpawnerType spawnerType;
        public int id;
        public int count;
    }

    public class Save : ISavePack
    {
        public List<DataCell> data = new List<DataCell>();

        public Save(List<DataCell> list)
        {
            if (list == null)
                return;

            // Copies the list, so later changes to the service's list do not reach this pack.
            data = new List<DataCell>(list);
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = Int32.MinValue;

            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void BeforeSave()
        {
        }

        public void AfterLoad()
        {
            Game.CurrentShelterGameService.SpawnersContent.Load(this);
        }
    }

    /// <summary>
    /// These have no setters, so they stay false and 0.
    /// </summary>
    public bool SaveInDefaultSave { get; }
    public int SavePriority { get; }

    private List<DataCell> dataCells = new List<DataCell>();
    private List<CustomSpawner> spawners = new List<CustomSpawner>();

    public void Initialize(Action initialized)
    {
        if (Initialized) return;
        
        Game.SaveLoadManager.RegisterToSave(this);

        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;
        // Registered spawners are dropped, so they must register again after a later Initialize.
        spawners.Clear();
        
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void RegisterCustomSpawner(CustomSpawner spawner)
    {
        if (!spawners.Contains(spawner))
        {
            spawners.Add(spawner);
        }
    }

    public bool CanItemBeMovedToSpawner(CustomSpawner.SpawnerType targetType, int id)
    {
        // The first matching spawner is converted to the bool result.
        return spawners.FirstOrDefault(x => x.Type == targetType && x.ID == id);
    }


    public void ChangeSpawnerContentCount(CustomSpawner.SpawnerType targetType, int id, int desiredChange)
    {
        // Needs a registered match, since a missing one leaves nothing to call ChangeCount on;
        // LoadData checks first.
        spawners.FirstOrDefault(x => x.Type == targetType && x.ID == id).ChangeCount(desiredChange);
    }

    public ISavePack SaveYourself()
    {
        // A fresh list on each save keeps cells from an earlier save out of the new pack.
        dataCells = new List<DataCell>();
        foreach (CustomSpawner spawnerContentRelation in spawners)
        {
            dataCells.Add(new DataCell()
            {
                id = spawnerContentRelation.ID,
                spawnerType = spawnerContentRelation.Type,
                count = spawnerContentRelation.ItemCount
            });
        }

        return new Save(dataCells);
    }

    public void Load(Save save)
    {
        Game.Coroutines.StartCoroutine(DelayLoadingData(save));
    }

    private IEnumerator DelayLoadingData(Save save)
    {
        yield return new WaitForEndOfFrame();
        LoadData(save);
    }

    private void LoadData(Save save)
    {
        foreach (DataCell data in save.data)
        {
            if (CanItemBeMovedToSpawner(data.spawnerType, data.id))
            {
                // The saved count goes to ChangeCount as the desired change.
                ChangeSpawnerContentCount(data.spawnerType, data.id, data.count);
            }
            else
            {
                Debug.LogError($"Failed to load {data.spawnerType} {data.id}");
            }
        }
    }
}
