/*
 * Moves the hour, minute and second hands of an analog clock to follow the game time service.
 * Start subscribes NextSecond to per-second time events and OnDestroy unsubscribes it. Each tick
 * goes through SetTime, which ignores unchanged times, plays a tick sound when the minute changes
 * and rotates the active hands about rotationMask.
 */
using UnityEngine;
using LanleTix;
using DarkTonic.MasterAudio;
using System;
public class Clock : Stand
{
    [Header("Clock")]
    [SerializeField]
    private Transform hourArm, minuteArm, secondArm;
    private TimeSpan currentTime;
    
    [SerializeField]
    private Transform SpawnPoint;

    #region ArmMovement

    [SerializeField] 
    private Vector3 rotationMask = Vector3.up;

    public void SetTime(TimeSpan ts)
    {
        SetTime(ts.Hours, ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Values wrap first, so hour 15 becomes 3 and minute 75 becomes 15. The wrapped values are
    /// what get compared and stored.
    /// </summary>
    public void SetTime(int hour, int minute, int second = 0)
    {
        hour %= 12;
        minute %= 60;
        second %= 60;

        if (currentTime.Hours == hour && currentTime.Minutes == minute && currentTime.Seconds == second)
            return;
        // The tick sound plays on minute changes only, not on every second.
        if (currentTime.Minutes != minute)
        {
            MasterAudio.PlaySound3DAtTransform("ClockTick", transform);
        }
        currentTime = new TimeSpan(hour, minute, second);

        // Angles are negated and placed on the masked axis. At 3:30:00 the second hand sits at 0°,
        // the minute hand at -180° (30*6) and the hour hand at -105° (3*30 + 30*0.5). Inactive
        // hands are not rotated.
        if (secondArm != null && secondArm.gameObject.activeSelf) secondArm.localEulerAngles = Vector3.Scale(rotationMask, Vector3.one * (-1f*second * 6f));
        if (minuteArm != null && minuteArm.gameObject.activeSelf) minuteArm.localEulerAngles = Vector3.Scale(rotationMask, Vector3.one*(-1f * (minute * 6 + second * 0.1f)));
        if (hourArm != null && hourArm.gameObject.activeSelf) hourArm.localEulerAngles = Vector3.Scale(rotationMask, Vector3.one * (-1f * (hour * 30f + minute * 0.5f)));
    }


    public override void Start()
    {
        Game.CurrentGameService.Time.Register(TimeEventType.NextSecond, NextSecond);
    }
    private void NextSecond(ITimeService tm)
    {
        SetTime(tm.Hour, tm.Minute, tm.Second);
    }

    private void Update()
    {
    }
    protected virtual void OnDestroy()
    {
        // Null-conditional calls let destruction during shutdown pass without a time service.
        Game.CurrentGameService?.Time?.Unregister(TimeEventType.NextSecond, NextSecond);
    }

    #endregion

    public override void OnLeftClick()
    {

    }

    public override void OnRightClick()
    {

    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        // The inner else pairs with the EndDay check. The outline shows only at end of day. Other
        // day times pass over=false. In sandbox mode, or with no StandardTime, base OnHover is not
        // called at all.
        if(GameManager.Me.IsSandboxMode == false && Game.CurrentClassicGameService.StandardTime != null)
            if(Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.EndDay)
                base.OnHover(over, beforeClick);
            else
                base.OnHover(false, beforeClick);
    }
}
