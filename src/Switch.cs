/*
 * Models a clickable switch that steps through modes 0 to modeCount and wraps back to 0, keeping a
 * value interpolated between minValue and maxValue. Each change goes through the Mode setter or
 * ForceSetMode, which call SetValue and then SetMode; SetMode fires the on, off, value or mode
 * events and then Rotate turns the rotateOnMode transform. A lock flag stops ordinary mode
 * changes, and only ForceSetMode gets past it. Clicks arrive through OnLeftClick, which can be
 * blocked while a weapon is held in the shelter. The component registers for saving and with
 * kitchen services in Awake and unregisters in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class Switch : Tool, IDisableOnDestruction, ISaveable
{
    /// <summary>
    /// Returns the transform that is rotated per mode when one is assigned, otherwise the switch's
    /// own transform.
    /// </summary>
    public virtual Transform TransformRotateSaveFor
    {
        get
        {
            if (!(rotateOnMode != null))
            {
                return base.transform;
            }

            return rotateOnMode;
        }
    }

    public float Value
    {
        get { return value; }
    }

    public event Action OnSwitchOn;

    public event Action OnSwitchOff;

    public event Action OnClick;

    public event Action<float> OnSwitchValue;

    public event Action<int> OnSwitchMode;

    public event Action<MonoBehaviour> OnDestroyed;

    public SwitchCustomType SwitchCustomType
    {
        get { return switchCustomType; }
    }

    public virtual bool SaveInDefaultSave
    {
        get { return true; }
    }

    public virtual int SavePriority
    {
        get { return 300; }
    }

    public bool LockState { get; private set; }

    /// <summary>
    /// True only when the owner is a WorkStand whose Disabled flag is set, and false for any other
    /// owner or none.
    /// </summary>
    public bool OwnerDisabled
    {
        get
        {
            WorkStand workStand = Owner as WorkStand;
            return workStand != null && workStand.Disabled;
        }
    }

    private IEnumerator SmoothRotateCoroutineHandle { get; set; }

    /// <summary>
    /// Setting a value above modeCount wraps it to 0, so there are modeCount + 1 states. While
    /// locked the assignment is dropped entirely, and prevoiusMode is not updated either.
    /// </summary>
    public int Mode
    {
        get { return mode; }
        set
        {
            if (LockState)
            {
                return;
            }

            prevoiusMode = mode;
            mode = value;

            if (mode > modeCount)
            {
                mode = 0;
            }
            
            SetValue();
            SetMode();
        }
    }

    /// <summary>
    /// Returns a new SwitchSave built with no arguments, so nothing from this switch is passed into
    /// it here.
    /// </summary>
    public virtual ISavePack SaveYourself()
    {
        return new SwitchSave();
    }

    public override void Awake()
    {
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.KitchenServices.Tools.RegisterNonZeroTool(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    public void Start()
    {
        StartCoroutine(DelayInitiatingModeType());
    }

    /// <summary>
    /// Waits until the end of the first frame. With setModeAtStart the public setter runs, which
    /// computes value, fires events and rotates, unless the switch is already locked. Otherwise
    /// only the field is written, so value and rotation stay unchanged.
    /// </summary>
    private IEnumerator DelayInitiatingModeType()
    {
        yield return new WaitForEndOfFrame();
        if (setModeAtStart)
        {
            Mode = startMode;
        }
        else
        {
            mode = startMode;
        }
    }

    /// <summary>
    /// While hovered, passes a hint key to the left-click check. A custom text for the current mode
    /// takes priority over the default turn-on and turn-off keys.
    /// </summary>
    private void Update()
    {
        if (LockState && HideHintorialWhenLocked)
        {
            return;
        }
        
        if (IsHovered)
        {
            if (CustomHintorialTexts.Count>Mode)
            {
                Game.Input.LeftClick.GetButtonDown(true, CustomHintorialTexts[Mode]);
                return;
            }
                
            if(Mode == 0 && Game.Input.LeftClick.GetButtonDown(true, "tut_turn_on"))
            {
                
            }
            else if (Mode == 1)
            {
                Game.Input.LeftClick.GetButtonDown(true, "tut_turn_off");
            }
        }
    }

    /// <summary>
    /// Subscribers get this component as the argument after it has been removed from the container
    /// and the save manager.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
        if (OnDestroyed != null)
        {
            OnDestroyed(this);
        }
    }

    /// <summary>
    /// Click, on which will be added +1 to Mode and by that property, calling custom set
    /// From this set, value Mode will be increased, die to rolling back
    /// </summary>
    public override void OnLeftClick()
    {
		
        // Returns early before OnClick fires or a sound plays, so a blocked click has no effect at
        // all.
        if (BlockClickDueToRifle()) {
            return;
        }

        ProcessClick();
    }
    
    /// <summary>
    /// Blocks only when weapons are not allowed, the game state has the Shelter flag and a current
    /// weapon exists.
    /// </summary>
    protected bool BlockClickDueToRifle() {
        if (!allowClickingWithWeapon) {
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter)) {
                if (Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// OnClick fires and the click sound plays even while locked, because only the Mode++ inside is
    /// ignored by the lock.
    /// </summary>
    public void ProcessClick()
    {
        if (this.OnClick != null)
        {
            this.OnClick();
        }
        
        this.Mode++;
        
        if (!string.IsNullOrEmpty(this.clickSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(this.clickSound, this.transform, 1f, null, 0f, null, null);
        }
    }

    /// <summary>
    /// The switch is turned off before the lock is set, since the Mode setter ignores changes once
    /// LockState is true.
    /// </summary>
    public void LockAndSwitchOff()
    {
        SwitchOff();
        LockState = true;
    }

    /// <summary>
    /// The mode is reset only when there is at least one OnSwitchOff subscriber, so without
    /// listeners the switch stays on.
    /// </summary>
    public void SwitchOff()
    {
        if (mode==0)
        {
            return;
        }
        if (this.OnSwitchOff != null)
        {
            this.Mode = 0;
        }
    }

    

    public void Lock()
    {
        LockState = true;
    }

    public void Unlock()
    {
        LockState = false;
    }

    /// <summary>
    /// Call this function if you need to turn on Switch, but it's locked
    /// </summary>
    public void ForceSetMode()
    {
        // Increments and wraps the same way as the Mode setter but ignores LockState, both here
        // and in SetMode through force.
        prevoiusMode = mode;
        mode++;

        if (mode > modeCount)
        {
            mode = 0;
        }
        
        SetValue();
        SetMode(true);
    }

    /// <summary>
    /// Calls the events for the mode change
    /// </summary>
    private void SetMode(bool force = false)
    {
        if (LockState && !force)
        {
            return;
        }
        
        // A change from 0 to any other mode counts as switching on. It also stops an ongoing
        // cooling coroutine so value is not drained further.
        if (mode != 0 && prevoiusMode == 0)
        {
            if (this.OnSwitchOn != null)
            {
                this.OnSwitchOn();
            }
            
            if (coolingCorutine!=null)
            {
                StopCoroutine(coolingCorutine);
                coolingCorutine = null;
            }
            
        }

        if (mode == 0 && prevoiusMode != 0)
        {
            if (this.OnSwitchOff != null)
            {
                this.OnSwitchOff();
            }
        }

        // Value or mode events fire, and rotation happens, only when the mode actually changed.
        // Setting the same mode again does nothing.
        if (mode != prevoiusMode)
        {

            switch (this.type)
            {
                case SwitchType.VALUE:
                    if (this.OnSwitchValue != null)
                    {
                        this.OnSwitchValue(Value);
                    }

                    break;
                case SwitchType.MODE:
                    if (this.OnSwitchMode != null)
                    {
                        this.OnSwitchMode(this.mode);
                    }

                    break;
            }

            Rotate();
        }
    }

    /// <summary>
    /// Lowers value at 1/smoothCoolingTime per second, clamped at 0. For example, with
    /// smoothCoolingTime 5 a value of 1 takes about 5 seconds to reach 0.
    /// </summary>
    private IEnumerator SmoothCoolingCorutine()
    {
        while (value > 0)
        {
            value -= Time.fixedDeltaTime * (1 / smoothCoolingTime);
            if (value < 0)
                value = 0;
            yield return new WaitForFixedUpdate();
        }
    }

    public float smoothCoolingTime = 5;
    public bool setModeAtStart = true;

    private void SetValue()
    {
        // When switching off with smoothTurnOff, value is left to the cooling coroutine instead of
        // being set directly.
        if (mode == 0 && prevoiusMode != 0 && smoothTurnOff)
        {
            coolingCorutine = StartCoroutine(SmoothCoolingCorutine());
            return;
        }
        
        // Maps the mode linearly, for example minValue 0, maxValue 10, modeCount 2 and mode 1 give
        // 5.
        value = Mathf.Lerp(minValue, maxValue, (float)mode / modeCount);
    }

    private void Rotate()
    {
        if (rotateOnMode != null)
        {
            float angle = 0;

            // A custom angle is used when the array has an entry for this mode. Otherwise modes
            // are spaced evenly around the circle, so modeCount 3 and mode 1 give 360 / 4 * 1 = 90
            // degrees.
            if (rotateCustomAngles != null && rotateCustomAngles.Length > mode)
            {
                angle = rotateCustomAngles[mode];
            }
            else
            {
                angle = 360f / (modeCount + 1) * mode;
            }

            Vector3 rotation = new Vector3(angle, angle, angle);
            // The per-component scale keeps only the axes chosen in rotateAxis, so (0,1,0) rotates
            // around Y alone.
            rotation.Scale(this.rotateAxis);

            if (smoothRotate)
            {
                // A running rotation is stopped first so two coroutines do not drive the same
                // transform.
                if (SmoothRotateCoroutineHandle != null)
                {
                    StopCoroutine(SmoothRotateCoroutineHandle);
                }

                SmoothRotateCoroutineHandle = SmoothRotate(angle);
                StartCoroutine(SmoothRotateCoroutineHandle);
            }
            else
            {
                rotateOnMode.localRotation = Quaternion.Euler(rotation);
            }
        }
    }

    private float vel;
    private Coroutine coolingCorutine;

    [SerializeField] private SwitchCustomType switchCustomType;

    [SerializeField]
    protected List<string> CustomHintorialTexts = new List<string>();

    [SerializeField] private bool HideHintorialWhenLocked;
    
    [Header("Shelter Config")]
    [SerializeField] private bool allowClickingWithWeapon;

    /// <summary>
    /// smoothRotateStartAngle holds the current angle across calls, and vel holds the damping
    /// velocity, so a new target continues from wherever the previous rotation stopped. Vibration
    /// runs while turning and is reset once the angle is within 0.001 degrees. The final assignment
    /// snaps exactly to the target.
    /// </summary>
    private IEnumerator SmoothRotate(float a)
    {
        float startTime = Time.time;

        while (Mathf.Abs(Mathf.DeltaAngle(smoothRotateStartAngle, a)) > 0.001f)
        {
            smoothRotateStartAngle = Mathf.SmoothDampAngle(smoothRotateStartAngle, a, ref vel, smoothRotateTime);
            Vector3 r = new Vector3(smoothRotateStartAngle, smoothRotateStartAngle, smoothRotateStartAngle);
            r.Scale(rotateAxis);

            rotateOnMode.localRotation = Quaternion.Euler(r);
            Game.KitchenServices.KitchenInput.ForceFeedbackVibration(0, 0.4f);
            yield return null;
        }

        Game.KitchenServices.KitchenInput.ForceFeedbackVibration(0);
        Vector3 rotation = new Vector3(a, a, a);
        rotation.Scale(rotateAxis);
        rotateOnMode.localRotation = Quaternion.Euler(rotation);
    }

    [Header("Switch")] public Transform PointToMovePlayer;
    public float DistanceToMove;
    public bool CanMoveWhenTooClose;
    public SwitchType type;
    public SwitchUsage usage;
    public float minValue;
    public float maxValue;
    public int startMode;
    public int modeCount;
    [SerializeField] private int mode;
    private float value;
    private int prevoiusMode;
    public Transform rotateOnMode;
    public Vector3 rotateAxis;
    public float[] rotateCustomAngles;
    public bool smoothRotate;
    public float smoothRotateTime;
    public float smoothRotateStartAngle;
    public bool smoothTurnOff;

    public bool setModeToZeroOnNextDay;

    public string clickSound;
    public CanClickHandler CanClick;

    /// <summary>
    /// Tweens the player to pointToMove over 0.4 seconds when the player is within distance of the
    /// switch.
    /// </summary>
    public void MovePlayerWhenIsTooClose(Transform pointToMove, float distance)
    {
        if (!CanMoveWhenTooClose) return;
        if (
            Mathf.Abs(Vector3.Distance(this.transform.position,
                Player.Me.gameObject.transform.position)) <= distance)
            Player.Me.gameObject.transform.DOMove(pointToMove.position, 0.4f);
    }

    /// <summary>
    /// Compares only the horizontal XZ distance and keeps the player's current height while moving
    /// to the point.
    /// </summary>
    public void MovePlayerWhenIsTooCloseIgnoringYAxis(Transform pointToMove, float distance)
    {
        if (!CanMoveWhenTooClose) return;

        Vector3 switchPosition = new Vector3(transform.position.x, 0, transform.position.z);
        Vector3 playerPosition = new Vector3(Player.Me.gameObject.transform.position.x, 0,
            Player.Me.gameObject.transform.position.z);
        if (Mathf.Abs(Vector3.Distance(switchPosition, playerPosition)) <= distance)
        {
            Vector3 newPosition = new Vector3(pointToMove.position.x, Player.Me.gameObject.transform.position.y,
                pointToMove.position.z);
            Player.Me.gameObject.transform.DOMove(newPosition, 0.4f);
        }
    }

    /// <summary>
    /// Fires OnSwitchOn without changing mode, value or rotation.
    /// </summary>
    public void InvokeEventOnSwitchOn()
    {
        if (OnSwitchOn != null)
        {
            OnSwitchOn();
        }
    }

    public void InvokeEventOnSwitchOff()
    {
        if (OnSwitchOff != null)
        {
            OnSwitchOff();
        }
    }
}
