/*
 * Tracks a TV's damage in three stages: intact; bruised, with half HP and an overlay; and broken,
 * with zero HP, the hinge removed, physics on, the UI hidden and the destroyed texture. Impacts
 * come through OnTriggerEnter or TVDestructionTrigger into RecalculateForce, which picks bruise or
 * break by speed times mass, and Destruct forces a break. The repair overrides move the TV back to
 * the pose captured in Awake and restore it. TVDestructionSave records the stage, pose, repair
 * flag and HP so that AfterLoad can reapply them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.TV;
using DarkTonic.MasterAudio;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(DummyMovable))]
public class TVDestruction : DestructibleComponent, IDestructible, IStarEventHandler, ISaveable
{
    static public List<TVDestruction> TVList = new List<TVDestruction>();
    public int IdentifcationNumber = 3000;
    private bool broken = false;

    /// <summary>
    /// The setter only stores the flag; repair runs through OnRepairStart and OnRepairEnd.
    /// </summary>
    public bool Broken
    {
        get { return broken; }
        set
        {
            broken = value;
        }
    }

    public float forceToBreak = 4f;
    public float forceToBruise = 1.5f;

    public Texture FullDestroyed;
    public Texture HalfDestroyed;
    public Texture Normal;
    public GameObject BruisedTexture;
    public GameObject uiObject;
    public GameObject Model;

    /// <summary>
    /// This pose is captured in Awake, before any impact moves the TV. OnRepairStart returns the TV
    /// to it, and the save pack carries it across loads.
    /// </summary>
    private Vector3 startPos;
    private Quaternion startRot;

    MovablePhysics movablePhysics;
    DummyMovable dummyMovable;
    HingeJoint hj;
    Rigidbody rb;

    public bool IsBruised;

    public int BreakableID
    {
        get { return IdentifcationNumber; }
    }

    public bool SaveInDefaultSave => true;

    public int SavePriority => 208;

    protected override void Awake()
    {
        base.Awake();

        startPos = gameObject.transform.position;
        startRot = gameObject.transform.rotation;
        SetMainReferences();

        if (enabled)
        {
            TVList.Add(this);
        }
        // Every instance registers for saving, enabled or not, whereas only enabled ones join
        // TVList.
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        if (TVList.Contains(this))
        {
            TVList.Remove(this);
        }

        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void SetMainReferences()
    {
        movablePhysics = GetComponent<MovablePhysics>();
        dummyMovable = GetComponent<DummyMovable>();
        hj = GetComponent<HingeJoint>();
        rb = GetComponent<Rigidbody>();
    }

    float Locked = 0;

    private void Update()
    {
        if (Locked > 0)
        {
            Locked -= Time.deltaTime;
        }
    }

    float force = 0;

    public void RecalculateForce(Rigidbody other)
    {
        if (Broken)
        {
            return;
        }

        if (Locked > 0)
        {
            return;
        }

        force = Mathf.Abs(other.velocity.magnitude * other.mass);
        // There are two thresholds on speed times mass. With the defaults, 2 bruises (above 1.5),
        // 5 breaks (above 4), and anything up to 1.5 is ignored without sound. Set treats
        // IsBruised as a break, so a bruise-level hit on a TV that is already bruised also breaks
        // it.
        if (force > forceToBruise)
        {
            MasterAudio.PlaySound("TelevisionDamage");
            if (force > forceToBreak)
            {
                Debug.Log(force);

                Locked = 1f;
                Set(true);
            }
            else
            {
                // The lock after a bruise is shorter, so a follow-up hit 0.25 s later can already
                // break the TV.
                Locked = 0.25f;
                Set(false);
            }
        }
    }

    private void SetLayer(string layerName)
    {
        MovableBackup movableBackup = GetComponent<MovableBackup>();
        if (movableBackup != null)
        {
            // The target layer is passed with an array that holds the EnviroUI layer. Without a
            // MovableBackup component the layer is left unchanged.
            movableBackup.SetLayer(LayerMask.NameToLayer(layerName), new int[] {LayerMask.NameToLayer("EnviroUI")},
                false);
            movableBackup.ChangeBackupLayer(LayerMask.NameToLayer(layerName), false);
        }
    }

    /// <summary>
    /// Reapplies a saved stage without going through the impact path. A destroyed state wins over
    /// bruised and raises no OnStarEvent, while the bruised branch plays the break sound and sets
    /// the Default layer. Physics components stay disabled unless the TV is destroyed.
    /// </summary>
    private void LoadDestruction(bool bruised = false, bool destroyed = false)
    {
        DestructibleBase db = GetComponent<DestructibleBase>();
        dummyMovable.enabled = destroyed;
        movablePhysics.enabled = destroyed;
        IsBruised = bruised;
        if (destroyed) {
            uiObject.transform.gameObject.SetActive(false);
            rb.isKinematic = false;
            broken = true;
            Destroy(hj);
            Model.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", FullDestroyed);
            db.CurrentHP = 0;
            SetLayer("IngredientArea");
            return;
        }
        if (bruised)
        {
            BruisedTexture.SetActive(true);
            db.CurrentHP = db.MaxHP / 2;
            MasterAudio.PlaySound3DAtTransform("TVbreak", transform);
            SetLayer("Default");
        }
    }

    public void Set(bool IsDestroyed)
    {
        if (!enabled)
        {
            return;
        }

        if (broken)
        {
            return;
        }

        DestructibleBase db = GetComponent<DestructibleBase>();
        if (IsBruised || IsDestroyed)
        {
            // The hinge is destroyed and isKinematic cleared so the TV can fall. Then the layer,
            // texture and HP are updated, and OnStarEvent fires once, since the broken guard stops
            // any later call.
            broken = true;
            dummyMovable.enabled = broken;
            movablePhysics.enabled = broken;
            uiObject.transform.gameObject.SetActive(false);
            rb.isKinematic = false;
            Destroy(hj);
            SetLayer("IngredientArea");
            Model.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", FullDestroyed);
            db.CurrentHP = 0;
            if (OnStarEvent != null)
            {
                OnStarEvent.Invoke();
            }
        }
        else
        {
            // Bruising keeps the TV kinematic and on its hinge; only the overlay, the half HP, the
            // sound and IsBruised change.
            BruisedTexture.SetActive(true);
            db.CurrentHP = db.MaxHP / 2;
            MasterAudio.PlaySound3DAtTransform("TVbreak", transform);
            IsBruised = true;
        }
    }

    private void OnTriggerEnter(UnityEngine.Collider other)
    {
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

    public event Action OnStarEvent;

    /// <summary>
    /// Forces a break whatever the force, though the enabled and broken guards in Set still apply.
    /// </summary>
    public void Destruct()
    {
        Set(true);
    }

    public ISavePack SaveYourself()
    {
        TVDestructionSave save = new TVDestructionSave();
        return save.Set(this);
    }

    public override void OnRepairStart()
    {
        IsBeingRepaired = true;
        // broken stays true for the whole repair, so RecalculateForce and Set ignore contacts
        // until OnRepairEnd clears it.
        broken = true;
        gameObject.transform.position = startPos;
        gameObject.transform.rotation = startRot;
        rb.isKinematic = true;
        dummyMovable.enabled = false;
        movablePhysics.enabled = false;
        SetLayer("Default");
        Model.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", HalfDestroyed);
    }

    public override void OnRepairEnd()
    {
        IsBeingRepaired = false;
        BruisedTexture.SetActive(false);
        Broken = false;
        IsBruised = false;
        // Locked is cleared so that the next hit after a repair is evaluated at once.
        Locked = 0f;
        uiObject.transform.gameObject.SetActive(true);
        Model.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Normal);
    }

    public class TVDestructionSave : ISavePack
    {
        public float hpSave;

        public void AfterLoad()
        {
            var validTvs = FindObjectsOfType<TVDestruction>().Where(d => d.BreakableID == id).ToList();
            // When duplicates share the saved id and at least one has MovablePhysics enabled, the
            // copies with MovablePhysics disabled are removed. Only copies with a TVUI child are
            // destroyed, and each one's UI is unregistered first.
            if (validTvs.Count > 1)
            {
                if (validTvs.Any(d => d.movablePhysics.enabled))
                {
                    List<GameObject> temp = new List<GameObject>();
                    foreach (var invalid in validTvs)
                    {
                        if (!invalid.movablePhysics.enabled)
                        {
                            temp.Add(invalid.gameObject);
                        }
                    }
                    temp.ForEach(p =>
                    {
                        var tvui = p.GetComponentInChildren<TVUI>(true);
                        if (tvui != null)
                        {
                            TVUI.UnregisterUI(tvui);
                            DestroyImmediate(p);
                        }
                    });
                }
            }

            // DestroyImmediate leaves removed copies in validTvs, but Unity's null checks report
            // them as null, so this picks the first surviving TV.
            var destruction = validTvs.FirstOrDefault(d => d != null && !d.Equals(null));
            if (destruction != null)
            {
                destruction.LoadDestruction(isBruised, isBroken);

                // The saved pose replaces the one captured in this session's Awake only for a
                // broken TV, so a later repair returns the TV to where it stood before it broke.
                if (isBroken) {
                    SetStart(destruction);
                }
                // OnRepairStart runs after LoadDestruction, so its kinematic pose and
                // half-destroyed texture override the destroyed look just applied.
                if (isBeingRepaired)
                {
                    destruction.OnRepairStart();
                }

                var ui = destruction.GetComponentInChildren<TVUI>(true);
                if (ui != null)
                {
                    TVUI.RegisterUI(ui);
                    ui.SetAimingPlane();
                }

                // HP is set last so the saved value overrides the 0 or half HP that
                // LoadDestruction assigned.
                destruction.destructibleBase.CurrentHP = hpSave;
            }
        }

        private void SetStart(TVDestruction destruction)
        {
            destruction.startRot = repairRot;
            destruction.startPos = repairPos;
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            // There is no binary payload: the method returns false with a null array and
            // int.MinValue as id.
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
        public bool isBeingRepaired;
        public Vector3 repairPos;
        public Quaternion repairRot;

        internal ISavePack Set(TVDestruction tVDestruction)
        {
            id = tVDestruction.BreakableID;
            isBroken = tVDestruction.Broken;
            isBruised = tVDestruction.IsBruised;
            repairPos = tVDestruction.startPos;
            repairRot = tVDestruction.startRot;
            isBeingRepaired = tVDestruction.IsBeingRepaired;
            hpSave = tVDestruction.destructibleBase.CurrentHP;
            return this;
        }
    }
}
