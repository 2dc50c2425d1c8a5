/*
 * Breaks a shelf when a body enters its trigger with enough momentum. The contact handler finds
 * the body's Rigidbody, RecalculateForce compares speed times mass with forceToBreak, and
 * Set(true) turns the shelf into a free physics object. Every enabled instance joins the static
 * ShelfList in Awake. After loading, the save pack uses that list to find the shelf by id and
 * destroys it if it was saved broken.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(DummyMovable))]
[RequireComponent(typeof(MovablePhysics))]
public class ShelfDestruction : MonoBehaviour
{

    static public List<ShelfDestruction> ShelfList = new List<ShelfDestruction>();
    public int IdentifcationNumber = 3000;
    bool broken = false;
    /// <summary>
    /// Setting false first asks DestructionRepair to repair this BreakableID and then stores the
    /// flag. Setting true only stores it.
    /// </summary>
    public bool Broken {
        get { return broken; }
        set {
            if (!value)
            {
                DestructionRepair.Me.Repair(BreakableID);
            }
            broken = value;
        }
    }

    public float forceToBreak = 4f;

    HookSpawnPoint[] Hoooks;
    private void Awake()
    {
        if (enabled) {
            ShelfList.Add(this);
        }
        Hoooks = GetComponentsInChildren<HookSpawnPoint>();
    }
    /// <summary>
    /// Seconds left during which new contacts are ignored; Update counts it down each frame.
    /// </summary>
    float Locked = 0;
    private void Update()
    {
        if (Locked > 0)
            Locked -= Time.deltaTime;
    }
    float force = 0;
    public void RecalculateForce(Rigidbody other)
    {
       
        if (Broken )
        {
            return;
        }
        if (Locked > 0)
            return;

        // This is the momentum magnitude. Mass 2 at speed 3 gives 6, which exceeds the default
        // forceToBreak of 4, while mass 1 at speed 3 gives 3 and leaves the shelf intact.
        force = Mathf.Abs(other.velocity.magnitude * other.mass);
        if (force > forceToBreak)
        {
            Locked = 1f;
            Set(true);
        }
    }
    public bool IsBruised;
    public void Set(bool IsDestroyed)
    {
        // After these guards a false argument changes nothing, so only Set(true) on an enabled,
        // intact shelf has an effect.
        if (!enabled)
        {
            return;
        }
        if (broken)
        {
            return;
        }

        var mp = GetComponent<MovablePhysics>();
        var dm = GetComponent<DummyMovable>();
        Rigidbody rb = GetComponent<Rigidbody>();
        // The MeshCollider may sit on this object or on a child, and Set(true) needs one of the
        // two.
        MeshCollider mc = GetComponent<MeshCollider>();
        if (mc == null)
        {
            mc = GetComponentInChildren<MeshCollider>();
        }
        if (IsDestroyed)
        {
            foreach(HookSpawnPoint sps in Hoooks)
            {
                Destroy(sps.gameObject);
            }
            // Unity does not support a non-kinematic Rigidbody with a concave MeshCollider, so the
            // collider is made convex before isKinematic is cleared.
            mc.convex = true;
            rb.isKinematic = false;
            dm.enabled = true;
            mp.enabled = true;
            broken = true;
        }
    }
    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        // The Rigidbody is searched on the entering object, then its children, then its parents.
        // Contacts with no Rigidbody anywhere are ignored.
        Rigidbody thisColl = other.gameObject.GetComponent<Rigidbody>();
        if (thisColl == null)
        {
            thisColl = other.gameObject.GetComponentInChildren<Rigidbody>();
        }
        if (thisColl == null)
        {
            thisColl = other.gameObject.GetComponentInParent<Rigidbody>();
        }
        if (thisColl == null)
        {
            return;
        }
        RecalculateForce(thisColl);
    }
    public ISavePack SaveYourself()
    {
        ShelfDestructionSave cs = new ShelfDestructionSave();
        cs.id = BreakableID;
        cs.isBroken = Broken;
        return cs;
    }
    public int BreakableID { get { return IdentifcationNumber; } }
    public bool Breakable { get { return true; } }
    public bool Empty { get => true; }
    public float Condition { get; set; }
    public bool DuringRepairSelf { get; set; }
    public bool DuringRepair { get; set; }
    public bool Disabled { get; set; }
    public Transform DefaultIconHinge { get; set; }
    public Transform RepairIconHinge { get; set; }

    public class ShelfDestructionSave : ISavePack
    {
        public void AfterLoad()
        {
            // Unity's == reports destroyed objects as null, so this check also skips shelves that
            // were already destroyed but are still in the list.
            var destruction = ShelfList.Find(sh => sh != null && sh.BreakableID == id);
            if (destruction != null)
            {
                if (isBroken)
                {
                    Destroy(destruction.gameObject);
                }
            }
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// There is no binary payload: the method returns false with a null array and int.MinValue
        /// as id.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
        public int id;
        public bool isBroken;
        public bool isBruised;
    }
}
