/*
 * Models a wind-up kitchen timer that the player holds, sets and lets run. Pressing the set action
 * while holding it zooms the model in front of the camera, pauses game time and routes input to
 * HandleInput. Its minute and second steps all end in UpdateRemainingTime, which also turns the
 * selector dial. Confirming starts a countdown that Update drains until the timer rings. Ringing
 * ends on a click, on the set action, or after timeToTurnOff seconds through a coroutine. The
 * IsSettingTime, IsCountingDown and IsRinging flags drive the branches, and KitchenTimerSave
 * stores only the countdown and ringing flags plus the remaining time.
 */
using System;
using System.Collections;
using CS;
using CS.GUI;
using DarkTonic.MasterAudio;
using Shelter;
using LanleTix;
using UnityEngine;

public class KitchenTimer : DummyMovable
{
    /// <summary>
    /// Set minutes, kept from 0 to 10 by the adjust methods; they do not change while counting
    /// down, so CountedTime keeps the chosen length while RemainingTime drains.
    /// </summary>
    public float Minutes { get; private set; }
    /// <summary>
    /// Set seconds, stepped in tens from 0 to 50 by the adjust methods.
    /// </summary>
    public float Seconds { get; private set; }
    /// <summary>
    /// Live countdown in seconds: Update reduces it, UpdateRemainingTime rebuilds it from Minutes
    /// and Seconds, and UpdateRotation turns it into the dial angle.
    /// </summary>
    public float RemainingTime { get; set; }

    /// <summary>
    /// Total chosen time in seconds, e.g. 2 minutes 30 seconds gives 150.
    /// </summary>
    public float CountedTime
    {
        get
        {
            return this.Minutes * 60f + this.Seconds;
        }
    }

    /// <summary>
    /// Blocks throwing while the model sits zoomed in front of the camera for setting.
    /// </summary>
    public override bool CanThrow
    {
        get
        {
            return !this.IsSettingTime;
        }
    }
    public bool HoldsInHands
    {
        get
        {
            return Game.KitchenServices.KitchenInput.IsInPlayerHand(this);
        }
    }

    /// <summary>
    /// In case timer is thrown out through the window, it'll stop ringing after set amount of time.
    /// </summary>
    [Tooltip("In case timer is thrown out through the window, it'll stop ringing after set amount of time.")]
    public float timeToTurnOff = 60;

    public const float AnglesPerMinute = 180;
    /// <summary>
    /// Dial degrees per second of remaining time, so a full 10:00 turns the selector 1800 degrees,
    /// five full turns.
    /// </summary>
    public const float AnglesPerSecond = 3f;

    /// <summary>
    /// Upper limits of the setting: at most 10:00, with seconds in steps of ten up to 50.
    /// </summary>
    private const int maxMinutes = 10;
    private const int maxSeconds = 50;

    /// <summary>
    /// Axis weights for the dial rotation; each component multiplies the angle, so the default
    /// spins the selector around its local z axis only.
    /// </summary>
    [SerializeField]
    private Vector3 rotationVector = new Vector3(0, 0, 1);
    
    /// <summary>
    /// Handle of the auto turn-off wait, kept so EndRinging can stop it early.
    /// </summary>
    private Coroutine ringingAutoDisableCoroutine;

    public bool IsSettingTime { get; private set; }
    public bool IsCountingDown { get; private set; }
    public bool IsRinging { get; private set; }
    /// <summary>
    /// Set once per ringing so Update starts only one auto turn-off coroutine; EndRinging clears
    /// it.
    /// </summary>
    public bool IsWaitingToAutoTurnOffRinging { get; private set; }

    [SerializeField]
    private Transform modelTransform;
    [SerializeField]
    private Transform selectorTransform;
    /// <summary>
    /// Local pose copied onto the model when it is reparented to the camera for setting.
    /// </summary>
    [SerializeField]
    private Transform zoomTransformRelativeToCamera;

