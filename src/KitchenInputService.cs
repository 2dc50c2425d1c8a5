/*
 * Turns mouse, keyboard and gamepad input into kitchen interactions. Each frame it casts a ray
 * from the camera, or through the mouse when the cursor is unlocked, to find the hovered
 * Clickable. It then moves hover outlines from the last target to the current one and forwards
 * left or right clicks, range picking, pick-mode toggles, throw charging, quicksave and the pause
 * menu. Per-frame work runs only between HandleKitchenSceneShown, which creates a
 * KitchenInputServiceUpdater that calls the private Update, and HandleLeavingKitchenGame, which
 * destroys it. Cursor lock and visibility come from an external and an internal pair of flags. A
 * realtime coroutine started in Initialize polls joystick names, while configuration values arrive
 * later, once the game configurations are ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Baking;
using CS.GUI;
using Initialization;
using LanleTix;
using CS.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using Cursor = UnityEngine.Cursor;
using Input = UnityEngine.Input;

public class KitchenInputService : IKitchenInputService
{
    /// <summary>
    /// Physics layer mask used by every RaycastAll in Raycast; it is copied from configuration
    /// inside Initialize's deferred callback, so it is unset before then.
    /// </summary>
    public LayerMask clickableLayer;

    public float mouseSensitivity { get; set; } = 1f;

    public Clickable lastHoveredCustomOutlineClickable;
    /// <summary>
    /// These are public fields rather than properties because Update passes them to Raycast as out
    /// arguments, and C# properties cannot be passed as out parameters.
    /// </summary>
    public Vector3 hoveredHitPointInternal;
    public Vector3 temphoveredHitPointInternal;
    private ForceFeedback _forceFeedback;

    #region Cursor Visibility

    /// <summary>
    /// Cleared by DisableClick; while it is false, Update does no raycasting or click handling.
    /// </summary>
    private bool clickEnabled = true;

    /// <summary>
    /// RefreshCursorLocked combines the two pairs: the cursor locks only when both lock flags are
    /// true and shows when either visible flag is true. Only ToggleCursorInternal changes the
    /// internal pair on its own.
    /// </summary>
    private bool internalCursorLocked = true;
    private bool internalCursorVisible = false;

    private bool externalCursorLocked = true;
    private bool externalCursorVisible = false;

    #endregion

    #region Hover Range

    [SerializeField] private bool _hoverAllTypes;
    /// <summary>
    /// Records whether the previous Update passed the click gates, so that hover and clicks can be
    /// skipped for one frame after the gates reopen.
    /// </summary>
    private bool lastActive;
    public float maxHoverRange { get; set; } = 0.5f;
    public float hoverRangeStep { get; set; } = 0.1f;

    /// <summary>
    /// Emptied by every RefreshHover and RefreshCustomHover call; the HoverAllTypes setter hides
    /// the outline of each entry before refreshing.
    /// </summary>
    public List<Clickable> hoveredRangeClickables { get; set; } = new List<Clickable>();

    #endregion

    private Vector2 _prevDPadAxisValue;
    private float _dPadYPrevValue;

    public bool Initialized { get; private set; }

    public Clickable hoveredClickable { get; set; }
    public Clickable lastHoveredClickable { get; set; }
    public Clickable hoveredCustomOutlineClickable { get; set; }

    public Vector3 hoveredHitPoint
    {
        get { return hoveredHitPointInternal; }
        set { hoveredHitPointInternal = value; }
    }

    public Vector3 temphoveredHitPoint
    {
        get { return temphoveredHitPointInternal; }
        set { temphoveredHitPointInternal = value; }
    }

    public bool IsLocked { get; set; }

    public Clickable CurrentHovered { get { return hoveredClickable; } }
    public Clickable LastHovered { get { return lastHoveredClickable; } }
    public Clickable CurrentHoveredCustomOutlineClickable { get { return hoveredCustomOutlineClickable; } }
    public Clickable LastHoveredCustomOutlineClickable { get { return lastHoveredCustomOutlineClickable; } }

    public bool IsForceFeedbackEnabled { get; set; }
    public bool HoverIsLocked { get; set; }

    public bool ClickEnabled { get { return clickEnabled; } }
    public bool PlayerMovementEnabled { get; set; }
    public bool TimeSkipping { get; set; }

    /// <summary>
    /// The getter reports Unity's actual lock state. The setter overwrites both lock flags, so any
    /// earlier ToggleCursorInternal is undone.
    /// </summary>
    public bool CursorLocked
    {
        get { return Cursor.lockState == CursorLockMode.Locked; }
        set
        {
            externalCursorLocked = value;
            internalCursorLocked = value;

            RefreshCursorLocked();
        }
    }

    public bool CursorVisible
    {
        get { return Cursor.visible; }
        set
        {
            externalCursorVisible = value;
            internalCursorVisible = value;

            RefreshCursorLocked();
        }
    }

    public bool InternalCursorLocked
    {
        get { return internalCursorLocked; }
    }

    public bool IsJoystickEnabled { get; private set; }

    /// <summary>
    /// Changing the mode hides the outlines of the current range selection, then RefreshHover
    /// re-hovers at the unchanged hoverRange.
    /// </summary>
    public bool HoverAllTypes
    {
        get { return _hoverAllTypes; }
        set
        {
            _hoverAllTypes = value;

            foreach (Clickable item in hoveredRangeClickables)
            {
                item.ShowOutline(false, false);
            }
            RefreshHover(hoverRange);
        }
    }

    /// <summary>
    /// Starts at 0.5 and is reset to throwForceMin once a throw ends; Update clamps it to the range
    /// throwForceMin to throwForceMax.
    /// </summary>
    private float throwForce = 0.5f;
    public float throwForceAddSpeed;
    public float throwForceMin;
    public float throwForceMax;

    public float hoverRange { get; set; }

    private IEnumerator UpdateRoutineHandler { get; set; }
    /// <summary>
    /// Starts empty so that the first joystick poll treats every connected pad as newly connected.
    /// </summary>
    private string[] _prevJoystickNames = new string[0];

    /// <summary>
    /// The joystick coroutine starts at once. Initialized and the callback wait until
    /// Game.Configurations is initialized and the KitchenInput settings have been copied in.
    /// </summary>
    public void Initialize(Action initialized)
    {
        Game.Coroutines.StartCoroutine(SetupJoystickLibrary());
        IsForceFeedbackEnabled = INI.GlobalConfig.GetBool("pad", "vibration", false);


        Game.Coroutines.StartWaitForPredicate(() => Game.Configurations.Initialized, () =>
        {
            clickableLayer = Game.Configurations.Common.KitchenInput.ClickableLayer;

            maxHoverRange = Game.Configurations.Common.KitchenInput.MaxHoverRange;
            hoverRangeStep = Game.Configurations.Common.KitchenInput.HoverRangeStep;
            throwForceAddSpeed = Game.Configurations.Common.KitchenInput.ThrowForceAddSpeed;
            throwForceMin = Game.Configurations.Common.KitchenInput.ThrowForceMin;
            throwForceMax = Game.Configurations.Common.KitchenInput.ThrowForceMax;

            Initialized = true;
            if (initialized != null)
                initialized();
        });
    }

    public void Deinitialize()
    {
        Initialized = false;
    }

    private KitchenInputServiceUpdater ServiceUpdater { get; set; }

    /// <summary>
    /// Destroys the updater so that Update stops being called, and drops the photo camera found at
    /// scene load.
    /// </summary>
    public void HandleLeavingKitchenGame()
    {
        if (ServiceUpdater != null)
        {
            UnityEngine.Object.DestroyImmediate(ServiceUpdater.gameObject);
        }

        PhotoCamera = null;
    }

    /// <summary>
    /// Update returns early while this camera exists and has CameraEnabled set.
    /// </summary>
    public void HandleKitchenSceneLoaded()
    {
        PhotoCamera = UnityEngine.Object.FindObjectOfType<PhotoModeCamera>();
    }

    /// <summary>
    /// Each call creates a new updater object. Calling it again without HandleLeavingKitchenGame in
    /// between would leave two updaters, each invoking Update every frame.
    /// </summary>
    public void HandleKitchenSceneShown()
    {
        var gameObject = new GameObject("KitchenInputServiceUpdater");
        ServiceUpdater = gameObject.AddComponent<KitchenInputServiceUpdater>();
        ServiceUpdater.Initialize(Update);
    }

    #region Force Feedback
    /// <summary>
    /// All four force-feedback methods return silently unless the pad vibration setting read in
    /// Initialize is on. The ForceFeedback instance is created on first use by GetForceFeedback.
    /// </summary>
    public void ForceFeedbackVibration(float force)
    {
        if (!IsForceFeedbackEnabled)
            return;

        GetForceFeedback().Vibration(force);
    }

    public void ForceFeedbackVibration(float forceH, float forceL)
    {
        if (!IsForceFeedbackEnabled)
            return;

        GetForceFeedback().Vibration(forceH, forceL);
    }

    public void ForceFeedbackImpulse(float force, float time)
    {
        if (!IsForceFeedbackEnabled)
            return;

        GetForceFeedback().Impulse(force, time);
    }

    public void ForceFeedbackImpulse(float forceH, float forceL, float time)
    {
        if (!IsForceFeedbackEnabled)
            return;

        GetForceFeedback().Impulse(forceH, forceL, time);
    }

    private ForceFeedback GetForceFeedback()
    {
        if (_forceFeedback != null) return _forceFeedback;
        return _forceFeedback = new ForceFeedback();
    }
    #endregion

    #region Joystick Setup

    public string LastConnectedControllerName { get; private set; }

    /// <summary>
    /// Polls every 0.5 real seconds, so it keeps running under time scaling. Example: previous [A],
    /// now [A, B]; the counts differ, so the name is cleared and input axes reset, then B is new
    /// and becomes LastConnectedControllerName. If A is swapped for B, the count stays 1, so axes
    /// are not reset, but B is still recorded.
    /// </summary>
    private IEnumerator SetupJoystickLibrary()
    {
        while (true)
        {
            List<string> currentJoystickNames = Input.GetJoystickNames().Where(value => !string.IsNullOrEmpty(value)).Distinct().ToList();
            List<string> connectedNewJoystickNames = currentJoystickNames.Except(_prevJoystickNames).ToList();

            if (currentJoystickNames.Count != _prevJoystickNames.Count())
            {
                LastConnectedControllerName = null;
                Input.ResetInputAxes();
            }

            _prevJoystickNames = currentJoystickNames.ToArray();

            if (connectedNewJoystickNames.Any()) LastConnectedControllerName = connectedNewJoystickNames.FirstOrDefault();
            // Any named pad counts as joystick input being enabled.
            IsJoystickEnabled = currentJoystickNames.Any();

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    #endregion

    /// <summary>
    /// Also unhovers and forgets the current targets so their outlines do not stay lit while clicks
    /// are off.
    /// </summary>
    public void DisableClick()
    {
        clickEnabled = false;

        if (hoveredClickable != null)
        {
            hoveredClickable.OnHover(false, true, true);
            hoveredCustomOutlineClickable.OnHover(false, true, true);

            hoveredClickable = null;
            hoveredCustomOutlineClickable = null;
        }
    }

    public void EnableClick()
    {
        clickEnabled = true;
    }

    /// <summary>
    /// Sets the flag directly and, unlike DisableClick, leaves hover state alone.
    /// </summary>
    public void RestoreClick(bool value = true)
    {
        clickEnabled = value;
    }

    /// <summary>
    /// Example: external flags locked, internal toggled to unlocked and visible, gives
    /// CursorLockMode.None, a shown cursor and player movement disabled.
    /// </summary>
    private void RefreshCursorLocked()
    {
        Cursor.lockState = externalCursorLocked && internalCursorLocked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = externalCursorVisible || internalCursorVisible;

        PlayerMovementEnabled = externalCursorLocked && internalCursorLocked;
    }

    public void SetCursor(bool locked, bool visible = false)
    {
        externalCursorLocked = locked;
        externalCursorVisible = visible;

        internalCursorLocked = locked;
        internalCursorVisible = visible;

        RefreshCursorLocked();
    }

    /// <summary>
    /// Flips only the internal pair, so a second call restores the previous combined state while
    /// the external values stay put.
    /// </summary>
    public void ToggleCursorInternal()
    {
        internalCursorLocked = !internalCursorLocked;
        internalCursorVisible = !internalCursorVisible;

        RefreshCursorLocked();
    }

    #region Other

    public bool throwDown { get; set; }
    public bool Shift { get; private set; }
    public float ThrowForce { get { return throwForce; } }
    public PhotoModeCamera PhotoCamera { get; private set; }

    /// <summary>
    /// True while the locked stand reports locking, any generic window is open, or CameraLocking
    /// blocks clicks. With no locked stand, the first term is false.
    /// </summary>
    public bool ClickLocked
    {
        get
        {
            return (Stand.LockedStand?.locking ?? Stand.LockedStand is IInputLocking) ||
              GUIGenericWindow.AnyWindowActive ||
                   CameraLocking.BlockClick;
        }
    }


    #endregion

    /// <summary>
    /// While throwDown is set, this charges and releases a throw and skips hover entirely.
    /// Otherwise it updates hover, dispatches clicks and then runs CheckInput.
    /// </summary>
    private void Update()
    {
        if (IsLocked || (PhotoCamera != null && PhotoCamera.CameraEnabled)) return;

        if (throwDown)
        {
            // Releasing the throw button fires the held movable with the force charged so far.
            // With unscaled time, the movable is captured and unregistered from the spawn point
            // first, and the throw along the camera's forward is deferred one frame. The force is
            // copied into a local so that later changes to throwForce do not reach the deferred
            // throw.
            if (Player.Me.ActiveMovable != null && !Game.Input.Throw.GetButton(true, "tut_throw"))
            {
                if (Player.Me.UseUnscaledDeltaTime)
                {
                    IMovable ToThrow = Player.Me.ActiveMovable;
                    Player.Me.MainSpawnPoint.UnregisterMovable();
                    float forceMod = throwForce;
                    Game.Coroutines.StartWaitForNextFrame(() => LanleTix.Singleton<ActionsManager>.Me.Throw(ToThrow, Camera.main.transform.forward, true, forceMod, false));
                }
                else
                {
                    LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, true, throwForce, false);
                }
            }

            // Once nothing is held, the charge ends: throwDown clears, the force resets to the
            // minimum and the progress bar hides.
            if (Player.Me.ActiveMovable == null)
            {
                throwDown = false;
                throwForce = throwForceMin;

                GUIKitchen.Me.throwProgressBar.gameObject.SetActive(false);
            }

            // The charge grows by fixed delta time times throwForceAddSpeed on each call. For
            // example, a 0.02 step at speed 5 adds 0.1, and the result is then clamped.
            throwForce += (Player.Me.UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) *
                          throwForceAddSpeed;
            throwForce = Mathf.Clamp(throwForce, throwForceMin, throwForceMax);

            GUIKitchen.Me.throwProgressBar.Fill(throwForceMin, throwForceMax, ThrowForce);
        }
        else
        {
            Shift = Game.Input.AdvancedControls.GetButton(false, "");
            // When clicks are off, a window is open or the pointer is over UI, hover processing
            // stops and lastActive is cleared.
            if (!ClickEnabled || GUIGenericWindow.AnyWindowActive || ((EventSystem.current?.IsPointerOverGameObject()) ?? false))
            {
                lastActive = false;
                return;
            }
            else
            {
                // The first frame after the gates open only sets lastActive, so nothing is hovered
                // or clicked on that frame.
                if (!lastActive)
                {
                    lastActive = true;
                    return;
                }
                else
                {
                    // The previous targets are kept so that RefreshHover and RefreshCustomHover
                    // can unhover them.
                    lastHoveredClickable = hoveredClickable;
                    lastHoveredCustomOutlineClickable = hoveredCustomOutlineClickable;

                    var hitClickables = new List<Clickable>();
                    // Picks the nearest eligible non-CustomOutline clickable and writes its hit
                    // point straight into the backing field.
                    hoveredClickable = Raycast(out hoveredHitPointInternal, RaycastRange,
                        false, additionalClickables: hitClickables);

                    // Hover is refreshed whenever the hovered clickable differs from the last
                    // frame's. If a separate custom-outline target is still set and the new target
                    // is not a TableSpawnPoint, that target's outline is re-applied before
                    // RefreshHover runs.
                    if (hoveredClickable != lastHoveredClickable && Stand.LockedStand as SliceContainer is null || (hoveredClickable != lastHoveredClickable))
                    {
                        if (CurrentHovered != CurrentHoveredCustomOutlineClickable &&
                            !(hoveredClickable is TableSpawnPoint) &&
                            hoveredCustomOutlineClickable != null)
                        {
                            hoveredCustomOutlineClickable.OnHover(true, false, true);
                        }

                        RefreshHover();
                    }

                    // A second ray looks for the nearest CustomOutline; when none is hit, Raycast
                    // falls back to an ordinary clickable.
                    hoveredCustomOutlineClickable = Raycast(out temphoveredHitPointInternal, RaycastRange, true);
                    if (hoveredCustomOutlineClickable != lastHoveredCustomOutlineClickable)
                    {
                        RefreshCustomHover();
                    }
                }

                // Clicks apply only when there is a target, no SliceContainer stand is locked, and
                // ClickLocked is false.
                if (hoveredClickable != null && Stand.LockedStand as SliceContainer is null && !ClickLocked)
                {
                    if (!ClickLocked && Game.Input.LeftClick.GetButtonDown())
                    {
                        hoveredClickable.OnHover(false, true, true);
                        hoveredCustomOutlineClickable.OnHover(false, true, true);

                        // hc, when present, gets the click first, and the clickable's own handler
                        // runs only when hc is null or returns false. With Shift held, OnLeftHold
                        // is tried first and OnLeftClick runs only if it returns false.
                        if (hoveredClickable.hc == null || (hoveredClickable.hc != null && !hoveredClickable.hc.OnLeftClick()))
                        {
                            if (Shift)
                            {
                                if (!hoveredClickable.OnLeftHold())
                                {
                                    hoveredClickable.OnLeftClick();
                                }
                            }
                            else
                            {
                                hoveredClickable.OnLeftClick();
                            }
                        }

                        // Clearing both targets makes the next frame see a change against the
                        // raycast result, so hover is reapplied after the click.
                        hoveredClickable = null;
                        hoveredCustomOutlineClickable = null;
                    }
                    else if (Game.Input.RightClick.GetButtonDown())
                    {
                        hoveredClickable.OnHover(false, true, true);
                        hoveredCustomOutlineClickable.OnHover(false, true, true);

                        // Mirrors the left-click path, using OnRightClick and OnRightHold.
                        if (hoveredClickable.hc == null || (hoveredClickable.hc != null && !hoveredClickable.hc.OnRightClick()))
                        {
                            if (Shift)
                            {
                                if (!hoveredClickable.OnRightHold())
                                {
                                    hoveredClickable.OnRightClick();
                                }
                            }
                            else
                            {
                                hoveredClickable.OnRightClick();
                            }
                        }

                        hoveredClickable = null;
                        hoveredCustomOutlineClickable = null;
                    }
                }

            }

            CheckInput();
        }
    }

    /// <summary>
    /// Base reach is 2 units, multiplied when the LongRange perk is unlocked; a multiplier of 1.5
    /// would give 3. HoverIsLocked forces the range to 0.
    /// </summary>
    private float RaycastRange()
    {
        float economicRange = 1.5f + 0.5f;

        LongRange range;
        if (SkillSystem.TryGetPerkStatic(out range) && range.IsUnlock) economicRange *= PerksConstants.Me.LongRangeMultipler;

        return HoverIsLocked ? 0f : economicRange;
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (GUIGenericWindow.AnyWindowActive)
            {
                SetCursor(false, true);
            }
            else if (GameManager.DuringGame)
            {
                SetCursor(true, false);
            }
        }
    }

    /// <summary>
    /// The stand-related controls run only when a stand is locked and no longer locking; quicksave
    /// and the pause check run on every call.
    /// </summary>
    private void CheckInput()
    {
        if (Stand.LockedStand != null && !Stand.LockedStand.locking)
        {
            if (Player.Me.ActiveContainer != null || Player.Me.ActiveMovable is Skewer)
            {
                // Range picking needs a held container or skewer and a hovered target that allows
                // range multi-select both by state and by type.
                var rangeMultiSelectable = hoveredClickable as IRangeMultiSelectable;
                if (rangeMultiSelectable != null &&
                    rangeMultiSelectable.CanRangeMultiSelectStateWise() &&
                    rangeMultiSelectable.CanRangeMultiSelectTypeWise())
                {
                    // The hovered clickable's OnScroll is called on each such frame before the
                    // button is checked. The player's scroll runs only if OnScroll returns false
                    // and the pick-range button went down.
                    if (!hoveredClickable.OnScroll(false) && Game.Input.PickRangeUp.GetButtonDown(true, "tut_Pick_Range_Up"))
                    {
                        Player.Me.OnScroll(false);
                    }

                    if (!hoveredClickable.OnScroll(true) && Game.Input.PickRangeDown.GetButtonDown(true, "tut_Pick_Range_Down"))
                    {
                        Player.Me.OnScroll(true);
                    }

                    // The pick-mode toggle is ignored while a Cake is hovered.
                    if (!(hoveredClickable is Cake) && Game.Input.ChangePickMode.GetButtonDown(true, "tut_changepickmode"))
                    {
                        HoverAllTypes = !HoverAllTypes;
                    }
                }
            }

            // Pressing throw only starts the charge; Update handles the release.
            if (Player.Me.HasAbilityForSchool(PlayerActionAbility.Throw) && Player.Me.ActiveMovable != null)
            {
                if (Game.Input.Throw.GetButtonDown(true, "tut_throw"))
                {
                    GUIKitchen.Me.throwProgressBar.gameObject.SetActive(true);

                    throwDown = true;
                }
            }
        }

        if (Game.Input.Quicksave.GetButtonDown())
        {
            Game.SaveLoadManager.QuickSave();
        }
        TryOpenPauseMenu();
    }

    public void TryOpenPauseMenu()
    {
        // Opens the pause menu only if the menu button went down and photo mode, generic windows,
        // context control and camera locking are all inactive.
        if (Game.Input.Menu.GetButtonDown() && !LanleTix.Singleton<PhotoModeEffects>.Me.PhotoModeEnabled && !GUIGenericWindow.AnyWindowActive && !LanleTix.Singleton<ContextStrategyController>.Me.IsUseContextControll && !CameraLocking.LockedOrLocking)
        {
            GUIKitchen.Me.pauseMenu.OpenWindow();
        }
    }

    public Clickable secondHovered { get; private set; }

    /// <summary>
    /// Makes the first of the other hits the secondHovered target, lighting it and unhovering the
    /// previous one unless that one is the main hovered target. A null or empty list clears
    /// secondHovered.
    /// </summary>
    void HoverTheThingBehindTheDoor(Clickable main, List<Clickable> others)
    {
        if (others != null && others.Count > 0)
        {
            if (others[0] != secondHovered)
            {
                if (secondHovered != null && secondHovered != CurrentHovered)
                    secondHovered.OnHover(false, true, true);

                secondHovered = others[0];
                secondHovered.OnHover(true, true, true);
            }
        }
        else if (secondHovered != null)
        {
            if (secondHovered != CurrentHovered)
                secondHovered.OnHover(false, true, true);

            secondHovered = null;
        }
    }

    /// <summary>
    /// Unhovers the previous custom-outline target and hovers the new one immediately;
    /// newHoverRange is not used. The range list is always cleared, but the rest is skipped while a
    /// SliceContainer stand is locked or photo mode is on.
    /// </summary>
    public void RefreshCustomHover(float newHoverRange = -1f)
    {
        hoveredRangeClickables.Clear();
        if (Stand.LockedStand as SliceContainer is null)
        {
            if (PhotoModeEffects.Me == null || !PhotoModeEffects.Me.PhotoModeEnabled)
            {
                if (lastHoveredCustomOutlineClickable != null)
                {
                    lastHoveredCustomOutlineClickable.OnHover(false, false, true);
                }

                if (hoveredCustomOutlineClickable != null && hoveredCustomOutlineClickable.gameObject != null)
                {
                    hoveredCustomOutlineClickable.OnHover(true, false, true);
                }
            }
        }
    }

    /// <summary>
    /// The previous target is unhovered at once, but the new hover and any range change wait until
    /// the end of the frame, so they read hoveredClickable as it is then. A negative newHoverRange,
    /// such as the default -1, keeps the current range.
    /// </summary>
    public void RefreshHover(float newHoverRange = -1f)
    {
        hoveredRangeClickables.Clear();
        if (Stand.LockedStand as SliceContainer is null && !PhotoModeEffects.Me.PhotoModeEnabled)
        {
            if (lastHoveredClickable != null)
            {
                lastHoveredClickable.OnHover(false, false, true);
            }
            Game.Coroutines.StartWaitForEndOfFrame(() =>
            {
                if (newHoverRange >= 0f)
                    hoverRange = newHoverRange;

                if (hoveredClickable != null && hoveredClickable.gameObject != null)
                {
                    hoveredClickable.OnHover(true, false, true);
                }
            });
        }
    }

    /// <summary>
    /// Clickables with this tag are skipped by the selection branch that fills additionalClickables
    /// and are excluded from the fallback hit point.
    /// </summary>
    public static readonly string IgnoreTag = "IgnoreByKitchenInput";

    /// <summary>
    /// Casts from the camera centre when the cursor is locked, otherwise through the mouse
    /// position. It returns null with a zero hitPoint when there is no main camera, photo mode is
    /// on, the checkout tablet is not idle, the game is paused or the player cannot click.
    /// Non-trigger hits are sorted nearest first and mapped to Clickables, keeping hitClickables
    /// and hitPoints index-aligned.
    /// </summary>
    public Clickable Raycast(out Vector3 hitPoint, Func<float> raycastRange, bool lookAtCustomOutlineClickable = false,
        List<Clickable> additionalClickables = null, Func<Clickable, float, bool> additionalRaycastRangeCheck = null)
    {
        if (Camera.main == null || (PhotoModeEffects.Me != null && PhotoModeEffects.Me.PhotoModeEnabled) || !CheckoutStandTablet.Idle || GameManager.Paused || !Player.Me.HasAbilityForSchool(PlayerActionAbility.Clicking))
        {
            hitPoint = Vector3.zero;
            return null;
        }

        RaycastHit[] hits;
        var hitClickables = new List<Clickable>();
        var hitPoints = new List<Vector3>();
        float raycastRangeValue = raycastRange != null ? raycastRange() : 0f;
        if (CursorLocked)
            hits = Physics.RaycastAll(Camera.main.transform.position, Camera.main.transform.forward, raycastRangeValue, clickableLayer);
        else
            hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), raycastRangeValue, clickableLayer);

        int i = 0;

        foreach (RaycastHit hit in hits.Where(hh => !hh.collider.isTrigger).OrderBy(hh => hh.distance).ToArray())
        {
            // If the nearest non-trigger hit is a CookSchoolWall, nothing behind it can be
            // hovered; i only guards this first-hit check.
            if (hit.collider.CompareTag("CookSchoolWall") && i == 0)
            {
                hitPoint = Vector3.zero;
                return null;
            }

            i++;

            Clickable g = null;
            // Colliders on layer 0 count only through an EmptyClickable component.
            if (hit.collider.gameObject.layer == 0)
                g = hit.collider.gameObject.GetComponent<EmptyClickable>();
            else
            {
                g = MovableBackup.TryGetComponent<Clickable>(hit.collider.gameObject, false);
            }

            if (g != null && !g.RaycastDisabled)
            {
                // IIgnoreRaycast targets are dropped unless they allow an exception, and the
                // optional range check can also drop a hit based on its distance.
                if (g is IIgnoreRaycast ignore && !ignore.CanMakeExceptionForIgnoreRaycast())
                {
                    continue;
                }

                if (additionalRaycastRangeCheck == null || additionalRaycastRangeCheck(g, hit.distance))
                {
                    hitClickables.Add(g);
                    hitPoints.Add(hit.point);
                }
            }
        }


        int hitNum = 0;
        // Returns the first CustomOutline hit in this mode; if there is none, it falls through to
        // the ordinary selection.
        if (lookAtCustomOutlineClickable)
        {
            foreach (Clickable item in hitClickables)
            {
                if (item is CustomOutline)
                {
                    hitPoint = hitPoints[hitNum];
                    return item;
                }
                hitNum++;
            }
        }
        hitNum = 0;
        // With a list supplied, the nearest eligible hit is returned and each later eligible hit
        // is appended, skipping CustomOutlines, IgnoreTag items and held movables. Example: hits
        // [CustomOutline, door, held cup, shelf] return door and add shelf. hitPoint stays zero if
        // nothing qualifies.
        if (additionalClickables != null)
        {
            Clickable g = null;

            hitPoint = Vector3.zero;

            foreach (Clickable item in hitClickables)
            {
                if (!(item is CustomOutline) && !item.CompareTag(IgnoreTag))
                {
                    if (!(item is IMovable movable) || !IsInPlayerHand(movable))
                    {
                        if (g == null)
                        {
                            hitPoint = hitPoints[hitNum];
                            g = item;
                        }
                        else
                        {
                            additionalClickables.Add(item);
                        }
                    }
                }
                hitNum++;
            }

            return g;
        }
        else
        {
            // Without a list, the first hit that is neither a CustomOutline nor a held movable is
            // returned.
            foreach (Clickable item in hitClickables)
            {
                if (!(item is CustomOutline))
                {
                    if (!(item is IMovable movable) || !IsInPlayerHand(movable))
                    {
                        hitPoint = hitPoints[hitNum];
                        return item;
                    }
                }
                hitNum++;
            }
        }

        // When nothing is selected, the nearest solid, non-ignored hit point is reported, or
        // Vector3.zero from a default RaycastHit when there is none.
        hitPoint = hits.Where(hh => !hh.collider.isTrigger && !hh.collider.CompareTag(IgnoreTag)).OrderBy(hh => hh.distance).FirstOrDefault().point;
        return null;
    }

    /// <summary>
    /// True if the movable is the player's active movable, or is a Container whose chain of
    /// ContainsTriggerContainer Containers reaches it.
    /// </summary>
    public bool IsInPlayerHand(IMovable movable)
    {
        if (movable.IsNull()) return false;
        return IsInPlayerHandRecursive(movable);
    }

    private bool IsInPlayerHandRecursive(IMovable movable)
    {
        if (Player.Me.ActiveMovable == movable) return true;
        return movable is Container && movable.PhysicsController.ContainsTriggerContainer != null &&
               IsInPlayerHandRecursive(movable.PhysicsController.ContainsTriggerContainer);
    }

    /// <summary>
    /// Unhovers both the current and the previous target without clearing the references.
    /// </summary>
    public void TurnOffHover()
    {
        if (CurrentHovered != null)
        {
            CurrentHovered.OnHover(false, false, true);
        }

        if (LastHovered != null)
        {
            LastHovered.OnHover(false, false, true);
        }
    }
}

/// <summary>
/// Scene object that relays Unity's per-frame Update to the delegate given in Initialize, and does
/// nothing until one is set.
/// </summary>
public class KitchenInputServiceUpdater : MonoBehaviour
{
    private Action updateFunction;

    public void Initialize(Action updateFunction)
    {
        this.updateFunction = updateFunction;
    }

    private void Update()
    {
        if (updateFunction != null) updateFunction.Invoke();
    }
}
