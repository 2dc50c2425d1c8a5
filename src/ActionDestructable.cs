/*
 * Wears a stand down while its actions run, and can break it outright, either when its HP reaches
 * zero or by a random roll after a large HP drop. Update charges damage once per check interval,
 * scaled by how many of the linked actions are currently switched on. Breaking locks every action
 * off, marks the stand broken and fires an achievement event. Repair locks the actions during the
 * work and unlocks them afterwards. The active count and broken flag go into the save and are
 * restored by ID after loading.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a damage state with a percent chance (0–100) that the stand breaks when a random roll
/// happens in that state.
/// </summary>
[System.Serializable]
public class DestroyChanceField
{
    [SerializeField]
    public DestructibleBase.States On;
    [Range(0, 100)]
    public float Chance;
    public DestroyChanceField(DestructibleBase.States state, float newChance)
    {
        On = state;
        Chance = newChance;
    }

}
[RequireComponent(typeof(DestructibleBase))]
public class ActionDestructable : DestructibleComponent, ISaveable
{

    [Header("ActionDestructable")]
    public float SubtractionNeededToRecalculate = 60;
    /// <summary>
    /// float.MinValue marks that no check has run yet; the first check seeds it with the current
    /// HP.
    /// </summary>
    float LastCheckHPState = float.MinValue;
    private bool isBreak = false;
    public float PrecipitationSmellOfBurnRatio = 1;
    public List<DestroyChanceField> DestroyActions = new List<DestroyChanceField>();
    [SerializeField] public List<MonoBehaviour> Actions = new List<MonoBehaviour>();
    [SerializeField] public List<HeatTrigger> HeatTriggers = new List<HeatTrigger>();
    public float DamagePerSecond;
    public bool Lock;
    /// <summary>
    /// Number of linked actions currently switched on, kept by the OnSwitchOn/OnSwitchOff handlers
    /// added in Start; damage per check is multiplied by it, so zero active actions means no wear.
    /// </summary>
    public int CountOfActive = 0;
    private float Seconds = 0;
    private List<IDisableOnDestruction> disableOnDestruction;
    /// <summary>
    /// Scans the scene again only while the cached list is null or empty; once it holds entries,
    /// that list is returned unchanged.
    /// </summary>
    public static List<ActionDestructable> ActionDestructables
    {
        get
        {
            if(actionDestructables == null || actionDestructables.Count == 0)
            {
                actionDestructables = Object.FindObjectsOfType<ActionDestructable>().ToList();
            }
            return actionDestructables;
        }
        set => actionDestructables = value;
    }

    private static List<ActionDestructable> actionDestructables = new List<ActionDestructable>();

    /// <summary>
    /// Built lazily from Actions the first time it is read, and rebuilt whenever the list is empty.
    /// </summary>
    private List<IDisableOnDestruction> DisableOnDestruction
    {
        get
        {
            if (disableOnDestruction == null || disableOnDestruction.Count == 0)
                FillDisableOnDestruction();
            return disableOnDestruction;
        }
    }

    public bool SaveInDefaultSave => true;

    public int SavePriority => 201;

    /// <summary>
    /// Null entries in Actions are skipped, and entries that don't implement IDisableOnDestruction
    /// are logged and left out.
    /// </summary>
    private void FillDisableOnDestruction()
    {
        disableOnDestruction = new List<IDisableOnDestruction>();
        foreach (MonoBehaviour action in Actions.Where(m => m != null))
        {
            IDisableOnDestruction mB = action as IDisableOnDestruction;
            if (mB != null)
                disableOnDestruction.Add(mB);
            else
                Debug.LogError(action.gameObject.name + " isn't a IDisableOnDestruction");
        }
    }

    /// <summary>
    /// Keeps every linked action locked off for the whole repair.
    /// </summary>
    public override void OnRepairStart()
    {
        base.OnRepairStart();
        foreach (IDisableOnDestruction disableItem in DisableOnDestruction)
            disableItem.LockAndSwitchOff();
    }

    public override void OnRepairEnd()
    {
        base.OnRepairEnd();
        isBreak = false;
        foreach (IDisableOnDestruction disableItem in DisableOnDestruction)
            disableItem.Unlock();
    }
    protected override void Awake()
    {
        base.Awake();
        destructibleBase = GetComponent<DestructibleBase>();
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void Start()
    {
        // The counters below assume CountOfActive starts from the inspector value, because the
        // handlers only add and subtract.
        Seconds = 0;
        foreach (IDisableOnDestruction disableItem in DisableOnDestruction)
        {
            disableItem.OnSwitchOn += () => CountOfActive++;
            disableItem.OnSwitchOff += () => CountOfActive--;
        }
    }

    private void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void SetPrecipitationSmellOfDestruction(DestructibleBase.States state)
    {
        if (state == DestructibleBase.States.unacceptable)
        {
            HeatTriggers.ForEach(x => x.damaged = !x.damaged);
        }
    }

    private void Update()
    {
        if (Lock || destructibleBase.IsDestroyed) return;

        if (Constants.Me.DestroyTimeCheck > 0)
        {
            // Seconds counts scaled simulation time, so a faster stand tick rate shortens the real
            // time between checks.
            Seconds += Time.deltaTime * Game.KitchenServices.Stands.simTickTimeMod;
            if (Seconds > Constants.Me.DestroyTimeCheck)
            {
                SlowerStandsDestruction standsDestruction;
                // Damage is applied once per interval, not per second: with WearingRatio 1,
                // DamagePerSecond 2, three active actions and a skill multiplier of 0.5, each
                // check removes 3 HP.
                destructibleBase.CurrentHP -= destructibleBase.WearingRatio * DamagePerSecond * CountOfActive * (SkillSystem.TryGetSkillStatic(out standsDestruction) ? standsDestruction.GetMultipler() : 1f);
                if (LastCheckHPState == float.MinValue)
                    LastCheckHPState = destructibleBase.CurrentHP;
                // LastCheckHPState is refreshed on every check, so the roll needs a loss greater
                // than SubtractionNeededToRecalculate between two consecutive checks. With the
                // default 60, a drop from 500 to 430 rolls and a drop to 450 does not.
                if (LastCheckHPState - SubtractionNeededToRecalculate > destructibleBase.CurrentHP)
                {
                    GetRandomChanceForDestroyObject();
                }
                LastCheckHPState = destructibleBase.CurrentHP;
                Seconds = 0;
                if (destructibleBase.CurrentHP <= 0)
                {
                    destructibleBase.CurrentHP = 0;
                    SetBreak();
                }
            }
        }
    }
    /// <summary>
    /// Every entry whose state matches the current state rolls on its own, so several matching
    /// entries give several chances to break.
    /// </summary>
    private void GetRandomChanceForDestroyObject()
    {
        foreach (var item in DestroyActions)
        {
            if (item.On == destructibleBase.ActualState)
            {
                // Random.Range with int arguments returns 0–99, so a Chance of 25 succeeds on 25
                // of the 100 values.
                if (UnityEngine.Random.Range(0, 100) < item.Chance)
                {
                    SetBreak();
                }
            }
        }
    }

    [ContextMenu("Destroy")]
    public void SetBreak()
    {
        if (destructibleBase != null) destructibleBase.Destroy();
        isBreak = true;
        // Reads the backing field directly, not the lazily filled property.
        foreach (IDisableOnDestruction disableItem in disableOnDestruction)
            disableItem.LockAndSwitchOff();

        Game.KitchenServices.Stands.UpdateStandState(gameObject, StandState.Broken);
        LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Destroy, null);
    }

    public ISavePack SaveYourself()
    {
        return new ActionDestructableSave
        {
            countOfActive = CountOfActive,
            isBreak = isBreak,
            id = ID,
        };
    }

    /// <summary>
    /// Restored after loading by matching id against ActionDestructables. No binary payload is
    /// used; BinaryData reports false.
    /// </summary>
    public class ActionDestructableSave : ISavePack
    {
        public int id;
        public int countOfActive;
        public bool isBreak;

        public void AfterLoad()
        {
            ActionDestructable actionDestructable = ActionDestructable.ActionDestructables.Find(a => a.ID == id);
            if (actionDestructable != null)
            {
                actionDestructable.CountOfActive = countOfActive;
                actionDestructable.isBreak = isBreak;
            }
            else
            {
                Debug.LogError($"LOAD: Missing ActionDestructableSave {id}");
                return;
            }
            // SetBreak is run again so the loaded stand is also destroyed, locked off and reported
            // broken, not only flagged.
            if(isBreak)
                actionDestructable.SetBreak();
            if(isBreak && !Game.KitchenServices.Stands.BrokenStands.Contains(actionDestructable.gameObject))
                Game.KitchenServices.Stands.BrokenStands.Add(actionDestructable.gameObject);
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
