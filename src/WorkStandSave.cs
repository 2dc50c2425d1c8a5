/*
 * Save record for a work stand whose Set stores only its id, while AfterLoad checks that the stand
 * still exists, logs an error if not and restores nothing else.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkStandSave : ISavePack
{
    public int id;
    public float condition;
    public bool duringRepairSelf;
    public bool broken;

    public virtual WorkStandSave Set(WorkStand stand)
    {
        id = stand.id;
        return this;
    }

    public virtual void AfterLoad()
    {
		if (!(Game.KitchenServices.Stands.GetWorkStand(id) != null))
		{
            Debug.LogError($"LOAD: Missing WorkStand {id}");
		}
	}

	public void BeforeSave() { }

    public bool BinaryData(out int id, out byte[] data)
    {
        id = int.MinValue;
        data = null;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data) { }
}