    [SerializeField]
    private GameObject lightObject;
    [SerializeField]
    private AudioSource soundSource;
    [SerializeField]
    private AudioClip timerSetClip;
    [SerializeField]
    private AudioClip timerGoesOffClip;
    /// <summary>
    /// Repeat interval for stick adjustments at full tilt; it is divided by the stick value, so
    /// smaller tilts repeat more slowly.
    /// </summary>
    private const float INPUT_HANDLE_INTERVAL_TIME = 0.05f;

    /// <summary>
    /// Unscaled seconds since the last stick step.
    /// </summary>
    private float inputIntervalTimer;
    /// <summary>
    /// Stick value from the previous frame; a zero here lets the first push from rest step at once.
    /// </summary>
    private float previousAxisInputValue;

    private GUIShelterTimer shelterTimer;
    /// <summary>
    /// Searches for the GUI shelter timer again whenever the cached one is null, so callers can
    /// still get null and must check it.
    /// </summary>
    private GUIShelterTimer ShelterTimer
    {
        get
        {
            if(this.shelterTimer == null)
                this.shelterTimer = FindObjectOfType<GUIShelterTimer>();
            return this.shelterTimer;
        }
        set
        {
            this.shelterTimer = value;
        }
    }

    public override void Awake()
    {
        base.Awake(); 
        // Sets the dial from RemainingTime before the first frame.
        UpdateRotation();
    }

    public override void Start()
    {
        base.Start();
        
        // Caches the GUI shelter timer; the ShelterTimer getter retries if none is found here.
        shelterTimer = FindObjectOfType<GUIShelterTimer>();
    }

    /// <summary>
    /// Updates timer time <para />
    /// Handles setting and ending it's time <para />
    /// Handles start/stop sounds
    /// </summary>
    public override void Update()
	{

        if (IsCountingDown)
        {
            // Uses scaled time, so the countdown pauses whenever the time scale is 0.
            RemainingTime -= Time.deltaTime;

            if (RemainingTime < 0)
            {
                // Dropping below zero counts as running out and starts ringing.
                EndCountingDown(true);
            }

            UpdateRotation();
        }

        // picked, not setting
        if (
            Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && 
            GUIGenericWindow.AnyWindowActive == false && 
            !IsSettingTime
            )
        {
            // Entering SetTimer
            if (Game.Input.SpecialAction.GetButtonDown(true, "tut_timerSet"))
            {
                // While ringing, the set action only silences the timer; a second press is needed
                // to start setting.
                if (IsRinging)
                {
                    EndRinging();
                }
                else if (!ActionsManager.Me.StandardActionsAreLocked)
                {
                    // Setting is refused while standard actions are locked.
                    StartSetting();
                }
            }
        }
        else if (IsSettingTime)
        {
            // The first branch always fails while IsSettingTime is true, so all input during
            // setting goes through here.
            HandleInput();
        }
        //  CAMERA PICK UP
        else if(IsHovered && Player.Me.ActiveMovable == null)
        {
            // clicking the sucker
            Game.Input.LeftClick.GetButtonDown(true, "tut_pickup");
        }

        // Arms the auto turn-off once per ringing; with the default 60, a timer left ringing stops
        // a minute later in scaled time.
        if (IsRinging && !IsWaitingToAutoTurnOffRinging)
        {
            IsWaitingToAutoTurnOffRinging = true;
            ringingAutoDisableCoroutine = StartCoroutine(this.WaitToTurnOffTimer(timeToTurnOff));
        }
    }

