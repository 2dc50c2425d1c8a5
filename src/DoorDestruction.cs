/*
 * Turns a door into a loose physics object once it is hit hard enough, or once a
 * DoorBreaker-tagged collider stays inside its trigger long enough. Start clones the intact door
 * as an inactive working copy. Set(true) then hands that copy to onDoorDestroy listeners and the
 * hinge, strips the joint and Door script, damages the linked base and removes this component. The
 * save pack stores only BreakableID. AfterLoad finds the door by that id and, if its Door script
 * is still enabled, restores the scene-setter mapping and reactivates the switched-off object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(DummyMovable))]
public class DoorDestruction : MonoBehaviour, IDestructible, IStarEventHandler, ISaveable
{
    /// <summary>
    /// Each door whose component is enabled during Awake is appended here.
    /// </summary>
    public static List<DoorDestruction> BrokableDoors = new List<DoorDestruction>();
    [SerializeField] private BoxCollider DoorBlocker;
    public HingeDestructable hingeDestructable;
    /// <summary>
    /// Last computed impact, the other body's speed times its mass.
    /// </summary>
    private float force;
    public int IdentifcationNumber = 3000;
    public float forceToBreak = 4f;
    private bool broken;

    public event OnDoorDestroy onDoorDestroy;

    [NonSerialized]
    public GameObject workingCopy;

    /// <summary>
    /// Stays false until Start or a loaded save sets it, and until then OnTriggerEnter ignores
    /// every contact.
    /// </summary>
    private bool wasLoaded = false;
    /// <summary>
    /// Seconds accumulated in Update while a DoorBreaker collider is inside; OnTriggerExit resets
    /// it to zero.
    /// </summary>
    private float PressurePlayerTime;
    public float TimeToBreakWithPlayerPressure = 3f;
    private bool UnderPlayerPressure;

    public bool turnOffAfterDoorBreak;
    public Switch offThisAfterDoorBreak;

    public Repairable repairable;

    public DestructibleBase destructibleBase;
    public List<Collider> collidersToDestroyOnBreak = new List<Collider>();
    /// <summary>
    /// Fraction of destructibleBase.MaxHP taken off when the door breaks, applied only while the
    /// base is above 90% condition.
    /// </summary>
    public float percentDamageOfDoorDestruction = 0.05f;

    public bool DestroyBaseOnBreak = false;

    /// <summary>
    /// Height above the door's pivot at which each repair icon object is placed; static, so every
    /// door shares it.
    /// </summary>
    public static float pivotIcon = 1;

    public bool HaveToTurnOffSomething = false;
    public GameObject ToSwitchOff;

    #region IDestructible

    public bool Broken
    {
        get { return broken; }
        set
        {
            // Clearing the flag asks DestructionRepair to repair the object keyed by the
            // DummyMovable id, not by BreakableID; setting it true only stores the flag.
            if (!value)
            {
                DestructionRepair.Me.Repair(GetComponent<DummyMovable>().id);
            }

            broken = value;
        }
    }

    public int BreakableID => IdentifcationNumber;

    public bool Breakable => true;

    public bool Empty => true;

    public float Condition { get; set; }

    public bool DuringRepairSelf { get; set; }

    public bool DuringRepair { get; set; }

    public bool Disabled { get; set; }

    public Transform DefaultIconHinge { get; set; }

    public Transform RepairIconHinge
    {
        get
        {
            // Each read builds a fresh child object one pivotIcon unit above the door, with the
            // door's rotation and scale and an AutoDestroy component, so every caller gets a new
            // transform.
            var tr = new GameObject();
            tr.AddComponent<AutoDestroy>();

            tr.transform.SetParent(this.gameObject.transform);

            tr.transform.position = transform.position + new Vector3(0, pivotIcon, 0);
            tr.transform.rotation = transform.rotation;
            tr.transform.localScale = transform.localScale;
            return tr.transform;
        }
    }

    public bool SaveInDefaultSave => true;
    public int SavePriority => 206;

    #endregion

    public void Awake()
    {
        // Only a component enabled at wake time is listed, but registration with the object
        // container and the save manager happens either way.
        if (enabled)
            BrokableDoors.Add(this);

        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    void Start()
    {
        UnderPlayerPressure = false;
        if (GetComponent<DummyMovable>().enabled)
            AfterDestroySetterToKitchenSetterScene.EnterToSetter(BreakableID, gameObject);

        // From here on, trigger contacts count; the working copy below is made after EnterToSetter
        // has run.
        wasLoaded = true;
        CreateWorkingDoor();
    }

    private void CreateWorkingDoor()
    {
        // The clone is taken from this object as it is now, this component included, under the
        // same parent, and is then deactivated. It is the intact spare passed to onDoorDestroy and
        // the hinge when this door breaks.
        workingCopy = Instantiate(gameObject, gameObject.transform.parent);
        workingCopy.SetActive(false);
        var door = workingCopy.GetComponent<Door>();

        // The clone's Door is removed from the object container and the tool registry, so only the
        // live door is tracked there.
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(door);
        Game.KitchenServices.Tools.UnRegisterNonZeroTool(door);
    }

    void OnEnable()
    {
    }

    public void Destruct()
    {
        Set(true);
    }

    public void Set(bool Destroyed)
    {
        // In SuperhotMode the call does nothing: no state changes and the component stays.
        if (GameManager.Me.GameState.HasFlag(GameState.SuperhotMode)) return;

        MovablePhysics phys = GetComponent<MovablePhysics>();
        DummyMovable dummy = GetComponent<DummyMovable>();
        Door door = GetComponent<Door>();
        HingeJoint joint = GetComponent<HingeJoint>();
        DoorThermalVision thermalDoor = GetComponent<DoorThermalVision>();

        // These two are toggled before the broken check, so Set(false) disables them and any
        // Set(true) enables them.
        dummy.enabled = Destroyed;
        phys.enabled = Destroyed;

        if (Destroyed)
        {
            // Destroy(this) below takes effect at the end of the frame, so a second break in the
            // same frame ends here, and listeners and damage run only once.
            if (broken)
                return;

            if (onDoorDestroy != null)
                onDoorDestroy.Invoke(workingCopy);

            if (hingeDestructable != null)
            {
                hingeDestructable.UnregisterDoors(door);
                hingeDestructable.WorkingsDoors.Add(workingCopy);
            }

            if (GetComponent<Rigidbody>() != null)
                GetComponent<Rigidbody>().isKinematic = false;

            if (turnOffAfterDoorBreak)
                offThisAfterDoorBreak.LockAndSwitchOff();

            if (thermalDoor != null)
                Destroy(thermalDoor);

            door.ShowOutline(false);
            broken = true;

            Destroy(joint);
            Destroy(door);

            repairable.doorNeedRepair = true;

            if (DoorBlocker != null)
                DoorBlocker.gameObject.SetActive(false);

            if (destructibleBase != null)
            {
                if(phys != null)
                    destructibleBase.UnregisterDoors(phys.CurrentRenderer as MeshRenderer);
                
                // Example: MaxHP 200 at PercentageCondition 0.95 loses 200 * 0.05 = 10 HP; at 0.9
                // or below, no damage is dealt.
                if (destructibleBase.PercentageCondition > 0.9f)
                {
                    destructibleBase.CurrentHP -= destructibleBase.MaxHP * percentDamageOfDoorDestruction;
                }

                if (DestroyBaseOnBreak)
                {
                    var ad = destructibleBase.GetComponent<ActionDestructable>();
                    if (ad != null)
                        ad.SetBreak();
                }
            }

            // The door is detached from its parent so it moves on its own now that the Rigidbody
            // is non-kinematic.
            transform.SetParent(null);
            gameObject.layer = LayerMask.NameToLayer("IngredientArea");
            if (HaveToTurnOffSomething)
            {
                ToSwitchOff.SetActive(false);
            }

            // Each listed collider is destroyed; the list itself keeps its entries.
            for (int i = collidersToDestroyOnBreak.Count - 1; i >= 0; i--)
            {
                var col = collidersToDestroyOnBreak[i];
                Destroy(col);
            }

            OnStarEvent?.Invoke();
        }

        // Reached by Set(false) and by a first Set(true); the component then removes itself, so
        // each effective call happens once.
        Condition = Destroyed ? 0 : 1;
        Destroy(this);
    }

    void Update()
    {
        // The timer only grows while a DoorBreaker is inside. With the default of 3 seconds, the
        // door breaks on the first frame the summed frame times pass 3.
        if (!UnderPlayerPressure) return;
        PressurePlayerTime += Time.deltaTime;
        if (PressurePlayerTime > TimeToBreakWithPlayerPressure)
            Set(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!wasLoaded) return;
        // Contacts on the PredictCollision layer are ignored, and so is every contact when no
        // hinge is set or the hinge is being repaired.
        if (other.gameObject.layer == LayerMask.NameToLayer("PredictCollision")) return;

        if (hingeDestructable == null || hingeDestructable.IsBeingRepaired) return;

        // A DoorBreaker never breaks the door by impact; it starts the pressure timer that Update
        // reads.
        if (other.tag == "DoorBreaker")
        {
            UnderPlayerPressure = true;
            return;
        }

        // The body is looked for on the collider's object, then in its children, then in its
        // parents; a collider with no Rigidbody in any of these is ignored.
        var otherRgb = other.gameObject.GetComponent<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInChildren<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInParent<Rigidbody>();

        if (otherRgb != null)
            RecalculateForce(otherRgb);
    }

    public void RecalculateForce(Rigidbody other)
    {
        // Breaking needs strictly more than forceToBreak. Example: 2 kg at 2.5 m/s gives 5 > 4 and
        // breaks; 2 kg at 2 m/s gives exactly 4 and does not.
        force = Mathf.Abs(other.velocity.magnitude * other.mass);
        if (force > forceToBreak)
        {
            Set(Destroyed: true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Any collider leaving resets the timer, not only a DoorBreaker.
        UnderPlayerPressure = false;
        PressurePlayerTime = 0;
    }

    private void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public ISavePack SaveYourself()
    {
        // Inactive doors produce no save record.
        if (!gameObject.activeInHierarchy)
            return null;

        return new DoorDestructionSave().Set(this);
    }

    public class DoorDestructionSave : ISavePack
    {
        public int id;

        public void AfterLoad()
        {
            // Matches by BreakableID, and the first match found is the one restored.
            var doorDestructions = Game.KitchenServices?.ObjectContainer
                .GetObjects<DoorDestruction>(d => d.BreakableID == id, true);

            if (doorDestructions.Count > 2)
                Debug.LogError("Duplicated DoorDestruction with id: " + id);

            var doorDestruction = doorDestructions.FirstOrDefault();

            if (doorDestruction != null)
            {
                var door = doorDestruction.GetComponent<Door>();

                if (door == null)
                    Debug.LogError(
                        "Missing Door script on loading object with BreakableID: " + doorDestruction.BreakableID);

                // Set(true) destroys the Door script, so an enabled one marks an unbroken door;
                // only then are the scene-setter index and the switched-off object restored.
                if (door.enabled)
                {
                    var IndexInArrayFan =
                        KitchenSceneSetter.Me.GetIDFromReflectionList(doorDestruction.gameObject);

                    // -1 means the object is not in the reflection list. The indexer overwrites
                    // any earlier mapping for this BreakableID.
                    if (IndexInArrayFan != -1)
                    {
                        AfterDestroySetterToKitchenSetterScene.BreakableIDandID[doorDestruction.BreakableID] =
                            IndexInArrayFan;
                    }


                    if (doorDestruction.HaveToTurnOffSomething)
                    {
                        doorDestruction.ToSwitchOff.SetActive(true);
                    }
                }

                // Turns on trigger handling for a door restored from a save.
                doorDestruction.wasLoaded = true;
            }
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            // No binary payload: it returns false, with null data and int.MinValue as the id.
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public DoorDestructionSave Set(DoorDestruction doorDestruction)
        {
            id = doorDestruction.BreakableID;

            return this;
        }
    }

    public event Action OnStarEvent;

    /// <summary>
    /// Listeners receive the inactive working copy, not the broken door.
    /// </summary>
    public delegate void OnDoorDestroy(GameObject newDoor);
}
