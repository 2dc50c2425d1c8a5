/*
 * Base component giving destructible objects an integer ID, a link to their DestructibleBase and a
 * repair-in-progress flag. GenerateUniqueID, run from Reset, makes IDs unique in the editor, and
 * RuntimeAssignUniqueID does so at runtime. Two context-menu tools report duplicate IDs and the
 * first free ID. Repair start and end toggle the flag, and repair end also plays a sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DestructibleComponent : MonoBehaviour
{
    [Header("DestructibleComponent")]
    public int ID;
    [Tooltip("Uses GetComponent during Awake")]
    public DestructibleBase destructibleBase;
    [SerializeField]
    public bool IsBeingRepaired;

    private void Reset()
    {
        this.GenerateUniqueID();
    }

    protected virtual void Awake()
    {
        // Outside the Leaderboards state nothing happens; inside it the component disables itself,
        // which also keeps DestructibleBase out of its registry.
        if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards))
            return;
        this.enabled = false;
    }

    public void GenerateUniqueID()
    {
        DestructibleComponent[] objectsOfType = Object.FindObjectsOfType<DestructibleComponent>();
        int highestId = 0;
        foreach (DestructibleComponent destructibleComponent in objectsOfType)
        {
            if (highestId < destructibleComponent.ID)
                highestId = destructibleComponent.ID;
        }
        // Every member of a duplicated group is renumbered, not just the extras: with IDs 1, 3, 3
        // the highest is 3 and both 3s become 4 and 5. IDs that are already unique stay untouched.
        foreach (DestructibleComponent duplicate in objectsOfType.GroupBy<DestructibleComponent, int>(x => x.ID).Where<IGrouping<int, DestructibleComponent>>(c => c.Count<DestructibleComponent>() > 1).SelectMany<IGrouping<int, DestructibleComponent>, DestructibleComponent>(v => v))
        {
            ++highestId;
            duplicate.ID = highestId;
        }
    }

    public void RuntimeAssignUniqueID()
    {
        DestructibleComponent[] objectsOfType = Object.FindObjectsOfType<DestructibleComponent>();
        HashSet<int> intSet = new HashSet<int>();
        foreach (DestructibleComponent destructibleComponent in objectsOfType)
            intSet.Add(destructibleComponent.ID);
        int candidateId;
        do
        {
            // Random.Range with ints excludes the upper bound, so candidates lie in
            // int.MinValue..-2, away from the positive IDs that GenerateUniqueID assigns; a
            // candidate already in use is drawn again.
            candidateId = Random.Range(int.MinValue, -1);
        }
        while (intSet.Contains(candidateId));
        this.ID = candidateId;
    }

    public virtual void OnRepairStart()
    {
        this.IsBeingRepaired = true;
    }

    public virtual void OnRepairEnd()
    {
        this.IsBeingRepaired = false;
        DarkTonic.MasterAudio.MasterAudio.PlaySound("RepairEnd", 1f, new float?(), 0.0f, null, new double?(), false, false);
    }

    [ContextMenu("Log duplicated DestructibleComponent IDs")]
    public void LogDuplicatedSwitchIds()
    {
        List<DestructibleComponent> list = Object.FindObjectsOfType<DestructibleComponent>().ToList<DestructibleComponent>();
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        // Counts components per ID; each ID with a count above 1 is logged together with the names
        // of the objects that share it.
        foreach (DestructibleComponent destructibleComponent in list)
        {
            if (dictionary.ContainsKey(destructibleComponent.ID))
            {
                dictionary[destructibleComponent.ID] = dictionary[destructibleComponent.ID] + 1;
            }
            else
                dictionary.Add(destructibleComponent.ID, 1);
        }
        foreach (KeyValuePair<int, int> keyValuePair in dictionary)
        {
            if (keyValuePair.Value > 1)
            {
                Debug.LogError("DUplicated DestructibleComponent ID with ID: " + keyValuePair.Key.ToString());
                foreach (DestructibleComponent destructibleComponent in list.Where<DestructibleComponent>(d => keyValuePair.Key == d.ID))
                    Debug.LogError(destructibleComponent.name);
            }
        }
    }

    [ContextMenu("FindFirstFree DestructibleComponent ID")]
    public void FindFirstFreeTVDestructionID()
    {
        List<DestructibleComponent> list = Object.FindObjectsOfType<DestructibleComponent>().ToList<DestructibleComponent>();
        List<DestructibleComponent> destructibleComponentList = list.OrderBy<DestructibleComponent, int>(p => p.ID).ToList<DestructibleComponent>();
        int freeId = 0;
        if (list.Count > 0)
        {
            // Starts just above the lowest ID and walks the sorted list while IDs stay contiguous:
            // for 2, 3, 5 it moves to 4, stops at 5 and logs 4. Gaps below the lowest ID are not
            // reported, and with no components it logs 0.
            freeId = destructibleComponentList[0].ID + 1;
            for (int index = 1; index < list.Count; ++index)
            {
                if (destructibleComponentList[index].ID > freeId)
                    break;
                freeId = destructibleComponentList[index].ID + 1;
            }
        }
        Debug.Log("Free id: " + freeId.ToString());
    }

    public enum Reason
    {
        Destruction,
        Powerless,
        Repair,
    }
}
