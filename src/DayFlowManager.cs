/*
 * Base for the day cycle: subclasses implement PrepareDay, StartDay and EndDay and raise
 * DayStarted, StartDayEndingProcess and DayEnded through the protected On methods. Each protected
 * coroutine waits until one kitchen condition holds, such as a window closed, a context cleared,
 * the player stand locked, or a fade or background tween finished. A subclass can chain them with
 * yield return into an ordered transition. The Process methods reset kitchen objects at day end
 * and return quietly when the kitchen object container is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using DG.Tweening;
using Rewired.Integration.UnityUI;
using Initialization;
using UnityEngine;
using LanleTix;

/// <summary>
/// A base class for the administration of the Day Flow. Everyone relying on what is done on the transition form day to 
/// day should use not this class but IDayFlowService instead.
/// </summary>
public abstract class DayFlowManager : IDayFlowService, IInitializable
{
#region Constants

    /// <summary>
    /// Durations in seconds; FadeIn and FadeOut below both pass STANDARD_FADE_TIME.
    /// </summary>
    public const float SHORT_FADE_TIME = 0.5f;
    public const float STANDARD_FADE_TIME = 0.75f; 

#endregion Constants


#region Public Methods

    public abstract void PrepareDay();
    public abstract void StartDay();
    public abstract void EndDay();

#endregion Public Methods


#region Public Properties

    /// <summary>
    /// The protected setter means only this class and its subclasses can change it; no code in this
    /// base class writes it.
    /// </summary>
    public bool DuringNextDayCoroutine { get; protected set; }
    public event Action DayStarted;
    public event Action StartDayEndingProcess;
    public event Action DayEnded;

    public bool Initialized { get; private set; }

#endregion Public Properties

    /// <summary>
    /// Initialized becomes true only when InitializeInternal invokes its callback, so an override
    /// that never calls it leaves the manager uninitialized and the caller's callback unfired; an
    /// override may call it later, after asynchronous setup.
    /// </summary>
    public void Initialize(Action initialized)
    {
        InitializeInternal(() =>
        {
            Initialized = true;
            initialized?.Invoke();
        });
    }

    /// <summary>
    /// The default completes at once; overrides must invoke initialized when their setup is done,
    /// or Initialize never finishes.
    /// </summary>
    protected virtual void InitializeInternal(Action initialized)
    {
        initialized?.Invoke();
    }
    
    /// <summary>
    /// Only resets the flag that Initialize set.
    /// </summary>
    public virtual void Deinitialize()
    {
        Initialized = false;
    }

    protected void OnDayStarted() {
        DayStarted?.Invoke();
    }

    protected void OnDayEnded() {
        DayEnded?.Invoke();
    }

    protected void OnStartDayEndingProcess() {
        StartDayEndingProcess?.Invoke();
    }

#region Protected methods

    /// <summary>
    /// Does nothing when the kitchen GUI or its box is missing or already inactive; otherwise
    /// closes the window and waits 0.2 seconds before the coroutine ends.
    /// </summary>
    protected IEnumerator CloseBoxOfStuff()
    {
        if (GUIKitchen.Me && GUIKitchen.Me.boxOfStuff && GUIKitchen.Me.boxOfStuff.IsActive) {
            GUIKitchen.Me.boxOfStuff.CloseWindow();
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Requests closing with a null argument, then polls once per frame until
    /// CurrentContextRelation becomes null; if it never clears, this coroutine never ends.
    /// </summary>
    protected IEnumerator CompleteCurrentStrategy()
    {
        if (ContextStrategyController.Me.CurrentContextRelation != null) {
            ContextStrategyController.Me.CloseCurrentContext(null);
            while (ContextStrategyController.Me.CurrentContextRelation != null) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Locks the player only when Stand.LockedStand is not already Player.Me, then yields each
    /// frame until it is.
    /// </summary>
    protected IEnumerator LockPlayerStand()
    {
        if (Stand.LockedStand != Player.Me) {
            Player.Me.Lock();
            while (Stand.LockedStand != Player.Me) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// The completion callback sets a captured flag that the loop polls once per frame; FadeOut
    /// below waits the same way.
    /// </summary>
    protected IEnumerator FadeIn()
    {
        var fadeFinished = false;
        GUIKitchen.Me.FadeController.FadeIn(() => fadeFinished = true, STANDARD_FADE_TIME);
        while (!fadeFinished) {
            yield return null;
        }
    }

    protected IEnumerator FadeOut()
    {
        var fadeFinished = false;
        GUIKitchen.Me.FadeController.FadeOut(() => fadeFinished = true, STANDARD_FADE_TIME);
        while (!fadeFinished) {
            yield return null;
        }
    }

    /// <summary>
    /// Switches to the dark background image, then calls ToggleBG and waits until the returned
    /// tween's OnComplete sets the flag.
    /// </summary>
    protected IEnumerator ToggleBackground(bool active)
    {
        bool end = false;
        FadeController controller = GUIKitchen.Me.FadeController;
        controller.ChangeBackgroundImageToDark();

        controller.ToggleBG(active, 1, null).OnComplete(() => end = true);

        while (!end) {
            yield return null;
        }
    }

    protected void ProcessTimersAtEndOfDay()
    {
        if (Game.KitchenServices?.ObjectContainer == null) {
            return;
        }
        foreach (var timer in Game.KitchenServices.ObjectContainer.GetObjects<KitchenTimer>()) {
            timer.EndRinging();
        }
    }

    /// <summary>
    /// Only products whose Quantity is zero or negative are passed to ActionsManager's Remove;
    /// stocked ones stay.
    /// </summary>
    protected void ProcessInfiniteProductsAtEndOfDay()
    {
        if (Game.KitchenServices?.ObjectContainer == null) {
            return;
        }
        foreach (var infiniteProduct in Game.KitchenServices.ObjectContainer.GetObjects<InfiniteProduct>()) {
            if (infiniteProduct.Quantity <= 0) {
                Singleton<ActionsManager>.Me.Remove(infiniteProduct);
            }
        }
    }

    /// <summary>
    /// Switches opt in through setModeToZeroOnNextDay; the others keep their Mode across days.
    /// </summary>
    protected void ProcessSwitchesAtEndOfDay()
    {
        if (Game.KitchenServices?.ObjectContainer == null) {
            return;
        }
        foreach (var s in Game.KitchenServices.ObjectContainer.GetObjects<Switch>()) {
            if (s.setModeToZeroOnNextDay) {
                s.Mode = 0;
            }
        }
    }

    /// <summary>
    /// Unlike the loops above, this fetches a single MicrowaveStand with GetObject, so only that
    /// one is stopped.
    /// </summary>
    protected void ProcessMicrowavesAtEndOfDay()
    {
        var microwave = Game.KitchenServices?.ObjectContainer?.GetObject<MicrowaveStand>();
        if (microwave != null) {
            microwave.Stop();
        }
    }

    protected void ProcessPhonesAtEndOfDay()
    {
        var phoneBase = Game.KitchenServices?.ObjectContainer?.GetObject<PhoneBase>();
        if (phoneBase != null) {
            phoneBase.MovePhoneToBaseInstantly(true);
        }
    }

    /// <summary>
    /// Creates the magic wand only when the FairyTouch perk is found and its IsUnlock is true.
    /// </summary>
    protected void ProcessPerksAtEndOfDay()
    {
        if (SkillSystem.TryGetPerkStatic(out FairyTouch fairyTouchPerk) && fairyTouchPerk.IsUnlock) {
            fairyTouchPerk.CreateMagicWand();
        }
    }

    /// <summary>
    /// Returns the player to playerDefaultPosition and reinitializes mouse look from the new
    /// transform and the main camera; a held ActiveMovable is then placed at the right hand.
    /// </summary>
    protected virtual void ProcessPlayerMovableAtEndOfDay()
    {
        if (Player.Me.ActiveMovable != null) {
            // The kinematic flag is saved and forced on so physics does not act on the object
            // while it is moved, then the saved value is restored.
            bool kinematicState = Player.Me.ActiveMovable.PhysicsController.MoveRigidbody.isKinematic;
            Player.Me.ActiveMovable.PhysicsController.MoveRigidbody.isKinematic = true;
            Player.Me.transform.position = Player.Me.playerDefaultPosition.position;
            Player.Me.transform.rotation = Player.Me.playerDefaultPosition.rotation;
            Player.Me.m_MouseLook.Init(Player.Me.transform, Camera.main.transform, true);
            Player.Me.ActiveMovable.gameObject.transform.position = Player.Me.rightHand.position;
            Player.Me.ActiveMovable.PhysicsController.MoveRigidbody.isKinematic = kinematicState;
        } else {
            Player.Me.transform.position = Player.Me.playerDefaultPosition.position;
            Player.Me.transform.rotation = Player.Me.playerDefaultPosition.rotation;
            Player.Me.m_MouseLook.Init(Player.Me.transform, Camera.main.transform, true);
        }
    }

#endregion Protected Methods
}
