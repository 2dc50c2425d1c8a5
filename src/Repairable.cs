/*
 * Runs the repair of one destructible object. StartRepair records the starting HP and a duration
 * from RepairMode.GetRepairTime, Update moves CurrentHP toward MaxHP each unpaused frame, and
 * StopRepair frees the company's slot in RepairMode.CountOfRepair and marks the stand fixed.
 * OnStartRepair and OnEndRepair forward start and end to each listed DestructibleComponent, and a
 * GUI marker shows the company logo meanwhile. The object registers with the object container and
 * save system, and RepairableSave restarts an ongoing repair after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class Repairable : Clickable, ISaveable {
    [Header("Repairable")]
    public EGUIRepairMarker guiRepairMarker;
    public List<DestructibleComponent> destructibleComponents;
    public DestructibleBase destructibleBase;

    /// <summary>
    /// Set while a repair runs and cleared after it ends. The company slot to free is found through
    /// it.
    /// </summary>
    [HideInInspector] public RepairCompany SelectedCompany;

    public bool DuringRepair {
        get { return duringRepair; }
    }

    private bool duringRepair;

    private float repairTime;
    private float startHP;
    /// <summary>
    /// The fraction of the repair elapsed, used as the lerp factor.
    /// </summary>
    private float time;
    public bool doorNeedRepair;
    public bool LockedByStandStartState;
    /// <summary>
    /// RepairMode reads this to price and time a first repair differently.
    /// </summary>
    public bool NeverRepaired;

    public event Action OnStartRepair;
    public event Action OnEndRepair;
    public bool SaveInDefaultSave => true;

    public int SavePriority => 202;


    public override void Awake() {
        base.Awake();
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    protected virtual void OnDestroy() {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    protected virtual void Start() {
        AssignStartAction();
    }


    private void AssignStartAction() {
        foreach (var dComp in destructibleComponents) {
            // Subscribed in Start, so components only react to repairs that begin after Start has
            // run.
            OnStartRepair += dComp.OnRepairStart;
            OnEndRepair += dComp.OnRepairEnd;
        }
    }


    public bool StartRepair(RepairCompany company) {
        // Returns false without changes when a repair is already running, so callers that counted
        // a slot have to undo it.
        if (duringRepair) {
            return false;
        }

        SelectedCompany = company;
        doorNeedRepair = false;
        startHP = destructibleBase.CurrentHP;
        time = 0f;
        // The duration is computed from the HP missing now, so a resumed repair only covers the
        // remainder.
        repairTime = RepairMode.Me.GetRepairTime(SelectedCompany, this);
        if (SkillSystem.TryGetSkillStatic<FasterRepairs>(out var skill)) {
            // A FasterRepairs multiplier at or below zero finishes the repair at once.
            if (skill.GetMultipler() <= 0f) {
                InstantRepair();
                return true;
            }
        }

        duringRepair = true;
        if (guiRepairMarker.IsNotNull()) {
            guiRepairMarker.gameObject.SetActive(true);
            guiRepairMarker.CompanyLogo.texture = SelectedCompany.Logo;
        }

        // The company's wearing ratio is applied when the repair starts, not when it ends.
        destructibleBase.WearingRatio = company.WearingRatioAfterRepair;

        if (OnStartRepair.IsNotNull()) {
            OnStartRepair();
        }

        return true;
    }

    public void InstantRepair() {
        // Raises both start and end events, so components see a full cycle even without a timed
        // phase.
        destructibleBase.CurrentHP = destructibleBase.MaxHP;
        if (OnStartRepair.IsNotNull()) {
            OnStartRepair();
        }

        if (SelectedCompany.IsNull()) {
            SelectedCompany = RepairCompanyList.Me.SelectedToHire;
        }

        // Frees the company's slot. IndexOf looks the company up by reference in AvibleCompany.
        RepairMode.Me.CountOfRepair[RepairCompanyList.Me.AvibleCompany.IndexOf(SelectedCompany)]--;

        destructibleBase.IsDestroyed = false;
        Game.KitchenServices.Stands.UpdateStandState(gameObject, StandState.Fixed);
        destructibleBase.UpdateState();


        if (OnEndRepair.IsNotNull()) {
            OnEndRepair?.Invoke();
        }

        SelectedCompany = null;
    }

    private float ProgressRepair() {
        // For example, with repairTime 5 s and startHP 40 of 100, after 2.5 s time is 0.5 and HP
        // is 70. Mathf.Lerp clamps the factor, so HP stops at MaxHP once time passes 1.
        time += Time.deltaTime / repairTime;
        return Mathf.Lerp(startHP, destructibleBase.MaxHP, time);
    }

    private void Update() {
        if (!duringRepair) {
            return;
        }

        Repairing();
    }

    private void Repairing() {
        // While paused or with actions locked, time does not advance, so the repair resumes where
        // it stopped.
        if (GameManager.Paused || ActionsManager.Me.StandardActionsAreLocked) {
            return;
        }

        destructibleBase.CurrentHP = ProgressRepair();
        CheckFinishConditions();
    }

    private void CheckFinishConditions() {
        if (destructibleBase.CurrentHP >= destructibleBase.MaxHP) {
            StopRepair();
        }
    }


    /// <summary>
    /// RepairMode.TryStopRepair also calls this to end a repair early. HP then stays where progress
    /// left it, yet the object is still marked fixed and not destroyed.
    /// </summary>
    public void StopRepair() {
        RepairMode.Me.CountOfRepair[RepairCompanyList.Me.AvibleCompany.IndexOf(SelectedCompany)]--;
        duringRepair = false;
        if (guiRepairMarker.IsNotNull()) {
            guiRepairMarker.gameObject.SetActive(false);
        }

        if (OnEndRepair.IsNotNull()) {
            OnEndRepair();
        }

        destructibleBase.IsDestroyed = false;
        Game.KitchenServices.Stands.UpdateStandState(gameObject, StandState.Fixed);
        destructibleBase.UpdateState();
        SelectedCompany = null;
    }

    ISavePack ISaveable.SaveYourself() {
        return new RepairableSave().Set(this);
    }

    public class RepairableSave : ISavePack {
        public int Id;
        public bool isRepairing;
        public int companyID;
        public bool doorsBroken;

        public RepairableSave Set(Repairable toRepair) {
            Id = toRepair.destructibleBase.ID;
            isRepairing = toRepair.DuringRepair;
            if (isRepairing) {
                // The company ID is written only for an ongoing repair; otherwise it keeps its
                // default.
                companyID = toRepair.SelectedCompany.ID;
            }

            return this;
        }

        public void AfterLoad() {
            var repairable = Game.KitchenServices?.ObjectContainer?.GetObjects<Repairable>()
                .FirstOrDefault(d => d.destructibleBase.ID == Id);
            if (repairable.IsNull()) {
                return;
            }


            if (isRepairing) {
                var company = RepairCompanyList.Me.AvibleCompany.FirstOrDefault(d => d.ID == companyID);
                if (company.IsNotNull()) {
                    // Repairable.StartRepair does not count slots itself, so the slot is taken
                    // here and given back if the repair is refused.
                    RepairMode.Me.CountOfRepair[RepairCompanyList.Me.AvibleCompany.IndexOf(company)]++;
                    if (!repairable.StartRepair(company)) {
                        RepairMode.Me.CountOfRepair[RepairCompanyList.Me.AvibleCompany.IndexOf(company)]--;
                    }
                }
            }

            if (repairable.guiRepairMarker.IsNull()) {
                // Resources.FindObjectsOfTypeAll also finds inactive markers, so a marker can be
                // linked by destructible ID after loading.
                var gui = Resources.FindObjectsOfTypeAll<EGUIRepairMarker>().Where(d => d.ID == repairable.destructibleBase.ID)
                    .FirstOrDefault();
                if (gui.IsNotNull()) {
                    repairable.guiRepairMarker = gui;
                    repairable.guiRepairMarker.SetRepairable(repairable);
                }
            }

        }

        public void BeforeSave() {
        }

        public bool BinaryData(out int id, out byte[] data) {
            id = Id;
            data = null;
            // There is no binary payload: the method returns false with null data.
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) {
        }
    }
}
