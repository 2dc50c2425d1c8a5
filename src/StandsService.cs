/*
 * Tracks the scene's work stands and its broken and working stand lists, and produces the
 * simulation tick that advances the game's day time. Initialize waits for configurations to load
 * before copying the tick and accelerator settings. Each kitchen scene load then resets the start
 * time, collects the stands and creates a StandsServiceUpdater whose per-frame callback drives
 * Update; leaving the kitchen destroys that updater and clears all lists. The accelerator changes
 * in single steps, becomes simTickTimeMod, and scales both the measured tick and the reported
 * SimTickTime.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Linq;
using LanleTix;
using System.Collections.Generic;
using Configuration;
using System;
using Initialization;

public class StandsService : IStandsService, IKitchenService, IInitializable
{
    public bool Initialized { get; private set; }

    private float startTime;

    private bool simTick;
    private bool simTickSwitch;
    private float simTickTime;

    public float startSimTickTime { get; set; }

    public float simTickTimeMod { get; set; } = 1.0f;
    public float simTickTimeMultipler { get; set; } = 1.0f;

    private float _maxAccelerator = 10.0f;
    private int _currentAccelerator = 1;

    public IReadOnlyList<WorkStand> workStands => workStandsInternal;
    private List<WorkStand> workStandsInternal = new List<WorkStand>();

    public List<GameObject> BrokenStands { get; set; } = new List<GameObject>();

    public List<GameObject> WorkingStands { get; set; } = new List<GameObject>();

    public List<StandsConfiguration.VirtualProductSphereDataCell> virtualProductSphereTemplates { get; set; }

    public bool SimTick => simTick;
    /// <summary>
    /// Tick length after both scale factors; a raw value of 1.0 with mod 2 and multiplier 1.5 gives
    /// 3.
    /// </summary>
    public float SimTickTime => simTickTime * simTickTimeMod * simTickTimeMultipler;
    public float SimTickTimeUnscaled => simTickTime;
    private StandsServiceUpdater ServiceUpdater { get; set; }

    #region IService

    public void Initialize(Action initialized)
    {
        // Callers get the initialized callback only after configurations report ready.
        Game.Coroutines.StartWaitForPredicate(
            () => Game.Configurations.Initialized,
            () =>
            {
                _maxAccelerator = Game.Configurations.Common.Stands.MaxAccelerator;
                startSimTickTime = Game.Configurations.Common.Stands.StartSimTickTime;
                simTickTimeMod = Game.Configurations.Common.Stands.SimTickTimeMod;
                simTickTimeMultipler = Game.Configurations.Common.Stands.SimTickTimeMultipler;
                virtualProductSphereTemplates = new List<StandsConfiguration.VirtualProductSphereDataCell>(Game.Configurations.Common.Stands.VirtualProductSphereTemplates);
                Initialized = true;
                initialized?.Invoke();
            });
    }

    public void Deinitialize()
    {
        Initialized = false;
    }

    #endregion

    #region IKitchenService

    public void HandleLeavingKitchenGame()
    {
        if (ServiceUpdater != null)
        {
            // Destroying the updater stops the per-frame Update until the next kitchen scene load
            // creates a new one.
            UnityEngine.Object.DestroyImmediate(ServiceUpdater.gameObject);
        }

        BrokenStands.Clear();
        WorkingStands.Clear();
        workStandsInternal.Clear();
    }

    public void HandleKitchenSceneLoaded()
    {
        // Reset so that the first tick measures from scene load rather than from an earlier scene.
        startTime = Time.time;
        GetAllWorkStands();

        var updaterObject = new GameObject("StandsServiceUpdater");
        ServiceUpdater = updaterObject.AddComponent<StandsServiceUpdater>();
        ServiceUpdater.Initialize(Update);
    }

    public void HandleKitchenSceneShown()
    {
    }

    #endregion

    #region Speed acceleration

    /// <summary>
    /// Steps by one while below the float maximum, so a maximum of 2.5 lets the value reach 3.
    /// </summary>
    public void IncreaseTimeAcceleration()
    {
        if (_currentAccelerator < _maxAccelerator)
        {
            _currentAccelerator += 1;
        }
        UpdateSimTickModValue();
    }

    /// <summary>
    /// Pass returnToDefault = true to reset value to 1
    /// </summary>
    public void DecreaseTimeAcceleration(bool returnToDefault = false)
    {
        if (returnToDefault)
        {
            _currentAccelerator = 1;
        }
        else
        {
            if (_currentAccelerator > 1)
            {
                _currentAccelerator -= 1;
            }
        }
        UpdateSimTickModValue();
    }

    #endregion

    //get WorkStand by ID
    public WorkStand GetWorkStand(int id)
    {
        return workStands.FirstOrDefault(s => s.id == id);
    }

    //create and return temporaray camera point
    public Stand CreateTemporaryStand()
    {
        var tempPointGO = new GameObject();
        return tempPointGO.AddComponent<Stand>();
    }

    /// <summary>
    /// Sets every collected stand that has a destructible component back to full HP and lets it
    /// refresh its state.
    /// </summary>
    public void UnlockAllStands()
    {
        foreach (WorkStand stand in workStands)
        {
            var destructable = stand.GetComponent<DestructibleBase>();

            if (destructable != null)
            {
                destructable.CurrentHP = destructable.MaxHP;
                destructable.UpdateState();
            }
        }
    }

    /// <summary>
    /// Moves the object from one list to the other without creating duplicates; states other than
    /// Broken and Fixed are ignored.
    /// </summary>
    public void UpdateStandState(GameObject gameObj, StandState destinationState) 
    {
        switch (destinationState) 
        {
            case StandState.Broken:
                UpdateStandList(WorkingStands, BrokenStands, gameObj);
                break;

            case StandState.Fixed:
                UpdateStandList(BrokenStands, WorkingStands, gameObj);
                break;
        }
    }

    #region Private methods

    private void UpdateSimTickModValue()
    {
        simTickTimeMod = _currentAccelerator;
    }

    private void GetAllWorkStands()
    {
        // Only active objects are found; Container instances are then dropped from the list.
        WorkStand[] workStands = UnityEngine.Object.FindObjectsOfType<WorkStand>();
        List<WorkStand> standsList = new List<WorkStand>(workStands);
        standsList.RemoveAll(w => w is Container);
        workStands = standsList.ToArray();
        workStandsInternal = new List<WorkStand>();

        for (int i = 0; i < workStands.Length; i++)
        {
            workStandsInternal.Add(workStands[i]);
        }
    }

    private void Update()
    {
        if (!GameManager.DuringGame)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            UnlockAllStands();
        }

        // Ticks once the time elapsed since the last tick exceeds startSimTickTime and the mod is
        // positive; for example, 0.6 s elapsed with accelerator 2 stores 1.2, and with mod 2 and
        // multiplier 1 the day time advances by 2.4.
        if ((Time.time - startTime) > startSimTickTime && simTickTimeMod > 0)
        {
            simTickTime = (Time.time - startTime) * _currentAccelerator;
            Game.CurrentGameService.Time.UpdateDayTime(SimTickTime);
            // Restarting the clock here makes each tick measure only the time since the previous
            // one.
            startTime = Time.time;
            simTick = true;
            simTickSwitch = true;
        }

        // The switch keeps simTick true for the rest of the tick frame; the next Update without a
        // new tick clears it, so readers see one tick per interval.
        if (simTickSwitch == true)
        {
            simTickSwitch = false;
            return;
        }

        if (simTick == true)
        {
            simTick = false;
        }
    }

    private void UpdateStandList(List<GameObject> RemoveFromThisList, List<GameObject> AddToThisList, GameObject gameObj) 
    {        
        if (RemoveFromThisList.Contains(gameObj)) 
        {
            RemoveFromThisList.Remove(gameObj);
        }

        if (!AddToThisList.Contains(gameObj)) 
        {
            AddToThisList.Add(gameObj);
        }
    }
    #endregion
}
