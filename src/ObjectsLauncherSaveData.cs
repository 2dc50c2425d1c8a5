/*
 * Holds the persisted state of one objects launcher: its id, launching flag and tube direction
 * mode. After loading, it hands itself to each registered launcher whose GlobalUniqueId matches.
 * No binary data is produced or read.
 */
using System.Collections.Generic;

public class ObjectsLauncherSaveData : ISavePack
{
	public int objectsLauncherId = -1;

	public bool isLaunching;

	public int tubeDirectionModeIndex;

	public ObjectsLauncherSaveData()
	{
	}

	public ObjectsLauncherSaveData(int objectsLauncherId, bool isLaunching, int tubeDirectionModeIndex)
	{
		this.objectsLauncherId = objectsLauncherId;
		this.isLaunching = isLaunching;
		this.tubeDirectionModeIndex = tubeDirectionModeIndex;
	}

	public bool BinaryData(out int id, out byte[] data)
	{
		id = int.MinValue;
		data = null;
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
		List<ObjectsLauncherController> objects = Game.KitchenServices.ObjectContainer.GetObjects<ObjectsLauncherController>(false);
		foreach (ObjectsLauncherController item in objects)
		{
			if (item.GlobalUniqueId == objectsLauncherId)
			{
				item.ApplyLoad(this);
			}
		}
	}
}