    /// <summary>
    /// Handles timer setting controls
    /// </summary>
    private void HandleInput()
    {
        // ACCEPT
        if (Game.Input.SpecialAction.GetButtonDown(true, "tut_timerSet"))
        {
            // Accept leaves setting and starts the countdown if any time was set.
            EndSetting();
        }
        // CANCEL
        else if (Game.Input.RightClick.GetButtonDown(true, "tut_back"))
        {
            // Cancel leaves setting without counting down; the adjusted Minutes and Seconds stay.
            ExitSetting();
        }
        
        // The stick path uses unscaled time because setting holds the time scale at 0, where
        // deltaTime would never advance the repeat timer.
        if (Game.Input.JoystickControl)
        {
            float axisValue = Game.Input.CameraHorizontal.GetAxis(true, "tut_timerSetAdjust");
            // Steps once the elapsed time passes 0.05 / |axis|: a full tilt of 1 steps every 0.05
            // s, a tilt of 0.25 every 0.2 s. A stick at rest makes the limit infinite, but a
            // previous value of 0 still passes, so nothing steps and the timer just resets.
            if ((inputIntervalTimer += Time.unscaledDeltaTime) > Mathf.Abs(INPUT_HANDLE_INTERVAL_TIME / axisValue) || previousAxisInputValue == 0)
            {
                if (axisValue > 0)
                {
                    AddSeconds();
                }
                else if (axisValue < 0)
                {
                    SubtractSeconds();
                }
                inputIntervalTimer = 0;
            }
            previousAxisInputValue = axisValue;
        }
        else
        {
            // ADJUSTMENTS
            if (Game.Input.TimerMinutesUp.GetButtonDown())
            {
                AddMinutes();
                // Keyboard adjustments also notify the GUI shelter timer; the stick path does not.
                if (this.ShelterTimer != null)
                    ShelterTimer.AddedMinutes();
            }

            if (Game.Input.TimerSecondsUp.GetButtonDown())
            {
                AddSeconds();
                if (this.ShelterTimer != null)
                    ShelterTimer.AddedSeconds();
            }

            if (Game.Input.TimerMinutesDown.GetButtonDown())
            {
                SubtractMinutes();
                if (this.ShelterTimer != null)
                    ShelterTimer.SubtractedMinutes();
            }

            if (Game.Input.TimerSecondsDown.GetButtonDown())
            {
                SubtractSeconds();
                if (this.ShelterTimer != null)
                    ShelterTimer.SubtractedSeconds();
            }

            // Keeps the stick repeat timer at zero while keys are used.
            inputIntervalTimer = 0;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the countdown display and stops any ticking or ringing sound left on this
        // transform.
        EnviroGUI.Me.HideTimer(this);
        MasterAudio.StopAllSoundsOfTransform(this.transform);
    }

    /// <summary>
    /// Decreases timer minute time
    /// </summary>
    public void SubtractMinutes()
    {
        // Steps minutes down and wraps below zero to the top of the range, keeping the total at or
        // under 10:00.
        if (Minutes > 0)
        {
            Minutes -= 1;
        }
        else if (Minutes == 0)
        {

            if (Seconds == 0)
            {
                // 0:00 wraps to 10:00.
                Minutes = maxMinutes;
            }
            else
            {
                // With seconds set, 10 minutes would pass the limit, so 0:30 wraps to 9:30.
                Minutes = maxMinutes - 1;
            }
        }
        UpdateRemainingTime();
        MasterAudio.PlaySound3DAtTransform("TimerSet", this.transform);
    }
    /// <summary>
    /// Increases timer minute time
    /// </summary>
    public void AddMinutes()
    {
        // Steps minutes up, wrapping to 0 rather than passing 10:00.
        if (Minutes < 9)
        {
            Minutes += 1;
        }
        else if (Minutes == 9)
        {
            // 9:00 may go to 10:00, but 9:30 wraps to 0:30 because 10:30 is over the limit.
            if (Seconds == 0)
            {
                Minutes += 1;
            }
            else
            {
                Minutes = 0;
            }
        }
        else if (Minutes == 10)
        {
            // 10:00 wraps to 0:00.
            Minutes = 0;
        }

        UpdateRemainingTime();
        MasterAudio.PlaySound3DAtTransform("TimerSet", this.transform);
    }
    /// <summary>
    /// Decreases timer seconds time
    /// </summary>
    public void SubtractSeconds()
    {
        // A value that is not a multiple of ten is first rounded down, e.g. 37 to 30.
        if (Seconds % 10 != 0)
        {
            Seconds -= (Seconds % 10);
        }
        else if (Seconds > 0)
        {
            Seconds -= 10;
        }
        else if (Seconds == 0)
        {
            // Borrows a minute: 1:00 becomes 0:50, and 0:00 becomes 0:50 before SubtractMinutes
            // wraps it to 9:50.
            Seconds = maxSeconds;
            SubtractMinutes();
        }

        UpdateRemainingTime();
        MasterAudio.PlaySound3DAtTransform("TimerSet", this.transform);
    }
    /// <summary>
    /// Increases timer seconds time
    /// </summary>
    public void AddSeconds()
    {
        // A value that is not a multiple of ten is first rounded up to the next ten, e.g. 37 to
        // 40.
        if (Seconds % 10 != 0)
        {
            Seconds = Seconds + 10 - (Seconds % 10);
        }
        else if (Minutes == 10 && Seconds == 0)
        {
            // At the 10:00 limit, adding seconds wraps straight to 0:00.
            Minutes = 0;
        }
        else if (Seconds <= maxSeconds)
        {
            Seconds += 10;
        }

        // Carries into minutes: 1:50 reaches 60 seconds and becomes 2:00, and 9:50 carries through
        // AddMinutes to 10:00.
        if (Seconds > maxSeconds)
        {
            Seconds = 0;
            AddMinutes();
        }

        UpdateRemainingTime();
        MasterAudio.PlaySound3DAtTransform("TimerSet", this.transform);
    }

    private void ResetTimer()
    {
        // Clears the set time, so the dial returns to zero; StartRinging uses this.
        Minutes = Seconds = 0;
        UpdateRemainingTime();
    }

    private void UpdateRemainingTime()
    {
        RemainingTime = Minutes * 60f + Seconds;

        UpdateRotation();
    }
    private void UpdateRotation()
    {
        // E.g. 90 seconds left gives 270 degrees, applied around the axes weighted by
        // rotationVector.
        float time = RemainingTime * AnglesPerSecond;
        
        selectorTransform.localRotation = Quaternion.Euler(
            rotationVector.x * time, rotationVector.y * time, rotationVector.z * time);
    }

    public override void OnLeftClick()
    {
        base.OnLeftClick();

        // A click counts as a pick-up and silences ringing.
        OnPickUp();
    }

    private void OnPickUp()
    {
        if (IsRinging)
        {
            EndRinging();
        }
    }
    private void OnPutDown()
    {
        if (IsRinging)
        {
            EndRinging();
        }
    }

    /// <summary>
    /// Performs start of set timer action: moving model transform, pausing game and showing/hiding gui
    /// </summary>
    private void StartSetting()
    {
        IsSettingTime = true;
        // A running countdown is dropped, and the rebuild below restores RemainingTime from the
        // unchanged Minutes and Seconds, so setting resumes from the last chosen time and not from
        // the time left.
        if (IsCountingDown)
        {
            EndCountingDown(false);
        }
        if (IsRinging)
        {
            EndRinging();
        }
        UpdateRemainingTime();

        // Pauses scaled time for the whole of setting; ExitSetting sets it back to 1.
        Time.timeScale = 0;
        
        // Reparents the model to the main camera so it stays in view at the zoom pose.
        modelTransform.parent = Camera.main.transform;
        modelTransform.localPosition = zoomTransformRelativeToCamera.localPosition;
        modelTransform.localRotation = zoomTransformRelativeToCamera.localRotation;

        if (lightObject != null)
        {
            lightObject.SetActive(true);
        }

        GUIKitchen.Me.TimerUI.ShowForTimer(this);
    }
    /// <summary>
    /// Performs end of set timer action: moving model transform, pausing game and showing/hiding gui
    /// Sets counting down state
    /// </summary>
    private void EndSetting()
    {
        // ExitSetting runs first to unpause and restore the model before any countdown starts.
        ExitSetting();
        UpdateRemainingTime();

        // A 0:00 setting leaves the timer idle.
        if (RemainingTime > 0)
        {
            StartCountingDown();
        }
    }
    /// <summary>
    /// Performs canceling of setting time: moving model transform, pausing game and showing/hiding gui
    /// </summary>
    private void ExitSetting()
    {
        IsSettingTime = false;

        Time.timeScale = 1;

        // Puts the model back under this object at its local origin with no rotation.
        modelTransform.parent = transform;
        modelTransform.localPosition = Vector3.zero;
        modelTransform.localRotation = Quaternion.Euler(0, 0, 0);

        if (lightObject != null)
        {
            lightObject.SetActive(false);
        }

        GUIKitchen.Me.TimerUI.Hide();
    }

    private void StartCountingDown()
    {
        IsCountingDown = true;
        MasterAudio.PlaySound3DAtTransform("timer_set", this.transform);
        // Shows this timer in the environment GUI until counting or ringing ends.
        EnviroGUI.Me.ShowTimer(this);
    }
    private void EndCountingDown(bool withTime)
    {
        IsCountingDown = false;

        // Stops the sound started by StartCountingDown.
        MasterAudio.StopAllSoundsOfTransform(this.transform);

        if (withTime)
        {
            StartRinging();
        }
        else
        {
            // A cancelled countdown hides the GUI at once; a finished one keeps it shown until
            // EndRinging.
            EnviroGUI.Me.HideTimer(this);
        }
    }

    private void StartRinging()
    {
        IsRinging = true;

        // Zeroes the set time, so after ringing the dial points at zero and the next setting
        // starts from 0:00.
        ResetTimer();
        MasterAudio.StopAllSoundsOfTransform(this.transform);
        MasterAudio.PlaySound3DAtTransform("timer_goes_off", this.transform);
    }
    public void EndRinging()
    {
        // Stops the pending auto turn-off so it cannot fire after this ringing has ended.
        if (ringingAutoDisableCoroutine != null)
        {
            StopCoroutine(ringingAutoDisableCoroutine);
        }

        IsRinging = false;
        // Also clears counting down, so ending ringing leaves the timer fully idle.
        IsCountingDown = false;
        IsWaitingToAutoTurnOffRinging = false;

        MasterAudio.StopAllSoundsOfTransform(this.transform);
        EnviroGUI.Me.HideTimer(this);
    }

    /// <summary>
    /// Waits in scaled time, so the wait pauses while the time scale is 0.
    /// </summary>
    private IEnumerator WaitToTurnOffTimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        EndRinging();
    }

