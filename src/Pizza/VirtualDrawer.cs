/*
 * Lets one set of physical drawer spawn points hold several stored layouts of bemars and switch
 * which layout is shown. Each DrawerPreset maps a spawn point id to a VirtualDrawerSpot holding a
 * bemar or null, and only the preset at currentPresetID is placed in the scene. Switching first
 * hides and unparents everything in the spawn points, then activates the next preset's bemars.
 * Handlers on the spawn points' registered and unregistered events keep the current preset in step
 * as bemars are put in or taken out. InitializeNecessaryComponents must run before ProcessInput,
 * since it builds the presets and subscribes the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class VirtualDrawer
    {
        /// <summary>
        /// Raised after each preset switch. It is also raised before the switch when a bemar in a
        /// spawn point belongs to a preset other than the current one.
        /// </summary>
        public event Action UpdateDrawerSpawnPoints;
        public int CurrentPresetID => currentPresetID;
        public IReadOnlyList<DrawerPreset> DrawerPresets => drawerPresets;

        private DrawerSpawnPoint[] drawerBemarSpawnPoints;
        private int currentPresetID = 0;
        private List<DrawerPreset> drawerPresets;
        private bool isApplyingPreset;

        /// <summary>
        /// Presets are built before the handlers are subscribed, so the preset entries exist before
        /// any handler can run.
        /// </summary>
        public void InitializeNecessaryComponents(DrawerSpawnPoint[] drawerSpawnPoints)
        {
            drawerBemarSpawnPoints = new DrawerSpawnPoint[drawerSpawnPoints.Length];
            drawerBemarSpawnPoints = drawerSpawnPoints;
            InitializeDrawerPresets();
            RegisterToSpawnPointEvents();
        }

        public void SetDrawerBemarSpawnPoints(DrawerSpawnPoint[] drawerBemarSpawnPoints)
        {
            this.drawerBemarSpawnPoints = drawerBemarSpawnPoints;
        }

        /// <summary>
        /// Joystick users switch presets with the pick-range buttons and others with the dedicated
        /// preset keys; both reach the same two methods.
        /// </summary>
        public void ProcessInput()
        {
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.PickRangeDown.GetButtonDown(true, "dlc_pizza_change_preset_left"))
                {
                    LoadPreviousDrawerPreset();
                }

                if (Game.Input.PickRangeUp.GetButtonDown(true, "dlc_pizza_change_preset_right"))
                {
                    LoadNextDrawerPreset();
                }
            }
            else
            {
                if (Game.Input.PizzaChangePresetLeft.GetButtonDown(true, "dlc_pizza_change_preset_left"))
                {
                    LoadPreviousDrawerPreset();
                }

                if (Game.Input.PizzaChangePresetRight.GetButtonDown(true, "dlc_pizza_change_preset_right"))
                {
                    LoadNextDrawerPreset();
                }
            }
        }

        /// <summary>
        /// Removes the same handlers that RegisterToSpawnPointEvents adds, from whichever spawn
        /// points are stored at the time of the call.
        /// </summary>
        public void UnregisterFromSpawnPointEvents()
        {
            foreach (DrawerSpawnPoint drawerSpawnPoint in drawerBemarSpawnPoints)
            {
                drawerSpawnPoint.DrawerMovableRegistered -= RegisterToSpawnPoint;
                drawerSpawnPoint.DrawerMovableUnregistered -= UnregisterFromSpawnPoint;
            }
        }

        void RegisterToSpawnPointEvents()
        {
            foreach (DrawerSpawnPoint drawerSpawnPoint in drawerBemarSpawnPoints)
            {
                drawerSpawnPoint.DrawerMovableRegistered += RegisterToSpawnPoint;
                drawerSpawnPoint.DrawerMovableUnregistered += UnregisterFromSpawnPoint;
            }
        }

        /// <summary>
        /// Creates BemarDrawerPresetCount presets, each with a null entry for every spawn point id.
        /// It then records the bemars already in the spawn points into preset 0, which is the
        /// starting preset.
        /// </summary>
        void InitializeDrawerPresets()
        {
            if (drawerPresets.IsNull())
            {
                drawerPresets = new List<DrawerPreset>();
            }

            for (int i = 0; i < Game.Configurations.Pizza.Constants.PizzaBemarsConstants.BemarDrawerPresetCount; i++)
            {
                DrawerPreset drawerPreset = new DrawerPreset()
                {
                    VirtualDrawerSpots = new Dictionary<int, VirtualDrawerSpot>()
                };

                drawerPresets.Add(drawerPreset);

                InitializeEmptyDrawerPreset(i);
            }

            ProcessDrawerSpawnPoints();
        }

        void InitializeEmptyDrawerPreset(int index)
        {
            for (int i = 0; i < drawerBemarSpawnPoints.Length; i++)
            {
                AttachBemarToDrawerPreset(null, drawerBemarSpawnPoints[i].id, index);
            }
        }

        void ProcessDrawerSpawnPoints()
        {
            for (int i = 0; i < drawerBemarSpawnPoints.Length; i++)
            {
                var movable = drawerBemarSpawnPoints[i].spawn;
                BemarBase bemar = movable as BemarBase;

                AttachBemarToDrawerPreset(bemar, drawerBemarSpawnPoints[i].id, 0);
            }
        }

        /// <summary>
        /// Passes the bemar through IsNotNull, so anything that check rejects is stored as a plain
        /// null.
        /// </summary>
        void AttachBemarToDrawerPreset(BemarBase bemar, int drawerSpawnPointID, int drawerPresetID)
        {
            BemarBase value = bemar.IsNotNull() ? bemar : null;
            AddDrawerSpot(value, drawerSpawnPointID, drawerPresetID);
        }

        /// <summary>
        /// A spawn id already in the preset has its bemar replaced in place, so a duplicate id
        /// never adds a second entry.
        /// </summary>
        void AddDrawerSpot(BemarBase bemar, int drawerSpawnPointID, int drawerPresetID)
        {
            if(drawerPresets[drawerPresetID].IsNull())
            {
                Debug.LogError("There is no matching drawer preset, early return");
                return;
            }

            var drawerSpots = drawerPresets[drawerPresetID].VirtualDrawerSpots;

            if (drawerSpots.IsNull())
            {
                drawerSpots = new Dictionary<int, VirtualDrawerSpot>();
            }

            if (drawerSpots.ContainsKey(drawerSpawnPointID))
            {
                drawerSpots[drawerSpawnPointID].Bemar = bemar;
                return;
            }

            VirtualDrawerSpot drawerSpot = new VirtualDrawerSpot(bemar);
            drawerSpots.Add(drawerSpawnPointID, drawerSpot);
        }

        /// <summary>
        /// Steps back one preset, wrapping from 0 to the last; with three presets, 0 becomes 2.
        /// </summary>
        void LoadPreviousDrawerPreset()
        {
            foreach (var spawnPoint in drawerBemarSpawnPoints)
            {
                var movable = spawnPoint.spawn;

                if (movable != null)
                {
                    var isBemar = movable as BemarBase;
                    if (isBemar != null
                        && isBemar.BemarDarwer.DrawerPresetID != currentPresetID)
                    {
                        UpdateDrawerSpawnPoints?.Invoke();
                    }
                }
            }

            --currentPresetID;
            if (currentPresetID < 0)
            {
                currentPresetID = drawerPresets.Count - 1;
            }

            // Apply swaps the bemars, the event lets listeners refresh the spawn points, and
            // outlines left from the old layout are then cleared.
            ApplyDrawerPreset();
            UpdateDrawerSpawnPoints?.Invoke();
            DisablePreviousPresetHighlight();
        }

        /// <summary>
        /// Steps forward one preset, wrapping past the last back to 0; with three presets, 2
        /// becomes 0.
        /// </summary>
        void LoadNextDrawerPreset()
        {
            foreach (var spawnPoint in drawerBemarSpawnPoints)
            {
                var movable = spawnPoint.spawn;

                if (movable != null)
                {
                    var isBemar = movable as BemarBase;
                    if (isBemar != null
                        && isBemar.BemarDarwer.DrawerPresetID != currentPresetID)
                    {
                        UpdateDrawerSpawnPoints?.Invoke();
                        break;
                    }
                }
            }

            ++currentPresetID;
            if (currentPresetID >= drawerPresets.Count)
            {
                currentPresetID = 0;
            }

            ApplyDrawerPreset();
            UpdateDrawerSpawnPoints?.Invoke();
            DisablePreviousPresetHighlight();
        }

        /// <summary>
        /// Hides the outline of each clickable in a spawn point unless it is both the current and
        /// the last hovered object.
        /// </summary>
        void DisablePreviousPresetHighlight()
        {
            foreach (DrawerSpawnPoint drawerSpawnPoint in drawerBemarSpawnPoints)
            {
                Clickable clickable = drawerSpawnPoint.spawn as Clickable;
                if (clickable != null)
                {
                    if (Game.KitchenServices.KitchenInput.CurrentHovered != clickable || Game.KitchenServices.KitchenInput.LastHovered != clickable)
                    {
                        clickable.ShowOutline(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a spawn point reports a movable; unknown ids and movables that are not bemars
        /// are ignored. A bemar not yet attached to any drawer is attached to the current preset at
        /// this id.
        /// </summary>
        public void RegisterToSpawnPoint(int id)
        {
            var spawnPoint = drawerBemarSpawnPoints.Where(x => x.id == id).FirstOrDefault();
            if (spawnPoint.IsNull())
            {
                return;
            }

            BemarBase bemarBase = spawnPoint.spawn as BemarBase;
            if (bemarBase.IsNull())
            {
                return;
            }


            if (bemarBase.BemarDarwer.IsAttachedToDrawer != true)
            {
                bemarBase.BemarDarwer.AttachToDrawer(currentPresetID, id, true);
            }

            RegisterToDrawerSpot(id, bemarBase, spawnPoint);
        }

        /// <summary>
        /// Clears a bemar from the current preset and detaches it from the drawer. This happens
        /// only outside ApplyDrawerPreset and only while something is hovered, so removals made by
        /// a preset switch leave the stored presets untouched.
        /// </summary>
        void UnregisterFromSpawnPoint(int id)
        {
            if (!isApplyingPreset && drawerPresets[currentPresetID].VirtualDrawerSpots[id].Bemar.IsNotNull()
                && (Game.KitchenServices.KitchenInput.CurrentHovered != null || Game.KitchenServices.KitchenInput.LastHovered != null))
            {
                drawerPresets[currentPresetID].VirtualDrawerSpots[id].Bemar.BemarDarwer.DetachFromDrawer();

                drawerPresets[currentPresetID].VirtualDrawerSpots[id].Bemar = null;
            }
        }

        /// <summary>
        /// Frees the spawn point, then files the bemar. A bemar attached to another preset goes
        /// back into that preset and is hidden and unparented; otherwise, including a null bemar,
        /// the current preset's entry is set.
        /// </summary>
        void RegisterToDrawerSpot(int id, BemarBase bemarBase, DrawerSpawnPoint drawerSpawnPoint)
        {
            drawerSpawnPoint.SetIsBusy(false);
            if (bemarBase.IsNotNull() && !CheckBemarDrawerCompatibility())
            {
                drawerPresets[bemarBase.BemarDarwer.DrawerPresetID].VirtualDrawerSpots[id].Bemar = bemarBase;
                bemarBase.gameObject.SetActive(false);
                bemarBase.gameObject.transform.SetParent(null);
            }
            else
            {
                drawerPresets[currentPresetID].VirtualDrawerSpots[id].Bemar = bemarBase;
            }

            bool CheckBemarDrawerCompatibility()
            {
                return bemarBase.BemarDarwer.IsAttachedToDrawer != true || bemarBase.BemarDarwer.DrawerPresetID == currentPresetID;
            }
        }

        /// <summary>
        /// The finally block clears isApplyingPreset even if a step throws, so
        /// UnregisterFromSpawnPoint is not left blocked.
        /// </summary>
        void ApplyDrawerPreset()
        {
            isApplyingPreset = true;
            try
            {
                // Emptying the spawn points first leaves each one free before the new preset's
                // bemar is parented and assigned to it.
                DisableUnwantedBemars();
                EnableBemars();
            }
            finally
            {
                isApplyingPreset = false;
            }
        }

        /// <summary>
        /// Places each non-null bemar of the current preset: activates it, moves it to WhereTo,
        /// parents it, records it as the spawn's movable and disables the spawn's
        /// colliderToDisable.
        /// </summary>
        void EnableBemars()
        {
            foreach (DrawerSpawnPoint drawerSpawnPoint in drawerBemarSpawnPoints)
            {
                BemarBase bemar = drawerPresets[currentPresetID].VirtualDrawerSpots[drawerSpawnPoint.id].Bemar;

                if (bemar.IsNotNull())
                {
                    GameObject bemarObject = bemar.gameObject;
                    bemarObject.SetActive(true);
                    bemarObject.transform.position = drawerSpawnPoint.WhereTo.position;
                    bemarObject.transform.SetParent(drawerSpawnPoint.transform);
                    drawerSpawnPoint.spawn = bemar;
                    drawerSpawnPoint.colliderToDisable.enabled = false;
                }
            }
        }

        /// <summary>
        /// Reverses EnableBemars for whatever occupies each spawn point: hides and unparents it,
        /// clears the spawn and re-enables its collider.
        /// </summary>
        void DisableUnwantedBemars()
        {
            foreach (DrawerSpawnPoint drawerSpawnPoint in drawerBemarSpawnPoints)
            {
                var movable = drawerSpawnPoint.spawn;
                if (movable.IsNotNull())
                {
                    movable.gameObject.SetActive(false);
                    movable.gameObject.transform.SetParent(null);
                    drawerSpawnPoint.spawn = null;
                    drawerSpawnPoint.colliderToDisable.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// One stored layout, keyed by spawn point id.
    /// </summary>
    public class DrawerPreset
    {
        public Dictionary<int, VirtualDrawerSpot> VirtualDrawerSpots { get; set; }
    }

    /// <summary>
    /// A null Bemar marks an empty spot in its preset.
    /// </summary>
    public class VirtualDrawerSpot
    {
        public BemarBase Bemar { get; set; }

        public VirtualDrawerSpot(BemarBase bemar)
        {
            Bemar = bemar;
        }
    }
}
