/*
 * Simulates a microwave oven stand in which a countdown timer drives the running state, turntable
 * spin, loop sound, emission and panel texts. The oven reports heat through IHeater while it runs
 * with the door closed. Switch, door and door-destruction events reach handlers wired in Awake.
 * Update compares Active with its value from the previous frame, so TurnOn and TurnOff run only on
 * transitions. The turntable speed is eased by a tween and applied to the plate rigidbody in
 * FixedUpdate, and the nested save class stores the remaining time and writes it back to the stand
 * found by id after loading.
 */
using CS.CookingSchool;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using System;
using UnityEngine;
using UnityEngine.UI;


public class MicrowaveStand : WorkStand, IHeater
{
    [Header("MicrowaveStand")]
    public Switch powerSwitch;
    public Switch timeSwitch;
    public Switch stopSwitch;
    public Door door;
    public DoorDestruction DoorDestruction;
    public Rigidbody plate;
    public bool isOn;
    public float timeAdd;
    public float timeMax;
    public float rotateSpeed;
    public float powerUpValue = 1;
    private float time;
    private float currentRotateSpeed;
    private Tween rotateTween;
    private bool lastActive;
    private int previousIntTime = -1;
    public Text timeText;
    public Text globalTimeText;
    public Text loText;
    public Text medText;
    public Text hiText;
    public Text doorText;
    private Sequence blinkSequence;
    public Renderer baseRenderer;
    private bool ignoreSwitch;
    private SoundGroupVariation variation;

    public bool Active
    {
        get
        {
            // Time can drop below zero for one frame before this turns false, and an open door
            // pauses the countdown without clearing it, because Update decrements only while
            // Active.
            return !door.IsDoorOpened && time > 0;
        }
    }

    public float Heat
    {
        get
        {
            // Heat follows isOn rather than Active, so it is nonzero only between TurnOn and
            // TurnOff with the door shut. Example: power mode 2 with powerUpValue 1 gives 3.
            if (door.IsDoorOpened || !isOn) return 0;
            return powerSwitch.Mode + powerUpValue;
        }
    }

    public event Action<bool> OnHeat;


    public override void Awake()
    {
        base.Awake();
        timeSwitch.OnSwitchMode += TimeSwitch_OnSwitchMode;
        stopSwitch.OnClick += StopSwitch_OnClick;
        door.OnSwitchMode += Door_OnSwitchMode;
        powerSwitch.OnSwitchMode += PowerSwitch_OnSwitchMode;
        if (DoorDestruction != null)
        {
            DoorDestruction.onDoorDestroy += OnMainDoorDestroy;
        }
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
    }

