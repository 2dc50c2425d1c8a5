/*
 * Drives the in-game clock for a baking day. Each update converts elapsed real seconds into game
 * time, at a rate set by the tier's configured day length. It tracks real time spent separately
 * and raises second, minute and hour events as the clock crosses them. Outside sandbox mode, when
 * the clock reaches the configured end hour, it asks the day flow to end the day. PrepareNextDay
 * resets both spans and the day length, StartDay increments the day counter and resumes time, and
 * save data restores the spans.
 */
using System;
using Baking;
using Configuration;
using UnityEngine;

public class BakingTimeManager : DateTimeTimeManager
{
    /// <summary>
    /// Real seconds a full day lasts for the current tier; set in PrepareNextDay and ApplySaveData.
    /// </summary>
    private float dayTotalSecondsDuration;
    private int currentDay;

    public TimeSpan CurrentDaySpan { get; private set; }

    public TimeSpan CurrentDayRealTimeSpan { get; private set; }

    public TimeSpan CurrentRealtimeSpanToDayEnd
    {
      get
      {
        // Remaining real time is the tier's day length minus real time already spent. For example,
        // a 600-second day after 450 seconds gives 150 seconds.
        return TimeSpan.FromSeconds(Game.Configurations.Baking.Common.BakingTimeManagerData.bakingTimeManagerLengthDatas.Find(x => x.bakeryRankingTier == Game.Services.GetService<BakingService>().PlayerStats.CurrentTier)?.dayTimeInSeconds ?? DateTime.Now.TimeOfDay.TotalSeconds).Subtract(this.CurrentDayRealTimeSpan);
      }
    }

    public float DayLengthInGameHours
    {
      get
      {
        return Game.Configurations.Baking.Common.BakingTimeManagerData.EndDayHour - Game.Configurations.Baking.Common.BakingTimeManagerData.StartDayHour;
      }
    }

    public float DayTotalSecondsDuration => this.dayTotalSecondsDuration;

    public int CurrentDay => this.currentDay;

    public override void ApplySaveData(TimeManager.TimeManagerSave timeManagerSave)
    {
      BakingTimeManager.BakingTimeManagerSave bakingSave = timeManagerSave as BakingTimeManager.BakingTimeManagerSave;
      if (bakingSave == null)
        return;
      this.dayTotalSecondsDuration = Game.Configurations.Baking.Common.BakingTimeManagerData.bakingTimeManagerLengthDatas.Find(x => x.bakeryRankingTier == Game.Services.GetService<BakingService>().PlayerStats.CurrentTier).dayTimeInSeconds;
      this.currentDay = bakingSave.CurrentDay;
      // Rebuilds the day span from its parts; 9:30:15 gives 9·3600 + 30·60 + 15 = 34215 seconds.
      this.CurrentDaySpan = TimeSpan.FromSeconds((double) (bakingSave.Hours * 3600 + bakingSave.Minutes * 60 + bakingSave.Seconds));
      this.CurrentDayRealTimeSpan = TimeSpan.FromSeconds(bakingSave.SecondsOnRealTimeSpan);
      this.UpdateCurrentDateTime();
      this.Hour = this.CurrentDateTime.Hour;
      this.Minute = this.CurrentDateTime.Minute;
      this.Second = this.CurrentDateTime.Second;
    }

    public override void SkipToNextDayPhase()
    {
      base.SkipToNextDayPhase();
      Game.CurrentGameService.DayFlow.EndDay();
    }

    public override void PrepareNextDay()
    {
      base.PrepareNextDay();
      this.dayTotalSecondsDuration = Game.Configurations.Baking.Common.BakingTimeManagerData.bakingTimeManagerLengthDatas.Find(x => x.bakeryRankingTier == Game.Services.GetService<BakingService>().PlayerStats.CurrentTier).dayTimeInSeconds;
      // A new day starts at the configured begin hour with no real time spent.
      this.CurrentDaySpan = TimeSpan.FromHours((double) Game.Configurations.Baking.DayBeginHour);
      this.CurrentDayRealTimeSpan = TimeSpan.Zero;
      this.UpdateCurrentDateTime();
      this.Hour = this.CurrentDateTime.Hour;
      this.Minute = this.CurrentDateTime.Minute;
      this.Second = this.CurrentDateTime.Second;
      this.InvokeOnNormalDayStart();
    }

