/*
 * Wears down a DestructibleBase each time one of its hinged doors opens or closes, and can break
 * all those doors once the condition falls below a configured threshold. Start subscribes to the
 * doors listed in Hinges, and OnActionDoor applies the damage and rolls the break chance.
 * OnRepairStart reactivates and rehinges the doors parked in WorkingsDoors. The nested save pack
 * stores which doors were still hinged; on load it deactivates and parks any others so a later
 * repair can bring them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a door with its joint; entries in Hinges are the doors that count as attached.
/// </summary>
[Serializable]
public class HingeInfo
{
    public HingeJoint joint;
    public Door door;

    public HingeInfo(HingeJoint j, Door d)
    {
        this.joint = j;
        this.door = d;
    }
}

public class HingeDestructable : DestructibleComponent, ISaveable
{
    [Header("HingeDestructable")]
    public GameObject WorkingGameObject;
    /// <summary>
    /// Door objects that are detached and inactive; OnRepairStart empties this list and AfterLoad
    /// refills it.
    /// </summary>
    public List<GameObject> WorkingsDoors;
    public List<HingeInfo> Hinges;
    public float damagePerDoorAction = 1f;
    public Action OnStartRepair;

    public bool SaveInDefaultSave => true;

    public int SavePriority => 204;

    protected override void Awake()
    {
        base.Awake();
        Game.KitchenServices?.ObjectContainer?.RegisterObject<HingeDestructable>(this);
        Game.SaveLoadManager.RegisterToSave(this);
        // This sibling DestructibleBase takes the door damage and must exist, since OnActionDoor
        // and OnRepairStart use it without a null check.
        this.destructibleBase = this.GetComponent<DestructibleBase>();
    }

    private void Start()
    {
        // Null entries are pruned before subscribing, because the loop dereferences each hinge's
        // door.
        this.Hinges.RemoveAll(d => d == null);
        this.WorkingsDoors.RemoveAll(d => d == null);
        foreach (HingeInfo hinge in this.Hinges)
        {
            hinge.door.OnDoorOpen += new Action(this.OnActionDoor);
            hinge.door.OnDoorClose += new Action(this.OnActionDoor);
        }
    }

    private void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject<HingeDestructable>(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void UnregisterDoors(Door doorsTounregister)
    {
        // Removes the door from both lists, matching WorkingsDoors by GameObject and Hinges by
        // Door.
        this.WorkingsDoors.RemoveAll(d => d == doorsTounregister.gameObject);
        this.Hinges.RemoveAll(d => d.door == doorsTounregister);
    }

    public void OnActionDoor()
    {
        // Door movement during a repair, or while the component is disabled, causes no wear.
        if (!this.enabled || this.IsBeingRepaired)
            return;
        // HP drops, but the state is not recomputed here.
        this.destructibleBase.CurrentHP -= this.damagePerDoorAction;
        // The threshold is in percent and the condition is a fraction, hence the division by 100.
        // Random.Range(0, 101) yields 0..100, so with DestroyChance 30 a break happens on 30 of
        // 101 outcomes.
        if ((double) this.destructibleBase.PercentageCondition < Constants.Me.ThersholdToActivateDestroyChance / 100.0 && UnityEngine.Random.Range(0, 101) < Constants.Me.DestroyChance)
        {
            // Breaks every hinged door. The loop runs from the end, which stays valid if Destruct
            // removes the current entry from Hinges; doors without a DoorDestruction are logged
            // and skipped.
            for (int index = this.Hinges.Count - 1; index >= 0; --index)
            {
                DoorDestruction doorDestruction = this.Hinges[index].door.GetComponent<DoorDestruction>();
                if (doorDestruction == null)
                {
                    Debug.LogError("Attached door to HingeDestructable (GameObject: " + this.Hinges[index].door.name + ") isn't a DoorDestruction");
                    continue;
                }
                doorDestruction.Destruct();
            }
        }
    }

    public ISavePack SaveYourself()
    {
        return new HingeDestructable.HingeDestructableSave().Set(this);
    }

    public override void OnRepairStart()
    {
        // Sets the flag itself instead of calling the base method, and only while enabled.
        if (!this.enabled)
            return;
        this.IsBeingRepaired = true;
        if (this.WorkingsDoors.Count <= 0)
            return;
        DoorAutoclose[] doorAutocloses = this.GetComponentsInChildren<DoorAutoclose>();
        foreach (GameObject workingsDoor in this.WorkingsDoors)
        {
            Door door = workingsDoor.GetComponent<Door>();
            // Registers the door's renderer with the damage mask before reactivating the door.
            this.destructibleBase.DoorMeshRenderersWithVisualDestruction.Add(workingsDoor.GetComponentInChildren<MeshRenderer>());
            workingsDoor.SetActive(true);
            // Only doors with a matching DoorAutoclose child (same id) are wired up and added to
            // Hinges; other doors are activated but not rehinged. A HingeJoint is added if the
            // door has none.
            if (door != null && doorAutocloses.Any<DoorAutoclose>(d => d.DoorId == door.id))
            {
                DoorAutoclose doorAutoclose = doorAutocloses.FirstOrDefault<DoorAutoclose>(d => d.DoorId == door.id);
                if (doorAutoclose != null)
                {
                    doorAutoclose.door = door;
                    Collider collider = workingsDoor.GetComponents<Collider>().FirstOrDefault<Collider>(c => c.isTrigger);
                    if (collider != null)
                        doorAutoclose.doorCollider = collider;
                }
                HingeJoint hingeJoint = door.GetComponent<HingeJoint>();
                if (hingeJoint == null)
                    hingeJoint = door.gameObject.AddComponent<HingeJoint>();
                this.Hinges.Add(new HingeInfo(hingeJoint, door));
            }
        }
        // Every parked door has been processed, so the list is emptied before the OnStartRepair
        // listeners run.
        this.WorkingsDoors.Clear();
        if (this.OnStartRepair == null)
            return;
        this.OnStartRepair();
    }

    private class HingeDestructableSave : ISavePack
    {
        public List<int> workingDoorIds = new List<int>();
        public int ID;
        public bool isRepaired;

        public HingeDestructable.HingeDestructableSave Set(HingeDestructable hinge)
        {
            // Stores the repair flag and the ids of doors still in Hinges; entries with a null
            // door are skipped.
            this.isRepaired = hinge.IsBeingRepaired;
            this.ID = hinge.ID;
            foreach (HingeInfo hinge1 in hinge.Hinges)
            {
                Door door = hinge1.door;
                if (door != null)
                    this.workingDoorIds.Add(door.id);
            }
            return this;
        }

        public void AfterLoad()
        {
            // Finds the live instance by ID through the object container; if there is more than
            // one match, it is logged and the first is used.
            List<HingeDestructable> objects = Game.KitchenServices?.ObjectContainer.GetObjects<HingeDestructable>(d => d.ID == this.ID, true);
            if (objects.Count > 1)
                Debug.LogError("Duplicated HingeDestructable with ID: " + this.ID.ToString());
            HingeDestructable hinge = objects.FirstOrDefault<HingeDestructable>();
            List<HingeInfo> list = new List<HingeInfo>();
            if (!(hinge != null))
                return;
            // Doors are collected first and handled afterward, because UnregisterDoors removes
            // entries from Hinges and cannot run while Hinges is being enumerated.
            foreach (HingeInfo hinge1 in hinge.Hinges)
            {
                if (!this.workingDoorIds.Contains(hinge1.door.id))
                    list.Add(hinge1);
            }
            list.ForEach(p =>
            {
                Debug.LogError(string.Format("There was a problem with loading this save. Door {0} with id {1} is being turned off.", p.door.name, p.door.id));
                hinge.UnregisterDoors(p.door);
                // A door missing from the saved ids is deactivated and parked in WorkingsDoors,
                // the list OnRepairStart reads detached doors from.
                p.door.gameObject.SetActive(false);
                hinge.WorkingsDoors.Add(p.door.gameObject);
            });
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// Reports the ID but returns false with no binary data.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            id = this.ID;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