    public override void Start()
    {
        // The immediate call fills the wall-clock text at once instead of waiting for the next
        // minute tick.
        Game.CurrentGameService.Time.Register(TimeEventType.NextMinute, NextGlobalMinute);
        NextGlobalMinute(Game.CurrentGameService.Time);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Game.CurrentGameService.Time?.Unregister(TimeEventType.NextMinute, NextGlobalMinute);
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    public override void Update()
    {
        base.Update();
        var isActive = Active;
        if (isActive)
        {
            time -= Time.deltaTime;
        }
        // isActive was read before the decrement and Active is read again after it; the difference
        // between them tells why the oven stopped.
        if (!lastActive && isActive)
        {
            TurnOn();
        }
        if (lastActive && !Active)
        {
            // timeEnd is true only when the countdown itself ran out this frame (isActive true,
            // time now below zero), which starts the blink and the end chime. A door opening or a
            // stop press leaves isActive false, so the oven then stops silently.
            TurnOff(isActive && time < 0);
        }
        lastActive = Active;
        UpdateTimeText();

    }

    private void FixedUpdate()
    {
        // currentRotateSpeed is in degrees per second, so MoveRotation turns the plate rigidbody
        // about Y by that speed times the physics step.
        if (currentRotateSpeed > 0)
        {
            var rot = plate.rotation.eulerAngles;
            plate.MoveRotation(Quaternion.Euler(rot.x, rot.y + currentRotateSpeed * Time.fixedDeltaTime, rot.z));
        }
    }

    public void Stop()
    {
        // lastActive is cleared so the next Update sees no falling edge and does not call TurnOff
        // a second time.
        time = 0;
        lastActive = false;
        TurnOff(false);
    }

    void UpdateTimeText()
    {
        // Negative time shows as zero and partial seconds round up. Example: 75.3 s becomes 76,
        // shown as 01:16.
        int intTime = time < 0 ? 0 : Mathf.CeilToInt(time);
        if (intTime == previousIntTime)
            return;

        int minutes = intTime / 60;
        int seconds = intTime - minutes * 60;
        timeText.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }

    void TurnOn()
    {
        isOn = true;
        // The previous tween is killed so a ramp-down still running cannot fight the ramp-up, and
        // the new tween starts from the current speed, so a reversal mid-ramp is smooth.
        if (rotateTween != null) rotateTween.Kill();
        rotateTween = DOTween.To(x => currentRotateSpeed = x, currentRotateSpeed, rotateSpeed, 1f);
        RunningSound(true);
        // sharedMaterial changes the material asset itself, so every renderer using that material
        // is affected.
        baseRenderer.sharedMaterial.SetFloat("_EmissionToggle", 1);
        previousIntTime = -1;
    }

    void TurnOff(bool timeEnd)
    {
        isOn = false;
        if (rotateTween != null) rotateTween.Kill();
        rotateTween = DOTween.To(x => currentRotateSpeed = x, currentRotateSpeed, 0f, 1f);
        if (timeEnd)
        {
            StartBlink();
            MasterAudio.PlaySound3DAtTransform("Microwave_End_Running", transform);
        }
        RunningSound(false);
        baseRenderer.sharedMaterial.SetFloat("_EmissionToggle", 0);
    }

    private void StopSwitch_OnClick()
    {
        time = 0;
        StopBlink();
    }

    private void TimeSwitch_OnSwitchMode(int timeMode)
    {
        if (ignoreSwitch)
        {
            // One time-switch event is swallowed after the door is replaced in OnMainDoorDestroy.
            ignoreSwitch = false;
            return;
        }
        // Each press adds timeAdd, capped at timeMax. Example: with timeAdd 30 and timeMax 90, a
        // press at 80 s gives 110, clamped to 90.
        time += timeAdd;
        time = Mathf.Clamp(time, 0, timeMax);
        StopBlink();
    }

    private void Door_OnSwitchMode(int doorMode)
    {
        StopBlink();
        // Mode 1 types the open-door notice over half a second, and any other mode clears it.
        doorText.DOText(doorMode == 1 ? "door op." : "", .5f);
    }

    private void PowerSwitch_OnSwitchMode(int powerMode)
    {
        // Only modes 0 to 2 recolour the labels, turning the selected one red; other values leave
        // the colours unchanged.
        switch (powerMode)
        {
            case 0:
                {
                    loText.DOColor(Color.red, 0.2f);
                    medText.DOColor(Color.white, 0.2f);
                    hiText.DOColor(Color.white, 0.2f);
                    break;
                }
            case 1:
                {
                    loText.DOColor(Color.white, 0.2f);
                    medText.DOColor(Color.red, 0.2f);
                    hiText.DOColor(Color.white, 0.2f);
                    break;
                }
            case 2:
                {
                    loText.DOColor(Color.white, 0.2f);
                    medText.DOColor(Color.white, 0.2f);
                    hiText.DOColor(Color.red, 0.2f);
                    break;
                }
        }
    }

    void StartBlink()
    {
        if (blinkSequence != null) blinkSequence.Kill();
        blinkSequence = DOTween.Sequence();
        // A loop count of -1 repeats forever, so the red/white blink cycles every 0.6 s until
        // StopBlink kills it.
        blinkSequence.SetLoops(-1);
        blinkSequence.Append(timeText.DOColor(Color.red, 0.3f));
        blinkSequence.Append(timeText.DOColor(Color.white, 0.3f));
        blinkSequence.Play();
    }

    void StopBlink()
    {
        // The colour is reset only when a blink was running.
        if (blinkSequence != null)
        {
            blinkSequence.Kill();
            timeText.DOColor(Color.white, 0.1f);
            blinkSequence = null;
        }
    }

    void NextGlobalMinute(ITimeService tm)
    {
        globalTimeText.text = tm.GetHourMinuteString();
    }

    void RunningSound(bool on)
    {
        if (on)
        {
            RunningSound(false);
            PlaySoundResult result = MasterAudio.PlaySound3DAtTransform("Microwave_Running_Loop", transform);
            // If playback yields no acting variation, no handle is kept and a later fade-out has
            // nothing to stop.
            if (result != null && result.ActingVariation != null)
            {
                variation = result.ActingVariation;
            }
        }
        else
        {
            // Only one running loop is kept; it is faded out here and its handle dropped.
            if (variation != null) variation.FadeOutNow();
            variation = null;
        }
    }

    void OnMainDoorDestroy(GameObject wd)
    {
        // wd is the replacement door object; its Door and DoorDestruction are adopted and
        // subscribed so a later destruction is handled the same way, and the oven is stopped.
        ignoreSwitch = true;
        door = wd.GetComponent<Door>();
        this.DoorDestruction = wd.GetComponent<DoorDestruction>();
        this.DoorDestruction.onDoorDestroy += OnMainDoorDestroy;
        door.OnSwitchMode += Door_OnSwitchMode;
        Stop();
    }

    #region save

    public override ISavePack SaveYourself()
    {
        return new MicrowaveStandSave().Set(this);
    }

    public class MicrowaveStandSave : WorkStandSave
    {
        public float time = 0;

        public override WorkStandSave Set(WorkStand stand)
        {
            base.Set(stand);
            var ms = stand as MicrowaveStand;
            time = ms.time;
            if (ms.Active)
            {
                ms.TurnOn();
            }
            return this;
        }

        public override void AfterLoad()
        {
            base.AfterLoad();
            // The stand is looked up by the saved id, and a missing one is only logged.
            var stand = Game.KitchenServices.Stands.GetWorkStand(id) as MicrowaveStand;
            if (stand != null)
            {
                stand.time = time;
            }
            else
            {
                Debug.LogError("LOAD: Missing MicrowaveStand " + id);
            }

            // An idle stand has its emission cleared so a lit state left on the shared material
            // does not persist.
            if (stand != null && !stand.Active)
                stand.baseRenderer.sharedMaterial.SetFloat("_EmissionToggle", 0f);
        }
    }
    #endregion
}
