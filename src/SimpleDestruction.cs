/*
 * Uses the shelf's impact rule: a trigger contact whose Rigidbody gives speed times mass above
 * forceToBreak makes the object dynamic. The object then moves to the Ingredient layer and
 * OnStarEvent is raised. Enabled instances join the static TVList in Awake.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class SimpleDestruction : MonoBehaviour, IStarEventHandler
{

    static public List<SimpleDestruction> TVList = new List<SimpleDestruction>();
    public int IdentifcationNumber = 3000;
    bool broken = false;
    /// <summary>
    /// Clearing the flag asks DestructionRepair to repair this BreakableID before false is stored.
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
    private void Awake()
    {
        if (enabled) {
            TVList.Add(this);
        }
      
    }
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

        // Speed times mass: a body of mass 0.5 at speed 10 gives 5, which is above the default
        // threshold of 4.
        force = Mathf.Abs(other.velocity.magnitude * other.mass);
        if (force > forceToBreak)
        {
            // New contacts are locked out for one second, and Update counts the lock down.
            Locked = 1f;
            Set(true);
        }
    }
    public bool IsBruised;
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

        // Set(true) expects MovablePhysics and DummyMovable on this object, although the
        // attributes require only Collider and Rigidbody.
        var mp = GetComponent<MovablePhysics>();
        var dm = GetComponent<DummyMovable>();
        Rigidbody rb = GetComponent<Rigidbody>();
        if (IsDestroyed)
        {
            rb.isKinematic = false;
            dm.enabled = true;
            mp.enabled = true;
            broken = true;

            // The layer changes before OnStarEvent fires, so handlers see the object already on
            // the Ingredient layer.
            gameObject.layer = LayerMask.NameToLayer("Ingredient");

            // The broken guard returns on every later call, so the event fires only on the
            // transition to broken.
            if(OnStarEvent != null)
            {
                OnStarEvent.Invoke();
            }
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

    public int BreakableID { get { return IdentifcationNumber; } }
    public bool Breakable { get { return true; } }
    public bool Empty { get => true; }
    public float Condition { get; set; }
    public bool DuringRepairSelf { get; set; }
    public bool DuringRepair { get; set; }
    public bool Disabled { get; set; }
    public Transform DefaultIconHinge { get; set; }
    public Transform RepairIconHinge { get; set; }
    public event Action OnStarEvent;
}
