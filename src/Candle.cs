/*
 * A candle the player can light, put out or insert into a hovered pumpkin lantern with
 * configurable special-action buttons while it is in hand. Every state change goes through
 * UpdateLightObjectsState, which toggles the on, off and effect object lists and swaps materials
 * on the listed renderers. Physics can be suspended and later restored, with each child collider's
 * enabled flag cached so restoring returns it to its earlier state. CandleSave stores the lit flag
 * and replays it through LightOn or LightOff after load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Candle : DummyMovable
{
    [SerializeField]
    private string lightOnButtonName;
    private string LightOnButtonName => lightOnButtonName;
    
    [SerializeField]
    private string lightOffButtonName;
    private string LightOffButtonName => lightOffButtonName;
    
    [SerializeField]
    private string insertIntoPumpkinButtonName;
    private string InsertIntoPumpkinButtonName => insertIntoPumpkinButtonName;
    
    [SerializeField]
    private List<GameObject> lightOnActiveObjects;
    private List<GameObject> LightOnActiveObjects => lightOnActiveObjects;
    
    [SerializeField]
    private List<GameObject> lightOffActiveObjects;
    private List<GameObject> LightOffActiveObjects => lightOffActiveObjects;
    
    [SerializeField]
    private List<GameObject> lightEffectsObjects;
    private List<GameObject> LightEffectsObjects => lightEffectsObjects;
    
    [SerializeField]
    private Material lightOnMaterial;
    private Material LightOnMaterial => lightOnMaterial;
    
    [SerializeField]
    private Material lightOffMaterial;
    private Material LightOffMaterial => lightOffMaterial;
    
    [SerializeField]
    private List<Renderer> renderersToChangeMaterial;
    private List<Renderer> RenderersToChangeMaterial => renderersToChangeMaterial;
    
    public bool IsLightOn { get; private set; }
    
    private bool LightEffectsDisabled { get; set; }
    
    public bool PhysicsComponentsDisabled { get; private set; }
    
    /// <summary>
    /// Filled by DisablePhysicsComponents and read back by EnablePhysicsComponents, keyed by
    /// collider so each keeps its own prior enabled flag.
    /// </summary>
    private Dictionary<Collider, bool> CandleCachedCandleCollidersState { get; set; }

    public override void Awake()
    {
        base.Awake();

        CandleCachedCandleCollidersState = new Dictionary<Collider, bool>();
        // Runs with IsLightOn false, so a fresh candle starts with the off objects shown, on and
        // effect objects hidden.
        UpdateLightObjectsState();
    }

    public override void Update()
    {
        base.Update();
        HandleInput();
    }

    public override MovableSave SaveMovable()
    {
        return new CandleSave().Set(this);
    }
    
    /// <summary>
    /// Refreshes the visuals even when already lit, so a repeated call still re-syncs objects and
    /// materials.
    /// </summary>
    public void LightOn()
    {
        if (!IsLightOn)
        {
            IsLightOn = true;
        }
        UpdateLightObjectsState();
    }

    public void LightOff()
    {
        if (IsLightOn)
        {
            IsLightOn = false;
        }
        UpdateLightObjectsState();
    }

    public void ToggleLight()
    {
        if (IsLightOn)
        {
            LightOff();
        }
        else
        {
            LightOn();
        }
    }

    /// <summary>
    /// Effect objects show only when the candle is lit and this flag is clear; the on and off lists
    /// ignore it.
    /// </summary>
    public void EnableLightEffects()
    {
        LightEffectsDisabled = false;
        UpdateLightObjectsState();
    }

    public void DisableLightEffects()
    {
        LightEffectsDisabled = true;
        UpdateLightObjectsState();
    }

    public void DisablePhysicsComponents()
    {
        // The guard stops a second call from overwriting the cache with already-disabled states,
        // which would leave every collider off after EnablePhysicsComponents.
        if (PhysicsComponentsDisabled)
        {
            return;
        }
        
        PhysicsComponentsDisabled = true;

        // Clearing first keeps Add from throwing on colliders still cached from an earlier
        // disable, since enabling does not empty the dictionary.
        CandleCachedCandleCollidersState.Clear();

        // Passing true includes inactive children, so their colliders are cached and restored too.
        Collider[] candleColliders = GetComponentsInChildren<Collider>(true);
        foreach (Collider candleCollider in candleColliders)
        {
            CandleCachedCandleCollidersState.Add(candleCollider, candleCollider.enabled);
            candleCollider.enabled = false;
        }

        // A kinematic rigidbody is not moved by physics while the colliders are off.
        PhysicsController.MoveRigidbody.isKinematic = true;
    }

    public void EnablePhysicsComponents()
    {
        if (!PhysicsComponentsDisabled)
        {
            return;
        }
        
        PhysicsComponentsDisabled = false;

        foreach (KeyValuePair<Collider, bool> cachedCandleColliderState in CandleCachedCandleCollidersState)
        {
            cachedCandleColliderState.Key.enabled = cachedCandleColliderState.Value;
        }

        PhysicsController.MoveRigidbody.isKinematic = false;
    }

    private void HandleInput()
    {
        PumpkinLantern hoveredPumpkinLantern= Game.KitchenServices.KitchenInput.CurrentHovered as PumpkinLantern;
        
        // Only a lantern without a candle counts as a target; one already holding a candle falls
        // through to the light buttons.
        bool pumpkinLanternHovered = hoveredPumpkinLantern != null && hoveredPumpkinLantern.AttachedCandle == null;
        
        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this))
        {
            // Insertion is checked first and returns after attaching, so the same frame cannot
            // also light or put out the candle.
            if (pumpkinLanternHovered && !CS.GUI.GUIGenericWindow.AnyWindowActive && IsPressingInsertIntoPumpkinButton())
            {
                hoveredPumpkinLantern.AttachCandle(this);
                
                return;
            }
        }

        // Light buttons are ignored while a free lantern is hovered or any GUI window is open; the
        // IsLightOn checks let only one of the two branches act per frame.
        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && !pumpkinLanternHovered &&
            !CS.GUI.GUIGenericWindow.AnyWindowActive && !IsLightOn && IsPressingLightOnButton())
        {
            LightOn();

            return;
        }

        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && !pumpkinLanternHovered &&
            !CS.GUI.GUIGenericWindow.AnyWindowActive && IsLightOn && IsPressingLightOffButton())
        {
            LightOff();
        }
    }

    private bool IsPressingLightOnButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, LightOnButtonName);
    }
    
    private bool IsPressingLightOffButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, LightOffButtonName);
    }
    
    private bool IsPressingInsertIntoPumpkinButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, InsertIntoPumpkinButtonName);
    }

    private void UpdateLightObjectsState()
    {
        foreach (var lightOnActiveObjectInList in LightOnActiveObjects)
        {
            lightOnActiveObjectInList.SetActive(IsLightOn);
        }

        foreach (var lightOffActiveObject in LightOffActiveObjects)
        {
            lightOffActiveObject.SetActive(!IsLightOn);
        }

        foreach (var lightEffectsObject in LightEffectsObjects)
        {
            lightEffectsObject.SetActive(IsLightOn && !LightEffectsDisabled);
        }

        // The two materials are passed in opposite order depending on state, with the current
        // state's material first.
        if (IsLightOn)
        {
            LanleTix.Extensions.ReplaceMaterial(RenderersToChangeMaterial, LightOnMaterial, LightOffMaterial);
        }
        else
        {
            LanleTix.Extensions.ReplaceMaterial(RenderersToChangeMaterial, LightOffMaterial, LightOnMaterial);
        }
    }
    
    [Serializable]
    public class CandleSave : DummySave
    {
        public bool isLightOn;

        /// <summary>
        /// Calls LightOn or LightOff instead of setting the flag, so the loaded candle's objects
        /// and materials match the saved state.
        /// </summary>
        public override IMovable AfterLoadMovable()
        {
            Candle candle = (Candle)base.AfterLoadMovable();

            if (isLightOn)
            {
                candle.LightOn();
            }
            else
            {
                candle.LightOff();
            }

            return candle;
        }

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            Candle candle = (Candle)movable;

            // A cast to Candle yields null only for a null movable, so this check skips just that
            // case; any other type throws at the cast.
            if (candle != null)
            {
                isLightOn = candle.IsLightOn;
            }

            return this;
        }
    }
}
