/*
 * Runs the clock for a sushi day. Each day is split into Preparation, Regular and Cleanup by real
 * seconds elapsed, measured against configured durations. UpdateDayTime moves the DateTime clock
 * forward at the configured acceleration and also moves the real-seconds counter that decides the
 * phase. Entry into Cleanup is allowed only when every registered predicate passes; otherwise time
 * freezes until they do, and the day ends once the full length is reached. A skip jumps to the
 * start of the next phase behind a fade. The day, phase, real seconds, time limit flag, hour and
 * minute go into a separate save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiTimeManager : DateTimeTimeManager
    {
        /// <summary>
        /// Handlers receive the previous phase and the new phase.
        /// </summary>
        public event DayPhaseChangedHandler CurrentPhaseChanged;
        public SushiDayPhase CurrentPhase { get; private set; }
        /// <summary>
        /// The real seconds that make up a whole day, taken from configuration. When
        /// DayRealtimeSeconds reaches this value, UpdateDayTime ends the day.
        /// </summary>
        public float DayTimeSecondsLength { get; private set; }
        public int CurrentDay { get; set; }
        /// <summary>
        /// Real seconds elapsed today, counted only while time runs. All phase boundaries are
        /// measured against this value, not against the clock.
        /// </summary>
        public float DayRealtimeSeconds { get; private set; }
        public bool TimeLimitEnabled { get; private set; }
        public override bool SaveInDefaultSave => false;

        /// <summary>
        /// This is zero whenever timeRunning is false, so the DateTime clock stops moving while
        /// time is paused.
        /// </summary>
        private float TimeAcceleration {
            get {
                return timeRunning ? Game.Configurations.Sushi.Common.TimeData.TimeAcceleration : 0.0f;
            }
        }

        /// <summary>
        /// All of these must return true before Cleanup can start. The list is created in
        /// InitializeInternal, so registration has to happen after that.
        /// </summary>
        private List<Func<bool>> predicatesForSwitchingToCleanup;
        /// <summary>
        /// Stops a second skip coroutine from starting while one is fading.
        /// </summary>
        private bool isDuringSkipPhaseRoutine;

        public void RegisterSwitchToCleanupPhasePredicate(Func<bool> newRule)
        {
            predicatesForSwitchingToCleanup.Add(newRule);
        }

        /// <summary>
        /// Removal uses delegate equality, so callers must pass the same delegate they registered.
        /// </summary>
        public void UnregisterSwitchToCleanupPhasePredicate(Func<bool> newRule)
        {
            predicatesForSwitchingToCleanup.Remove(newRule);
        }

        /// <summary>
        /// Compares elapsed real seconds to the end of the current phase. For Cleanup, that end is
        /// DayTotalDuration.
        /// </summary>
        public bool CurrentDayPhaseReachedTimeLimited()
        {
            float phaseOver = GetPhaseEndDayRealtimeSeconds(CurrentPhase);
            return DayRealtimeSeconds >= phaseOver;
        }

        /// <summary>
        /// Resets the clock to StartHour today, the real seconds to 0 and the phase to Preparation,
        /// then refreshes events before the day start fires. CurrentDay is not changed here.
        /// </summary>
        public override void PrepareNextDay()
        {
            base.PrepareNextDay();
            CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Sushi.Common.TimeData.StartHour);
            DayTimeSecondsLength = Game.Configurations.Sushi.Common.TimeData.DayTotalDuration;
            DayRealtimeSeconds = 0;
            CurrentPhase = SushiDayPhase.Preparation;
            UpdateEvents(CurrentDateTime.TimeOfDay);
            InvokeOnNormalDayStart();
        }

        /// <summary>
        /// The clock is set here only in sandbox mode. The predicate list is created before base
        /// initialization runs.
        /// </summary>
        protected override void InitializeInternal(Action initialized)
        {
            CurrentDay = 1;
            CurrentPhase = SushiDayPhase.Preparation;
            DayRealtimeSeconds = 0.0f;
            DayTimeSecondsLength = Game.Configurations.Sushi.Common.TimeData.DayTotalDuration;
            if (Singleton<GameManager>.Me.IsSandboxMode)
            {
                CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Sushi.Common.TimeData.StartHour);
            }

            predicatesForSwitchingToCleanup = new List<Func<bool>>();
            base.InitializeInternal(initialized);
        }

        /// <summary>
        /// Time does not advance in sandbox mode or while the next-day coroutine runs.
        /// </summary>
        public override void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
        {
            if (Singleton<GameManager>.Me.IsSandboxMode || (Game.CurrentSushiGameService.SushiDayFlow.DuringNextDayCoroutine))
            {
                return;
            }

            base.UpdateDayTime(timeInRealSecondsSinceLastCheck);
            // Game time advances by real seconds times the acceleration: 0.5 s at an acceleration
            // of 60 adds 30 game seconds.
            CurrentDateTime = CurrentDateTime.AddSeconds(timeInRealSecondsSinceLastCheck * TimeAcceleration);
            DayRealtimeSeconds += timeRunning ? timeInRealSecondsSinceLastCheck : 0;
            SushiDayPhase newPhase = GetDayPhaseByDayRealtimeSeconds();
            if (newPhase != CurrentPhase)
            {
                // If a predicate fails, time stops, which freezes both the clock and
                // DayRealtimeSeconds. The phase check then repeats on every update until all
                // predicates pass, and passing restarts time.
                if (newPhase == SushiDayPhase.Cleanup)
                {
                    if (CanSwitchToCleanupPhase())
                    {
                        timeRunning = true;
                        SushiDayPhase currentPhase = CurrentPhase;
                        CurrentPhase = newPhase;
                        CurrentPhaseChanged?.Invoke(currentPhase, CurrentPhase);
                    }
                    else
                    {
                        timeRunning = false;
                    }
                }
                else
                {
                    SushiDayPhase currenPhase = CurrentPhase;
                    CurrentPhase = newPhase;
                    CurrentPhaseChanged?.Invoke(currenPhase, CurrentPhase);
                }
            }

            // The check uses >=, so the day ends on the first update at or past the full day
            // length.
            if (DayRealtimeSeconds >= DayTimeSecondsLength)
            {
                Game.CurrentSushiGameService.SushiDayFlow.EndDay();
            }

            UpdateEvents(CurrentDateTime.TimeOfDay);
        }

        /// <summary>
        /// All returns true for an empty list, so with no registered predicates Cleanup is always
        /// allowed.
        /// </summary>
        private bool CanSwitchToCleanupPhase()
        {
            return predicatesForSwitchingToCleanup.All(x => x.Invoke());
        }

        /// <summary>
        /// Preparation and Cleanup can always be skipped. Regular can be skipped only when the
        /// Cleanup predicates pass, because the phase after it is Cleanup.
        /// </summary>
        public bool CanSkipCurrentPhase()
        {
            return CurrentPhase != SushiDayPhase.Regular || CanSwitchToCleanupPhase();
        }

        /// <summary>
        /// Skipping Cleanup ends the day at once, with no fade. Other phases start the fade
        /// coroutine, and only one can run at a time.
        /// </summary>
        public override void SkipToNextDayPhase()
        {
            if (CurrentPhase == SushiDayPhase.Cleanup)
            {
                Game.CurrentSushiGameService.SushiDayFlow.EndDay();
                return;
            }
            if (isDuringSkipPhaseRoutine)
            {
                return;
            }
            
            Game.Coroutines.StartCoroutine(SkipDayPhaseRoutine());
        }
        
        /// <summary>
        /// Blocks the pause menu, fades in for 0.5 s and then skips. It fades back out and releases
        /// the guard only after another 0.5 s.
        /// </summary>
        private IEnumerator SkipDayPhaseRoutine()
        {
            isDuringSkipPhaseRoutine = true;
            CS.GUI.GUIKitchen.Me.BlockPauseMenu(true);
            var phaseBeforeChange = Game.CurrentSushiGameService.SushiTime.CurrentPhase;
            CS.GUI.GUIKitchen.Me.FadeController.FadeIn(null, 0.5f);
            yield return new WaitForSeconds(0.5f);
            // 0.5 might be too short for fade - if the time period
            // already changed - skipping is unnecessary 
            // and the passage of time would skip two phases
            if (Game.CurrentSushiGameService.SushiTime.CurrentPhase == phaseBeforeChange)
            {
                SkipDayPhase();
            }
            CS.GUI.GUIKitchen.Me.FadeController.FadeOut(0.5f);
            yield return new WaitForSeconds(0.5f);
            isDuringSkipPhaseRoutine = false;
            CS.GUI.GUIKitchen.Me.BlockPauseMenu(false);
        }

        /// <summary>
        /// Moves the real seconds to the start of the next phase and advances the clock by the same
        /// gap times the acceleration. For example, with Preparation lasting 120 and 45 seconds
        /// elapsed, the gap is 75, and at an acceleration of 60 the clock moves 4500 s, which is 75
        /// minutes. The Cleanup predicates are not checked here; CanSkipCurrentPhase provides that
        /// check.
        /// </summary>
        private void SkipDayPhase()
        {
            SushiDayPhase nextDayPhase = GetNextDayPhase();
            float timeToNextPeriodBeginSeconds = GetPhaseBeginDayRealtimeSeconds(nextDayPhase);
            float timePassedForSkip = timeToNextPeriodBeginSeconds - DayRealtimeSeconds;

            DayRealtimeSeconds = timeToNextPeriodBeginSeconds;
            CurrentDateTime = CurrentDateTime.AddSeconds(timePassedForSkip * TimeAcceleration);
            
            SushiDayPhase currentPhase = CurrentPhase;
            CurrentPhase = nextDayPhase;
            CurrentPhaseChanged?.Invoke(currentPhase, CurrentPhase);
            UpdateEvents(CurrentDateTime.TimeOfDay);

            // After each skip, the stands are told to decrease the time acceleration.
            ResetTimeAcceleration();
        }

        private void ResetTimeAcceleration()
        {
            Game.KitchenServices.Stands.DecreaseTimeAcceleration(true);
        }

        /// <summary>
        /// The thresholds add up. With Preparation at 120 and Regular at 300, 119 gives
        /// Preparation, 120 gives Regular and 420 gives Cleanup. Cleanup has no upper bound here.
        /// </summary>
        private SushiDayPhase GetDayPhaseByDayRealtimeSeconds()
        {
            SushiTimeConfigurationData timeData = Game.Configurations.Sushi.Common.TimeData;
            float timeToPhaseEnd = timeData.PreparationPhaseDuration;
            if (DayRealtimeSeconds < timeToPhaseEnd)
            {
                return SushiDayPhase.Preparation;
            }

            timeToPhaseEnd += timeData.RegularPhaseDuration;
            if (DayRealtimeSeconds < timeToPhaseEnd)
            {
                return SushiDayPhase.Regular;
            }
            return SushiDayPhase.Cleanup;
        }
        
        /// <summary>
        /// Gives the real second at which each phase starts, as a running sum of the earlier phase
        /// durations.
        /// </summary>
        private float GetPhaseBeginDayRealtimeSeconds(SushiDayPhase sushiDayPhase)
        {
            SushiTimeConfigurationData timeData = Game.Configurations.Sushi.Common.TimeData;
            switch (sushiDayPhase)
            {
                case SushiDayPhase.Preparation:
                    return 0.0f;
                case SushiDayPhase.Regular:
                    return timeData.PreparationPhaseDuration;
                case SushiDayPhase.Cleanup:
                    return timeData.PreparationPhaseDuration + timeData.RegularPhaseDuration;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }
        
        /// <summary>
        /// Cleanup ends at DayTotalDuration rather than at a separate cleanup duration.
        /// </summary>
        private float GetPhaseEndDayRealtimeSeconds(SushiDayPhase sushiDayPhase)
        {
            SushiTimeConfigurationData timeData = Game.Configurations.Sushi.Common.TimeData;
            switch (sushiDayPhase)
            {
                case SushiDayPhase.Preparation:
                    return timeData.PreparationPhaseDuration;
                case SushiDayPhase.Regular:
                    return timeData.PreparationPhaseDuration + timeData.RegularPhaseDuration;
                case SushiDayPhase.Cleanup:
                    return timeData.DayTotalDuration;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Cleanup has no next phase and throws. SkipToNextDayPhase handles Cleanup before it
        /// reaches this call.
        /// </summary>
        private SushiDayPhase GetNextDayPhase()
        {
            switch (CurrentPhase)
            {
                case SushiDayPhase.Preparation:
                    return SushiDayPhase.Regular;
                case SushiDayPhase.Regular:
                    return SushiDayPhase.Cleanup;
                case SushiDayPhase.Cleanup:
                default:
                    throw new InvalidEnumArgumentException();
            }
        }
        
        /// <summary>
        /// Saves of any other type are ignored. The day is clamped to at least 1. The clock is
        /// rebuilt as StartHour plus the real seconds times the current acceleration, and the saved
        /// hour and minute are applied last so they override it.
        /// </summary>
        public override void ApplySaveData(TimeManagerSave timeManagerSave)
        {
            if(timeManagerSave is SushiTimeManagerSave sushiTimeSave)
            {
                DayRealtimeSeconds = sushiTimeSave.dayRealtimeSeconds;
                CurrentDay = Mathf.Max(1, sushiTimeSave.dayCounter);
                CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Sushi.Common.TimeData.StartHour).
                                                AddSeconds(DayRealtimeSeconds * TimeAcceleration);
                ChangeTimeLimitState(sushiTimeSave.timeLimitEnabled);
                CurrentPhase = sushiTimeSave.dayPhase;
                UpdateEvents(CurrentDateTime.TimeOfDay);
                Hour = sushiTimeSave.Hours;
                Minute = sushiTimeSave.Minutes;
            }
        }

        public void ChangeTimeLimitState(bool desiredValue)
        {
            TimeLimitEnabled = desiredValue;
        }
        
        /// <summary>
        /// Collects the real seconds and day counter from this instance. Hour, minute, time limit
        /// flag and phase are read through the game service's SushiTime.
        /// </summary>
        protected override TimeManagerSave CreateSaveInstance()
        {
            return new SushiTimeManagerSave()
            {
                dayRealtimeSeconds = DayRealtimeSeconds,
                dayCounter = CurrentDay,
                Hours = Game.CurrentSushiGameService.SushiTime.Hour,
                Minutes = Game.CurrentSushiGameService.SushiTime.Minute,
                timeLimitEnabled = Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled,
                dayPhase = Game.CurrentSushiGameService.SushiTime.CurrentPhase
            };
        }

        public delegate void DayPhaseChangedHandler(SushiDayPhase previous, SushiDayPhase current);

        /// <summary>
        /// Adds the day's real seconds, day counter, phase and time limit flag to the base time
        /// save.
        /// </summary>
        [Serializable]
        private class SushiTimeManagerSave : TimeManagerSave
        {
            public float dayRealtimeSeconds;
            public int dayCounter;
            public SushiDayPhase dayPhase;
            public bool timeLimitEnabled;
        }
    }
}