    public override ISavePack SaveYourself()
    {
        return new KitchenTimerSave().Set(this);
    }
    /// <summary>
    /// Minutes and Seconds are not stored; only the run state and the time left are.
    /// </summary>
    [Serializable]
    public class KitchenTimerSave : DummySave
    {
        public bool set;
        public bool raised;
        public float remainingTime;

        public override IMovable AfterLoadMovable()
        {
            KitchenTimer kT = (KitchenTimer)base.AfterLoadMovable();

            if (kT != null)
            {
                kT.IsCountingDown = set;
                kT.IsRinging = raised;
                kT.RemainingTime = remainingTime;

                // Restoring a countdown replays the set sound and the GUI that StartCountingDown
                // shows.
                if (kT.IsCountingDown == true)
                {
                    MasterAudio.PlaySound3DAtTransform("timer_set", kT.transform);
                    EnviroGUI.Me.ShowTimer(kT);
                }
                if (kT.IsRinging == true)
                {
                    // The flag is cleared and StartRinging sets it again, replays the ringing
                    // sound and zeroes the time. Update then arms the auto turn-off because the
                    // waiting flag is still false.
                    kT.IsRinging = false;
                    kT.StartRinging();
                }
            }
            return kT;
        }

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            KitchenTimer kT = (KitchenTimer)movable;
            set = kT.IsCountingDown;
            raised = kT.IsRinging;
            remainingTime = kT.RemainingTime;

            return this;
        }
    }
}
