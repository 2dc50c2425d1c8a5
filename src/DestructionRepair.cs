/*
 * Swaps broken objects for working copies. Parallel arrays, indexed alike, pair each ID in
 * IDobjects with a working prefab, the object now in the scene and a price. Awake records the
 * starting poses, and Repair looks up an ID's index, spawns the prefab at that pose and destroys
 * the object it replaces.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestructionRepair : MonoBehaviour
{
    private static DestructionRepair me;
    /// <summary>
    /// Returns the instance stored by Awake; before that, each call searches the scene without
    /// storing the result and logs an error and returns null when none exists.
    /// </summary>
    public static DestructionRepair Me
    {
        get
        {
            if (me == null)
            {
                var destructionRepair = FindObjectOfType<DestructionRepair>();
                if (destructionRepair == null)
                {
                    Debug.LogError("DestructionRepair doesn't exist");
                    return null;
                }
                return destructionRepair;
            }
            return me;
        }
    }

    public int[] IDobjects = new int[CountOfRepairableObjects];

    /// <summary>
    /// Gives the default length of every array here; serialized inspector data can replace those
    /// arrays.
    /// </summary>
    public const int CountOfRepairableObjects = 28;

    public GameObject[] WorkingPrefab = new GameObject[CountOfRepairableObjects];
    public GameObject[] ListOfRepairable = new GameObject[CountOfRepairableObjects];
    public int[] Prices = new int[CountOfRepairableObjects];

    public List<Vector3> StartingPositionOfWorkingsObject = new List<Vector3>();
    public List<Quaternion> StartingRotationOfWorkingsObject = new List<Quaternion>();


    public GameObject LastCreated;

    public float TimeOfOneDoor = 0.2f;


    private void Awake()
    {
        me = GetComponent<DestructionRepair>();
        // Only non-null entries add a pose, in array order; Repair reads these lists with the same
        // index it uses for the arrays.
        foreach (var item in ListOfRepairable) {
            if (item == null) { continue; }
            StartingPositionOfWorkingsObject.Add(item.transform.position);
            StartingRotationOfWorkingsObject.Add(item.transform.rotation);
        }
    }

    public void Repair(int ID)
    {
        var index = GetPositionInArrayByID(ID);
        LastCreated = Instantiate(WorkingPrefab[index]);
        LastCreated.transform.position = StartingPositionOfWorkingsObject[index];
        LastCreated.transform.rotation = StartingRotationOfWorkingsObject[index];
        // Because the new instance takes the slot, a later Repair of the same ID destroys and
        // replaces that instance.
        Destroy(ListOfRepairable[index]);
        ListOfRepairable[index] = LastCreated;
    }

    int GetPositionInArrayByID(int ID)
    {
        // The counter starts at 0 and is returned before being incremented, so a match at array
        // index k yields k. An ID that is not found returns the array length.
        var i = 0;
        foreach (var item in IDobjects) {
            if (item == ID) {
                return i;
            }
            i++;
        }
        Debug.LogError("Unknown ID of repairable object");
        return i;
    }
}
