/*
 * Drives repair mode while the phone is held. Each frame it raycasts 2 units from the main camera
 * against repairableMask, sets iconMode, fills and opens the repair window with condition, cost
 * and time, and starts or stops a repair on left click. Repairs are charged through
 * GetRepairCashValue, counted per company in CountOfRepair, and handed to Repairable, which frees
 * the count when it ends. Scene loads switch the mode by the active movable, and states in
 * repairDisabledGameModes skip the per-frame work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using LanleTix;
using WI;

public class RepairMode : Singleton<RepairMode> {
    [SerializeField] private GameState[] repairDisabledGameModes = new GameState[0];
    /// <summary>
    /// Raised with the stand id after a repair starts on an object that has a WorkStand.
    /// </summary>
    public static event Action<int> OnRepair;
    public IconMode iconMode;
    public LayerMask repairableMask;
    /// <summary>
    /// One counter per company, in the same order as RepairCompanyList.AvibleCompany. It counts
    /// repairs in progress and is compared against MaxRepairCount.
    /// </summary>
    public List<int> CountOfRepair = new List<int>();

    private bool isActive;
    private bool CompanyListIsActive;
    private Repairable lastRepairable;

    public bool IsActive {
        get { return isActive; }
        set {
            // The window closes only on a change from active to inactive; setting the same value
            // again changes nothing else.
            if (value != isActive) {
                if (!value) {
                    GUIKitchen.Me.repairMode.CloseWindow();
                }
            }

            isActive = value;
        }
    }

    void Start() {
        if (repairDisabledGameModes.Contains(GameManager.Me.GameState)) {
            iconMode = IconMode.None;
        }

        // Adds one zero per company, so the list has to be filled before any repair indexes it.
        for (int i = 0; i < RepairCompanyList.Me.AvibleCompany.Count; i++) {
            CountOfRepair.Add(0);
        }

        GameManager.Me.OnLoadSceneComplete += Me_OnLoadSceneComplete;
    }

    private void Me_OnLoadSceneComplete() {
        // Errors during the switch are swallowed, so a missing player or movable leaves the mode
        // unchanged.
        if (GameManager.Me.GameState == GameState.None) return;
        try {
            if (Player.Me.ActiveMovable is Phone) {
                TurnOn();
            } else {
                TurnOff();
            }
        } catch (Exception) {
        }
    }

    void Update() {
        if (GameManager.Paused || repairDisabledGameModes.Contains(GameManager.Me.GameState)) {
            return;
        }

        if (IsActive) {
            RaycastHit hit;

            var cast = Physics.Raycast(
                Camera.main.transform.position,
                Camera.main.transform.forward,
                out hit, 2f, repairableMask);

            // When nothing was hit, hit.transform is null and r stays null.
            Repairable r = hit.transform == null ? null : hit.transform.GetComponent<Repairable>();


            if (lastRepairable) {
                // Removes the hover from the previous object when the ray now hits nothing or a
                // different object.
                if ((!r) || r != lastRepairable) {
                    lastRepairable.OnHover(false, false);
                }
            }

            if (cast && hit.transform.gameObject.tag == "Repairable") {
                DestructibleBase db = hit.transform.gameObject.GetComponent<DestructibleBase>();

                // Without a DestructibleBase both sides are null and the lifted comparison is
                // false, so only damaged objects reach RepairableAction.
                if (db?.CurrentHP < db?.MaxHP) {
                    RepairableAction(r);
                } else {
                    iconMode = IconMode.None;
                }
            } else {
                iconMode = IconMode.None;
                if (CompanyListIsActive) {
                    GUIKitchen.Me.repairMode.CloseWindow();
                    CompanyListIsActive = false;
                }
            }

            if (Game.Input.Menu.GetButtonDown()) {
                GUIKitchen.Me.pauseMenu.OpenWindow();
            }
        } else {
            iconMode = IconMode.None;
        }
    }

    /// <summary>
    /// IDs of stands blocked from repair. StartRepair(Repairable, bool) checks it, but
    /// StartRepairWithCustomCost does not.
    /// </summary>
    public static List<int> cannotRepairWithID = new List<int>();

    public void StartRepair(Repairable r, bool withoutChangeCash = false) {
        // Transakcja
        var stand = r.GetComponent<WorkStand>();
        if (stand != null && cannotRepairWithID.Contains(stand.id)) {
            Debug.LogError($"Cannot repair {stand.name} yet (tutorial is {(FirstPlayTutorial.Active ? "active" : "inactive")}).");
            return;
        }
        if (!withoutChangeCash) {
            // The cost is charged before the repair starts, using the current condition and the
            // hired company.
            PlayerStats.Me.ChangeCash(-GetRepairCashValue(r), PlayerStats.CashType.REPAIR); // z kasy gracza
        }

        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox)) {
            // Sandbox games record no repair achievement.
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.Repair, GetRepairCashValue(r));
        }
        StartRepair(r);
    }
    public void StartRepairWithCustomCost(Repairable r, float price) {
        PlayerStats.Me.ChangeCash(-price, PlayerStats.CashType.REPAIR); // z kasy gracza

        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox)) {
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.Repair, price);
        }
        StartRepair(r);
    }

    private void StartRepair(Repairable r)
    {
        // The slot is taken under SelectedCompanyID. The company assigned next is the one
        // Repairable uses to find the slot to free.
        CountOfRepair[RepairCompanyList.Me.SelectedCompanyID]++;
        // Sets the hired company first, so an instant repair frees the slot taken above.
        r.SelectedCompany = RepairCompanyList.Me.SelectedToHire;
        // Sandbox repairs finish immediately; other states run a timed repair.
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox)) // testowy
        {
            r.InstantRepair();
        }
        else
        {
            r.StartRepair(RepairCompanyList.Me.SelectedToHire); // naprawia prawdziwiee
        }
        
        var stand = r.GetComponent<WorkStand>();
        if (stand != null && OnRepair != null)
        {
            OnRepair(stand.id);
        }
    }

    public void TryStopRepair(Repairable r) {
        // Condition is scaled to a percent before the comparison, so 0.8 becomes 80. A repair can
        // only be stopped once the object is above the configured threshold.
        if (r.destructibleBase.PercentageCondition * 100 > Constants.Me.PercentageConditionNeededToStopRepair) {
            r.StopRepair();
        }
    }

    public void CloseRepairMode() {
    }

    public void RepairableAction(Repairable r) {
        if (r == null) {
            Debug.LogError("Repairable object require Repairable script");
            return;
        }

        // The checks run in order: fully fixed, locked by start state, already repairing, then the
        // offer. Each earlier case returns before the window is updated.
        if (r.destructibleBase.PercentageCondition > 0.99f && !r.doorNeedRepair) {
            iconMode = IconMode.Fixed;
            return;
        }

        if (r.LockedByStandStartState) {
            iconMode = IconMode.CantAfford;
            return;
        }

        if (r.DuringRepair) {
            GUIKitchen.Me.repairMode.CloseWindow();
            CompanyListIsActive = false;
            // While a repair runs, a left click tries to stop it early.
            if (Game.Input.LeftClick.GetButtonDown()) {
                TryStopRepair(r);
            }

            return;
        }

        if (r.NeverRepaired) {
            // A never-repaired object shows 0 percent, the cost from StandsStartStateManager, and
            // the time for the first company rather than the hired one.
            GUIKitchen.Me.repairMode.UpdateWindowInfo(0, StandsStartStateManager.Me.GetCost(r),
                (int)GetRepairTime(RepairCompanyList.Me.AvibleCompany[0], r));
        } else {
            GUIKitchen.Me.repairMode.UpdateWindowInfo((int)(r.destructibleBase.PercentageCondition * 100),
                GetRepairCashValue(r), (int)GetRepairTime(RepairCompanyList.Me.SelectedToHire, r));
        }

        r.OnHover(true, true);

        lastRepairable = r;
        if (!CompanyListIsActive) {
            GUIKitchen.Me.repairMode.OpenWindow();
            CompanyListIsActive = true;
        }

        // This parses as (affordable and under the company's cap) or the PelneLor flag or the
        // Leaderboards state. Either state offers repair regardless of cash and cap.
        if (PlayerStats.Me.Cash > GetRepairCashValue(r)
            && CountOfRepair[RepairCompanyList.Me.SelectedCompanyID] <
            RepairCompanyList.Me.SelectedToHire.MaxRepairCount || GameManager.Me.GameState.HasFlag(GameState.PelneLor) || GameManager.Me.GameState == GameState.Leaderboards) {
            // When deltaTime is zero, the icon is left as it is and no click is read.
            if (Time.deltaTime != 0) {
                iconMode = IconMode.Repair;
            } else {
                return;
            }

            if (Game.Input.LeftClick.GetButtonDown(true, "tut_repair")) {
                StartRepair(r, false);
            }
        } else {
            iconMode = IconMode.CantAfford;
        }
    }

    private int GetRepairCashValue(Repairable r) {
        // Missing percent times price multiplier, cost per percent and skill multiplier, truncated
        // to int. For example, condition 0.75, multiplier 1.2 and cost 2 give 25 × 1.2 × 2 = 60.
        return (int)((1f - r.destructibleBase.PercentageCondition) * 100 * RepairCompanyList.Me.SelectedToHire.PriceMultipler *
                     Constants.Me.CostPerPerpercentage * (SkillSystem.TryGetSkillStatic<BetterRepairPrices>(out var skill) ? skill.GetMultipler() : 1));
    }

    public float GetRepairTime(RepairCompany selected, Repairable r) {
        // Missing HP divided by HP per tick gives ticks, and dividing by ticks per second gives
        // seconds. The result is then scaled by company and skill. For example, 50 missing HP at 5
        // per tick and 0.5 s per tick gives 10 ticks, which is 5 seconds at multiplier 1.
        return ((r.destructibleBase.MaxHP - r.destructibleBase.CurrentHP) /
                Constants.Me.RepairBaseValuePerTick /
                (1f / Game.KitchenServices.Stands.startSimTickTime) / selected.RepairTimeMultipler *
                (SkillSystem.TryGetSkillStatic<FasterRepairs>(out var skill) ? skill.GetMultipler() : 1));
    }

    public void TurnOn()
    {
        IsActive = true;
        // Kitchen clicks are disabled while repair mode uses the left click; TurnOff enables them
        // again.
        Game.KitchenServices.KitchenInput.DisableClick();
    }

    public void TurnOff()
    {
        IsActive = false;
        Game.KitchenServices.KitchenInput.EnableClick();
        if (lastRepairable != null) lastRepairable.OnHover(false, false);
    }

    public enum IconMode {
        CantAfford,
        Repair,
        Fixed,
        None
    }
}