    public override void StartDay()
    {
      base.StartDay();
      // The counter increments here and not in PrepareNextDay. The date computed during
      // preparation still carries the previous day's number until the next update.
      ++this.currentDay;
      this.timeRunning = true;
    }

    public override void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
    {
      base.UpdateDayTime(timeInRealSecondsSinceLastCheck);
      // The base update always runs. Game time only advances while the clock runs, the tutorial
      // flow is inactive, and the initial tutorial has been shown.
      if (!this.timeRunning || LanleTix.TemporalSingleton<BakingSceneTutorialFlow>.Me.IsFlowActive || !Game.Services.GetService<BakingService>().Data.BakingTutorialData.InitialTutorialShown)
        return;
      // The previous span is kept to detect which clock units changed this tick.
      TimeSpan currentDaySpan = this.CurrentDaySpan;
      // Game seconds per real second equal the game-hour length over the real duration. With an
      // 8-hour day lasting 600 real seconds, each real second adds 28800 / 600 = 48 game seconds.
      this.CurrentDaySpan = this.CurrentDaySpan.Add(TimeSpan.FromSeconds(timeInRealSecondsSinceLastCheck * (TimeSpan.FromHours((double) this.DayLengthInGameHours).TotalSeconds / (double) this.DayTotalSecondsDuration)));
      this.CurrentDayRealTimeSpan = this.CurrentDayRealTimeSpan.Add(TimeSpan.FromSeconds((double) timeInRealSecondsSinceLastCheck));
      this.UpdateCurrentDateTime();
      // Sandbox mode never ends the day automatically.
      if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.BakingSandbox) && this.CurrentDateTime.Hour >= Game.Configurations.Baking.Common.BakingTimeManagerData.EndDayHour)
        Game.CurrentGameService.DayFlow.EndDay();
      else if (currentDaySpan.Seconds != this.CurrentDateTime.Second)
      {
        // Events go from the largest changed unit down, each only when its unit changed. Going
        // from 9:59:59 to 10:00:00 raises NextHour, then NextMinute, then NextSecond.
        this.Second = this.CurrentDateTime.Second;
        if (currentDaySpan.Minutes != this.CurrentDateTime.Minute)
        {
          this.Minute = this.CurrentDateTime.Minute;
          if (currentDaySpan.Hours != this.CurrentDateTime.Hour)
          {
            this.Hour = this.CurrentDateTime.Hour;
            this.Raise(TimeEventType.NextHour);
          }
          this.Raise(TimeEventType.NextMinute);
        }
        this.Raise(TimeEventType.NextSecond);
      }
    }

    protected override TimeManager.TimeManagerSave CreateSaveInstance()
    {
      return new BakingTimeManager.BakingTimeManagerSave()
      {
        CurrentDay = this.CurrentDay,
        Seconds = this.CurrentDaySpan.Seconds,
        SecondsOnRealTimeSpan = this.CurrentDayRealTimeSpan.TotalSeconds
      };
    }

    private void UpdateCurrentDateTime()
    {
      // Progress is the fraction of the way from begin hour to end hour, mapped back to an hour by
      // Lerp. With begin 8 and end 16, a span of 12 hours gives 0.5 and hour 12. Mathf.Lerp clamps
      // progress to 0..1, so the hour never passes the end hour.
      float dayProgress = (float) (this.CurrentDaySpan.Subtract(TimeSpan.FromHours((double) Game.Configurations.Baking.DayBeginHour)).TotalSeconds / TimeSpan.FromHours((double) (Game.Configurations.Baking.DayEndHour - Game.Configurations.Baking.DayBeginHour)).TotalSeconds);
      float hour = Mathf.Lerp(Game.Configurations.Baking.DayBeginHour, Game.Configurations.Baking.DayEndHour, dayProgress);
      // NaN only comes from a zero-by-zero division, when begin and end hour are equal and the
      // span sits exactly at the begin hour.
      if (float.IsNaN(hour))
        hour = 0.0f;
      // The day count goes into the date part and the clock into the time part, so Hour, Minute
      // and Second read straight from it.
      this.CurrentDateTime = DateTime.MinValue.AddDays(this.CurrentDay).AddHours((double) hour);
    }

    /// <summary>
    /// Resets only the counter; the spans and the current date are left unchanged.
    /// </summary>
    public void ResetDayTo0() => this.currentDay = 0;

    public class BakingTimeManagerSave : TimeManager.TimeManagerSave
    {
        public int CurrentDay;
        public int Seconds;
        public double SecondsOnRealTimeSpan;
    }
}
