/*
 * Keeps the pizza day clock as two values: real seconds since day start, and a displayed DateTime
 * that starts at noon and runs 20 times faster. During PizzaTime, UpdateDayTime advances both and
 * asks the day flow for the next phase once the configured pizza-phase length is reached. In
 * PizzaOverTime only the displayed time advances, until no orders remain, and in other phases
 * neither advances. Save data holds elapsed seconds, the day counter and the day flow's phase, and
 * loading rebuilds the displayed time from the elapsed seconds. Sandbox mode skips updates
 * entirely.
 */
using System;
using UnityEngine;

namespace Pizza
{
    public class PizzaTimeManager : DateTimeTimeManager
    {
        [Serializable]
        public class PizzaTimeManagerSaveData : TimeManager.TimeManagerSave
        {
            public float elapsedTime;
            public PizzaDayPhase phase;
            public int dayCounter;
        }

        /// <summary>
        /// One real second moves the displayed clock 20 seconds; example: 180 real seconds of
        /// PizzaTime show 12:00 plus 3600 s, which is 13:00.
        /// </summary>
        private const float TIME_ACCELERATION = 20f;

        public int CurrentDay { get; private set; }

        private float elapsedTimeSinceDayStart = 0f;
        private float pizzaDayTime;

        /// <summary>
        /// Reaches zero or slightly below on the frame PizzaTime ends, then stays there because
        /// elapsed time grows only during PizzaTime.
        /// </summary>
        public float SecondsTillEndOfPizzaPhase => pizzaDayTime - elapsedTimeSinceDayStart;

        public override void PrepareNextDay()
        {
            base.PrepareNextDay();
            elapsedTimeSinceDayStart = 0f;
            CurrentDateTime = StartOfDay();
            // Starts from 0 set in InitializeInternal, so the first PrepareNextDay gives day 1.
            CurrentDay++;
        }

        private DateTime StartOfDay()
        {
            // Built from the current system date, so only the time of day carries meaning.
            return DateTime.Today.AddHours(12d); //Noon
        }

        protected override void InitializeInternal(Action initialized)
        {
            pizzaDayTime = Game.Configurations.Pizza.Constants.PizzaTimeDayPhaseTimeInSeconds;
            CurrentDay = 0;
            CurrentDateTime = StartOfDay();
            elapsedTimeSinceDayStart = 0f;
            initialized?.Invoke();
        }

        public override void ApplySaveData(TimeManager.TimeManagerSave timeManagerSave)
        {
            if (timeManagerSave is PizzaTimeManagerSaveData pizzaTimeManagerSaveData)
            {
                elapsedTimeSinceDayStart = pizzaTimeManagerSaveData.elapsedTime;
                CurrentDay = pizzaTimeManagerSaveData.dayCounter;
                // Rebuilt from elapsed seconds only, so time shown after overtime advanced is not
                // restored; the clock resumes at noon plus elapsed times 20.
                CurrentDateTime = StartOfDay().AddSeconds(elapsedTimeSinceDayStart * TIME_ACCELERATION);
                UpdateEvents(CurrentDateTime.TimeOfDay);
                Game.CurrentPizzaGameService.PizzaDayFlow?.ApplySavePhase(pizzaTimeManagerSaveData.phase);
            }
        }

        protected override TimeManager.TimeManagerSave CreateSaveInstance()
        {
            return new PizzaTimeManagerSaveData()
            {
                elapsedTime = this.elapsedTimeSinceDayStart,
                dayCounter = this.CurrentDay,
                phase= Game.CurrentPizzaGameService.PizzaDayFlow?.Phase ?? PizzaDayPhase.PizzaTime
            };
        }

        public void ResetDayTo0()
        {
            CurrentDay = 0;
        }

        public override void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
        {
            // Returns before the base update as well, so nothing advances in sandbox mode.
            if (GameManager.Me.IsSandboxMode) return;
            base.UpdateDayTime(timeInRealSecondsSinceLastCheck);
            switch (Game.CurrentPizzaGameService.PizzaDayFlow?.Phase ?? PizzaDayPhase.PizzaTime)
            {
                case PizzaDayPhase.PizzaTime:
                    CurrentDateTime = CurrentDateTime.AddSeconds(timeInRealSecondsSinceLastCheck * TIME_ACCELERATION);
                    elapsedTimeSinceDayStart += timeInRealSecondsSinceLastCheck;
                    // Checked each frame; elapsed time stops growing once the phase leaves
                    // PizzaTime, so this fires once per day.
                    if (elapsedTimeSinceDayStart >= pizzaDayTime)
                    {
                        SkipToNextDayPhase();
                    }
                    break;
                case PizzaDayPhase.PizzaOverTime:
                    if (Game.CurrentPizzaGameService.OrdersManager.CurrentOrders.Count == 0)
                    {
                        SkipToNextDayPhase();
                    }
                    else
                    {
                        CurrentDateTime = CurrentDateTime.AddSeconds(timeInRealSecondsSinceLastCheck * TIME_ACCELERATION);
                    }
                    break;
            }
            // Runs in every phase, including FreeTime where the time is unchanged.
            UpdateEvents(CurrentDateTime.TimeOfDay);
        }

        public override void SkipToNextDayPhase()
        {
            // Phase changes belong to the day flow; with no pizza day flow this does nothing.
            Game.CurrentPizzaGameService.PizzaDayFlow?.NextPhase();
        }
    }
}
