/*
 * Breaks a fan after three strong hits and shakes it on the first two. The Locked countdown in
 * Update throttles trigger contacts to one check per second. Each check takes the other body's
 * speed times mass, and a hit above forceToBreak raises HitCount. Destruct removes the
 * FanController, lets the Rigidbody fall with an upward push and raises the star event. The save
 * pack keeps the id, broken state and HitCount; AfterLoad restores the count and, for a broken fan
 * without a controller, the scene-setter mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FanDestruction : MonoBehaviour, IDestructible, IStarEventHandler, ISaveable
{
    private Rigidbody rb;

    private DummyMovable dummy;

    private FanController controller;

    /// <summary>
    /// Enabled fans add themselves in Awake and leave in OnDestroy; AfterLoad searches this list by
    /// BreakableID.
    /// </summary>
    public static List<FanDestruction> Fans = new List<FanDestruction>();

    public static int RepairPrice = 10;

    public static float RepairTime = 4f;

    public int IdentifcationNumber = 3000;
    public float forceToBreak = 4f;

    public GameObject ObjectWithMainRenderer;

    /// <summary>
    /// Strong hits counted so far; it is carried across saves.
    /// </summary>
    public int HitCount;

    public float ShakeTime = 0.2f;

    #region IDestructible

    private bool broken;

    /// <summary>
    /// Seconds left during which triggers are ignored; each accepted contact sets it to 1, and
    /// Update counts it down.
    /// </summary>
    private float Locked;
    private float force;

    public bool Broken
    {
        get { return broken; }
        set
        {
            if (!value)
            {
                // Clearing the flag asks DestructionRepair to repair by BreakableID; setting it
                // true only stores the flag.
                DestructionRepair.Me.Repair(BreakableID);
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
    public Transform RepairIconHinge { get; set; }

    public bool SaveInDefaultSave => true;
    public int SavePriority => 207;

    #endregion

    void Awake()
    {
        if (enabled)
        {
            Fans.Add(this);
            // Condition starts at 1 only for fans enabled at wake time.
            Condition = 1;
        }
        
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        dummy = GetComponent<DummyMovable>();

        // A fan with no FanController is entered into the scene setter at start.
        if (GetComponent<FanController>() == null)
            AfterDestroySetterToKitchenSetterScene.EnterToSetter(BreakableID, gameObject);
    }

    void Update()
    {
        if (Locked > 0)
            Locked -= Time.deltaTime;
    }

    private void OnDestroy()
    {
        Fans.Remove(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Locked is set before the Rigidbody search, so a contact with no body, or with too weak a
        // hit, still starts the one-second pause.
        if (Locked > 0) return;
        if (!enabled || Broken)
            return;



        Locked = 1;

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
        force = Mathf.Abs(other.velocity.magnitude * other.mass);
        // Example: with forceToBreak 4, a 1 kg body at 5 m/s gives 5 and counts; the third such
        // hit calls Destruct instead of shaking.
        if (force > forceToBreak)
        {
            HitCount++;

            if (HitCount == 3)
            {
                Destruct();
                return;
            }


            StartCoroutine(Shaking());
        }
    }

    #region IDestructible implementation

    public void Destruct()
    {
        // The broken flag is set first, so later triggers return early. rb and dummy are cached in
        // Start, so Destruct relies on Start having run.
        broken = true;
        var controller = GetComponent<FanController>();

        if (controller != null) Destroy(controller);

        dummy.enabled = true;
        rb.isKinematic = false;
        // A force of 1000 along world up, applied with the default force mode, acts as the fan
        // becomes dynamic.
        rb.AddForce(Vector3.up * 1000);
        // Layer 12 is set on the fan and its direct children only; deeper descendants keep their
        // layers.
        gameObject.layer = 12;
        foreach (Transform child in transform)
        {
            child.gameObject.layer = 12;
        }

        Condition = 0;

        if (this.controller != null)
            this.controller.enabled = false;

        OnStarEvent?.Invoke();
    }

    private IEnumerator Shaking()
    {
        float timing = 0;
        int countOfStep = 1;
        // direction is -1 or +1. Each frame either moves by step and shrinks step by 5%, or, once
        // a run is used up, flips direction without moving and picks a new run of 1 or 2 frames.
        // Example: +0.01, a flip frame, -0.0095, then possibly -0.009025. The loop ends once
        // ShakeTime seconds of frame time have passed.
        int direction = UnityEngine.Random.Range(0, 2) * 2 - 1;
        float step = 0.01f;
        while (timing < ShakeTime)
        {
            timing += Time.deltaTime;
            if (countOfStep > 0)
            {
                countOfStep--;
                transform.Translate(Vector3.up * step * direction);
                step *= 0.95f;
            }
            else
            {
                direction = -direction;
                countOfStep = UnityEngine.Random.Range(1, 3);
            }

            yield return null;
        }
    }

    #endregion

    public event Action OnStarEvent;

    #region ISaveable

    public ISavePack SaveYourself()
    {
        return new FanDestructionSave
        {
            id = BreakableID,
            isBroken = Broken,
            HitCount = HitCount
        };
    }

    public class FanDestructionSave : ISavePack
    {
        public int id;
        public bool isBroken;

        public int HitCount;

        public void AfterLoad()
        {
            // Takes the first listed fan with this BreakableID.
            var fan = Fans.Find(fn => fn.BreakableID == id);

            if (fan != null)
            {
                // -1 means the object is not in the reflection list; Dictionary.Add throws if this
                // BreakableID is already mapped.
                if (isBroken && fan.GetComponent<FanController>() == null)
                {
                    int IndexInArrayFan = KitchenSceneSetter.Me.GetIDFromReflectionList(fan.gameObject);

                    if (IndexInArrayFan != -1)
                    {
                        AfterDestroySetterToKitchenSetterScene.BreakableIDandID.Add(fan.BreakableID, IndexInArrayFan);
                    }
                }

                // The hit count is restored for every fan found, broken or not; the broken flag
                // itself is not set here.
                fan.HitCount = HitCount;
            }
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// No binary payload: it returns false with null data.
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
    }

    #endregion
}
