/*
 * Tracks a damageable object's hit points, turns the HP percentage into a named condition state,
 * and reacts to state changes with particles and repair prompts. Damage arrives through physics
 * collisions or from other components writing CurrentHP. The setter clamps HP and writes the
 * damaged fraction into '_Mask' material properties, and UpdateState compares the percentage with
 * configured ranges for each state. Awake adds each enabled instance to the static
 * DestructibleBases list and registers it with the save manager, and the nested save pack later
 * finds the instance in that list by ID to restore HP and state. Setting CurrentHP alone does not
 * update the state; callers run UpdateState or read ActualState for that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WI;

public class DestructibleBase : DestructibleComponent, ICloneable, IStarEventHandler, ISaveable
{
    [Header("DestructibleBase")]
    [SerializeField]
    protected float currentHP = 10000;
    [SerializeField]
    public float MaxHP = 10000;
    /// <summary>
    /// Last state computed by UpdateState; transitions are detected against it, and it is passed to
    /// onStateChange as the previous state.
    /// </summary>
    public DestructibleBase.States actualState;
    public bool IsDestroyed;
    [SerializeField]
    private bool dontCheckIfRepairNeeded;
    /// <summary>
    /// While this is positive, collision damage is ignored; Update counts it down in unscaled time.
    /// </summary>
    private float LockTime;
    public MeshRenderer[] MeshRenderersWithVisualDestruction;
    public List<ParticleSystem> DestroyParticles;
    /// <summary>
    /// Scales collision damage: HP loss is relative speed times the other body's mass times this
    /// value.
    /// </summary>
    public float damagePerHitMultipler = 1f;
    private float wearingRatio = 1f;
    /// <summary>
    /// Door renderers that also receive the damage mask; HingeDestructable adds to this list during
    /// repair and UnregisterDoors removes from it.
    /// </summary>
    public List<MeshRenderer> DoorMeshRenderersWithVisualDestruction = new List<MeshRenderer>();

    public event Action OnHpChange;

    public event Action<States, States> onStateChange;

    public event Action OnStarEvent;

    /// <summary>
    /// Registry searched by ID in DestructibleBaseSave.AfterLoad; it holds only instances that were
    /// enabled when their Awake ran.
    /// </summary>
    public static List<DestructibleBase> DestructibleBases = new List<DestructibleBase>();

    /// <summary>
    /// Fraction of MaxHP, e.g. 2500 of 10000 gives 0.25. With MaxHP 0 this is 0/0, so no state
    /// range matches and UpdateState falls back to unspecificed.
    /// </summary>
    public float PercentageCondition => this.CurrentHP / this.MaxHP;

    public DestructibleBase.States ActualState
    {
        get
        {
            // Reading ActualState recomputes the state first, so reading it can raise
            // onStateChange.
            this.UpdateState();
            return this.actualState;
        }
    }

    public float WearingRatio
    {
        get
        {
            return this.wearingRatio;
        }
        set
        {
            this.wearingRatio = value;
        }
    }

    public virtual float CurrentHP
    {
        get
        {
            return this.currentHP;
        }
        set
        {
            // The mask gets the damaged fraction: setting 7500 with MaxHP 10000 gives condition
            // 0.75 and writes 0.25 to each material that has '_Mask'.
            this.currentHP = Mathf.Clamp(value, 0.0f, this.MaxHP);
            foreach (MeshRenderer meshRenderer in this.MeshRenderersWithVisualDestruction)
            {
                // An exception here is logged for this renderer, and the loop moves on to the next
                // one.
                try
                {
                    foreach (Material material in meshRenderer.materials.Where<Material>(x => x.HasProperty("_Mask")))
                        material.SetFloat("_Mask", 1f - this.PercentageCondition);
                }
                catch
                {
                    Debug.LogError("Can't find material with mask on: " + this.gameObject.name);
                }
            }
            foreach (MeshRenderer renderer in this.DoorMeshRenderersWithVisualDestruction)
            {
                foreach (Material material in renderer.materials.Where<Material>(x => x.HasProperty("_Mask")))
                    material.SetFloat("_Mask", 1f - this.PercentageCondition);
            }
        }
    }

    public bool SaveInDefaultSave => true;

    public int SavePriority => 1000;

    /// <summary>
    /// Leaves the registry and the save registration so that a later load cannot find this
    /// instance.
    /// </summary>
    private void OnDestroy()
    {
        if (DestructibleBase.DestructibleBases.Contains(this))
            DestructibleBase.DestructibleBases.Remove(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    protected override void Awake()
    {
        base.Awake();
        // base.Awake disables this component in the Leaderboards game state, so such instances are
        // never added to the registry.
        if (this.enabled)
            DestructibleBase.DestructibleBases.Add(this);
        Game.SaveLoadManager.RegisterToSave(this);
        // Null entries are dropped because the CurrentHP setter loops over these renderers without
        // null checks.
        this.DoorMeshRenderersWithVisualDestruction.RemoveAll(d => d == null);
        List<MeshRenderer> list = this.MeshRenderersWithVisualDestruction.ToList<MeshRenderer>();
        list.RemoveAll(d => d == null);
        this.MeshRenderersWithVisualDestruction = list.ToArray();
        this.destructibleBase = this;
        // Subscription order matters: on each transition the repair prompts run before the
        // particle handler.
        if (!this.dontCheckIfRepairNeeded)
            this.onStateChange += new Action<States, States>(this.CheckIfRepairNeeded);
        this.onStateChange += new Action<States, States>(this.OnChangeState);
        // Initial evaluation; if the serialized actualState differs from the computed state, the
        // handlers fire during Awake.
        this.UpdateState();
    }

    private void Update()
    {
        if (this.LockTime <= 0.0)
            return;
        this.LockTime -= Time.unscaledDeltaTime;
    }

    private void OnChangeState(DestructibleBase.States state, DestructibleBase.States prevState)
    {
        // Particles play only on entering destroyed and stop on any other state, including leaving
        // destroyed after a repair.
        if (this.DestroyParticles == null)
            return;
        if (state == DestructibleBase.States.destroyed)
            this.DestroyParticles.ForEach(x => x.Play());
        else
            this.DestroyParticles.ForEach(x => x.Stop());
    }

    private void CheckIfRepairNeeded(DestructibleBase.States st, DestructibleBase.States prevst)
    {
        // Only the good-to-acceptable step counts; a jump such as good straight to unacceptable
        // triggers neither branch. With a WorkStand, the first prompt also records the milestone,
        // so it is said once. Without a WorkStand the milestone stays unset, and RepairSuggested
        // is raised on every such step.
        if (st == DestructibleBase.States.acceptable && prevst == DestructibleBase.States.good && !PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstRepairAdvisable))
        {
            WorkStand component = this.gameObject.GetComponent<WorkStand>();
            if (component != null)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_STANDS_REPAIR_ADVISED", Intercom.Speaker.Manager, Intercom.Attitude.Negative, new string[1]
                {
          "(" + Localization.Get(component, false) + ")"
                }, false);
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.FirstRepairAdvisable);
            }
            else
                LanleTix.Singleton<EventsManager>.Me.InvokeEvent("RepairSuggested", 0.0f, false);
        }
        // The acceptable-to-unacceptable step raises a repair-needed prompt every time, with no
        // milestone gate.
        if (st != DestructibleBase.States.unacceptable || prevst != DestructibleBase.States.acceptable)
            return;
        WorkStand workStand = this.gameObject.GetComponent<WorkStand>();
        if (workStand != null)
        {
            LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_STANDS_REPAIR_NEEDED", Intercom.Speaker.Manager, Intercom.Attitude.Negative, new string[1]
            {
        "workstand_" + workStand.id
            }, false);
        }
        else
        {
            LanleTix.Singleton<EventsManager>.Me.InvokeEvent("RepairNeeded", 0.0f, false);
        }
    }

    public override void OnRepairEnd()
    {
        base.OnRepairEnd();
        // Clears the destroyed flag but leaves HP unchanged; the state is recomputed from whatever
        // HP the repair left.
        this.IsDestroyed = false;
        this.UpdateState();
    }

    public void UnregisterDoors(MeshRenderer rend)
    {
        this.DoorMeshRenderersWithVisualDestruction.RemoveAll(d => d == rend);
    }

    public virtual void Destroy()
    {
        this.IsDestroyed = true;
        // Zero HP makes PercentageCondition 0, so the result is whichever configured state range
        // includes 0.
        this.CurrentHP = 0.0f;
        this.UpdateState();
    }

    public virtual void UpdateState()
    {
        bool noStateMatched = true;
        // Tests every state in enum order. If configured ranges share a boundary, several states
        // can match and the later one wins, each firing its own transition. For example, with
        // unacceptable at 20..40 and acceptable at 40..70, a condition of exactly 40 fires
        // (unacceptable, old) and then (acceptable, unacceptable).
        foreach (DestructibleBase.States state in Enum.GetValues(typeof (DestructibleBase.States)))
        {
            if (this.IsThisState(state))
            {
                noStateMatched = false;
                bool stateChanged = state != this.actualState;
                if (stateChanged && this.onStateChange != null)
                    this.onStateChange(state, this.actualState);
                if (stateChanged)
                    this.actualState = state;
            }
        }
        if (!noStateMatched)
            return;
        // No range matched, e.g. the condition falls in a gap between ranges; the state becomes
        // unspecificed without raising onStateChange.
        this.actualState = DestructibleBase.States.unspecificed;
        Debug.LogError("Condition range values are wrong, check valid in Window->Constans. Current condition: " + this.PercentageCondition.ToString());
    }

    private bool IsThisState(DestructibleBase.States toCheck)
    {
        if (toCheck == DestructibleBase.States.unspecificed)
            return false;
        // Uses the first configured entry for the state; a state with no entry never matches.
        DestructibleStatesInfo destructibleStatesInfo = Constants.Me.destructibleStatesInfo.FirstOrDefault<DestructibleStatesInfo>(d => d.state == toCheck);
        // Bounds are inclusive and in percent: 4500 of 10000 HP gives 45, which matches a range of
        // 40..60.
        return destructibleStatesInfo != null && destructibleStatesInfo.Max >= (double) this.PercentageCondition * 100.0 && destructibleStatesInfo.Min <= (double) this.PercentageCondition * 100.0;
    }

    public ISavePack SaveYourself()
    {
        return new DestructibleBase.DestructibleBaseSave().Set(this);
    }

    private void OnCollisionEnter(Collision collision)
    {
        this.CollisionEnter(collision);
    }

    public void CollisionEnter(Rigidbody collisionRigidbody, Vector3 collisionRelativeVelocity)
    {
        // Damage requires a rigidbody, a game state without Baking, speed and mass strictly above
        // the configured thresholds, and no active lock.
        if (!(collisionRigidbody != null) || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) || ((double) collisionRelativeVelocity.magnitude <= Constants.Me.PowerNeededToMakeDamage || (double) collisionRigidbody.mass <= Constants.Me.MassNeededToMakeDamage || this.LockTime > 0.0))
            return;
        // Example: speed 4, mass 25 and multiplier 1 remove 100 HP. The state is not recomputed
        // here.
        this.destructibleBase.CurrentHP -= collisionRelativeVelocity.magnitude * collisionRigidbody.mass * this.damagePerHitMultipler;
        if (this.OnHpChange != null)
            this.OnHpChange();
        this.StarEvent();
    }

    /// <summary>
    /// Same rule as the Rigidbody overload, with body and velocity read from the Collision;
    /// OnCollisionEnter routes here.
    /// </summary>
    public void CollisionEnter(Collision collision)
    {
        if (!(collision.rigidbody != null) || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) || ((double) collision.relativeVelocity.magnitude <= Constants.Me.PowerNeededToMakeDamage || (double) collision.rigidbody.mass <= Constants.Me.MassNeededToMakeDamage || this.LockTime > 0.0))
            return;
        this.destructibleBase.CurrentHP -= collision.relativeVelocity.magnitude * collision.rigidbody.mass * this.damagePerHitMultipler;
        if (this.OnHpChange != null)
            this.OnHpChange();
        this.StarEvent();
    }

    private void StarEvent()
    {
        // Fires only in PelneLor with a StarsController present, and only at or below its
        // condition target.
        if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.PelneLor) && LanleTix.TemporalSingleton<StarsController>.Me != null && ((double) this.PercentageCondition <= LanleTix.TemporalSingleton<StarsController>.Me.HPTargetToTriggerStarSpawn && this.OnStarEvent != null))
            this.OnStarEvent();
    }

    public object Clone()
    {
        // Copies only the HP values and an empty renderer array. CurrentHP is assigned before
        // MaxHP, so it is clamped against the new object's default MaxHP.
        return new DestructibleBase()
        {
            MeshRenderersWithVisualDestruction = new MeshRenderer[0],
            CurrentHP = this.CurrentHP,
            MaxHP = this.MaxHP
        };
    }

    public void PasteDBValues(DestructibleBase db)
    {
        // CurrentHP is clamped against this object's existing MaxHP before MaxHP is copied.
        this.CurrentHP = db.CurrentHP;
        this.MaxHP = db.MaxHP;
    }

    protected void OnStateChange(DestructibleBase.States current, DestructibleBase.States previous)
    {
        this.onStateChange(current, previous);
    }

    /// <summary>
    /// Declaration order is the order in which UpdateState tests states; unspecificed never matches
    /// a range and serves only as the fallback.
    /// </summary>
    public enum States
    {
        destroyed,
        unacceptable,
        acceptable,
        good,
        perfect,
        unspecificed,
    }

    /// <summary>
    /// Save record holding the ID, the HP and the destroyed flag; BinaryData reports no binary
    /// payload.
    /// </summary>
    public class DestructibleBaseSave : ISavePack
    {
        public int id;
        public float currentHP;
        public bool destroyed;

        public DestructibleBase.DestructibleBaseSave Set(DestructibleBase baseD)
        {
            this.id = baseD.ID;
            this.currentHP = baseD.CurrentHP;
            this.destroyed = baseD.IsDestroyed;
            return this;
        }

        public void AfterLoad()
        {
            // If no registered instance has this ID, for example because it was disabled before it
            // could register, the record is ignored.
            DestructibleBase destructibleBase = DestructibleBase.DestructibleBases.Find(a => a.ID == this.id);
            if (!(destructibleBase != null))
                return;
            destructibleBase.CurrentHP = this.currentHP;
            // Recomputing the state from the loaded HP can fire onStateChange handlers during
            // load.
            destructibleBase.UpdateState();
            // IsDestroyed itself is not restored; a saved destroyed flag instead calls SetBreak on
            // an ActionDestructable, if the object has one.
            if (!this.destroyed)
                return;
            ActionDestructable actionDestructable = destructibleBase.GetComponent<ActionDestructable>();
            if (!(actionDestructable != null))
                return;
            actionDestructable.SetBreak();
        }

        public void BeforeSave()
        {
        }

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
}
