/*
 * Captures each burning fire as its id and particle time when constructed, and replays them
 * through the FireManager on load. The serialized cell list is its only state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

[System.Serializable]
public class FireSaveCell
{
    [SerializeField]
    public int id;
    [SerializeField]
    public float duration;

    public FireSaveCell(int _id, float _duration)
    {
        id = _id;
        duration = _duration;
    }
}

public class FireSave : ISavePack
{
    [SerializeField]
    public List<FireSaveCell> workingFires = new List<FireSaveCell>();

    public FireSave(List<Fire> fires)
    {
        if (fires == null)
        {
            // A null list leaves workingFires empty, so loading plays no fires.
            return;
        }

        foreach (Fire fire in fires)
        {
            // Unity's implicit bool check also skips fires whose object has been destroyed.
            if (!fire || !fire.IsBurning)
            {
                continue;
            }

            // If reading the particle throws, that fire is logged and left out while the rest are
            // still saved.
            try
            {
                workingFires.Add(new FireSaveCell(fire.ID, fire.Particle.time));
            }
            catch
            {
                Debug.LogError("FireSave: " + fire.ID + " particle is null");
            }
        }
    }

    public void AfterLoad()
    {
        foreach (FireSaveCell fire in workingFires)
        {
            // Each saved cell restarts its fire, passing the stored particle time as the duration.
            TemporalSingleton<FireManager>.Me.PlayFire(fire.id, fire.duration);
        }
    }

    public bool BinaryData(out int id, out byte[] data)
    {
        data = null;
        id = int.MinValue;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data)
    {
    }

    public void BeforeSave()
    {
    }
}
