/*
 * Tracks real seconds since the day started against the configured day and cleanup lengths. It
 * advances the displayed clock by the acceleration factor and asks ShelterDayFlowManager to change
 * phase when each limit is crossed. It also plays end-of-day warning sounds, getting louder, at
 * precomputed times. The clock is frozen in sandbox mode and while the next-day coroutine runs.
 * Elapsed time, day number and phase are saved through the nested save class.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Shelter
{
	public class ShelterTimeManager : DateTimeTimeManager
	{
		/// <summary>
		/// These times are built once in InitializeInternal from the standard day length.
		/// </summary>
		List<float> endOfDayNotificationTimes = new List<float>();
        private float elapsedTimeSinceDayStart;
        private float dayTimeSecondsLength;
        public int CurrentDay { get; set; }
        public float DayRealtimeSeconds => elapsedTimeSinceDayStart;
        public TimeSpan TimeUntilEndOfDay
        {
            get
            {
                // Remaining time is day plus cleanup minus elapsed. For example, 600 + 60 - 630
                // gives 30 seconds, and the result is zero once elapsed passes 660.
                if((dayTimeSecondsLength + cleanupTimeSecondsLength - elapsedTimeSinceDayStart) <= 0)
                {
                    return TimeSpan.Zero;
                }
                return TimeSpan.FromSeconds(dayTimeSecondsLength + cleanupTimeSecondsLength - elapsedTimeSinceDayStart);
            }
        }

        private float timeAcceleration => Game.Configurations.Shelter.Common.TimeData.TimeAcceleration;
        private float cleanupTimeSecondsLength => Game.Configurations.Shelter.Common.TimeData.CleanupTimeSecondsLength;
        private float endOfDayNotificationTime => Game.Configurations.Shelter.Common.TimeData.EndOfDayNotificationTime;
        private float endOfDayNotificationInterval => Game.Configurations.Shelter.Common.TimeData.EndOfDayNotificationInterval;

        public override void PrepareNextDay()
        {
            base.PrepareNextDay();

            // The day-five tutorial mode uses FirstDayTimeSecondsLength instead of the standard
            // length.
            if (Game.CurrentShelterGameService.Tutorial.DayFiveController.Mode == Tutorial.DayFiveMode.Day5)
            {
                dayTimeSecondsLength = Game.Configurations.Shelter.Common.TimeData.FirstDayTimeSecondsLength;
            }
            else
            {
                dayTimeSecondsLength = Game.Configurations.Shelter.Common.TimeData.DayTimeSecondsLength;
            }

            elapsedTimeSinceDayStart = 0f;
            CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Shelter.Common.TimeData.StartHour);
            UpdateEvents(CurrentDateTime.TimeOfDay);

            InvokeOnNormalDayStart();
        }

        protected override void InitializeInternal(Action initialized)
        {
            CurrentDay = 1;
            dayTimeSecondsLength = Game.Configurations.Shelter.Common.TimeData.DayTimeSecondsLength;

            endOfDayNotificationTimes.Clear();
            // For example, a start of 400, an interval of 50 and a day of 600 give 400, 450, 500
            // and 550, with 600 excluded.
            for (float t = endOfDayNotificationTime; t < dayTimeSecondsLength; t += endOfDayNotificationInterval)
            {
	            endOfDayNotificationTimes.Add(t);
            }

            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Shelter.Common.TimeData.StartHour);
            }

            base.InitializeInternal(initialized);
        }

        public override void UpdateDayTime(float timeInRealSecondsSinceLastCheck)
        {
            // Returning before the base update keeps both the clock and the elapsed time frozen.
            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode || Game.CurrentShelterGameService.ShelterDayFlowManager.DuringNextDayCoroutine)
            {
                return;
            }

            base.UpdateDayTime(timeInRealSecondsSinceLastCheck);
            // The game clock runs timeAcceleration times faster, while elapsed time stays in real
            // seconds.
            CurrentDateTime = CurrentDateTime.AddSeconds(timeInRealSecondsSinceLastCheck * timeAcceleration);

            var prevElapsedTime = elapsedTimeSinceDayStart;
            elapsedTimeSinceDayStart += timeInRealSecondsSinceLastCheck;

            if (Game.CurrentShelterGameService?.Tutorial?.IsActive != true)
            {
	            CheckEndOfDayNotification(prevElapsedTime);
            }

            // With a day of 600 and cleanup of 60, Regular moves to cleanup at 600 and cleanup
            // ends the day at 660.
            if (Game.CurrentShelterGameService.ShelterDayFlowManager.CurrentPhase == ShelterDayPhase.Regular && elapsedTimeSinceDayStart >= dayTimeSecondsLength ||
                Game.CurrentShelterGameService.ShelterDayFlowManager.CurrentPhase == ShelterDayPhase.RegularCleanup && elapsedTimeSinceDayStart >= dayTimeSecondsLength + cleanupTimeSecondsLength)
            {
                SkipToNextDayPhase();
            }

            UpdateEvents(CurrentDateTime.TimeOfDay);
        }

        public override void SkipToNextDayPhase()
        {
            // During the tutorial no phase change happens, so this is called on every update once
            // a limit has passed.
            if(!Game.CurrentShelterGameService.Tutorial.IsActive)
            {
                Game.CurrentShelterGameService.ShelterDayFlowManager.NextDayPhase();
            }
        }

        public override void ApplySaveData(TimeManager.TimeManagerSave timeManagerSave)
		{
			ShelterTimeManagerSave shelterTimeManagerSave = timeManagerSave as ShelterTimeManagerSave;
            if (shelterTimeManagerSave != null)
            {
                elapsedTimeSinceDayStart = shelterTimeManagerSave.elapsedTimeSinceDayStart;
                // The loaded day number is never below 1.
                CurrentDay = Mathf.Max(1, shelterTimeManagerSave.dayCounter);
                // The clock is rebuilt from elapsed time times acceleration, and the saved hour
                // and minute then overwrite Hour and Minute.
                CurrentDateTime = DateTime.Today.AddHours(Game.Configurations.Shelter.Common.TimeData.StartHour).AddSeconds(elapsedTimeSinceDayStart * timeAcceleration);
                Game.CurrentShelterGameService.ShelterDayFlowManager.ApplySaveData(shelterTimeManagerSave.dayPhase);
                UpdateEvents(CurrentDateTime.TimeOfDay);
                Hour = shelterTimeManagerSave.Hours;
                Minute = shelterTimeManagerSave.Minutes;
            }
        }

		protected override TimeManagerSave CreateSaveInstance()
        {
            return new ShelterTimeManagerSave()
            {
                elapsedTimeSinceDayStart = elapsedTimeSinceDayStart,
                dayCounter = CurrentDay,
                dayPhase = Game.CurrentShelterGameService.ShelterDayFlowManager.CurrentPhase,
                Hours = Game.CurrentShelterGameService.ShelterTimeManager.Hour,
                Minutes = Game.CurrentShelterGameService.ShelterTimeManager.Minute
            };
        }

		/// <summary>
		/// Check if current time in the day should trigger some end-of-day notification
		/// </summary>
		void CheckEndOfDayNotification(float prevElapsedTime)
		{
			if (Game.CurrentShelterGameService.ShelterDayFlowManager.CurrentPhase != ShelterDayPhase.Regular)
				return;

			// Time elapsed since day start will be caught by this loop, if it's hit between some of the notification times
			for (int i = 0; i < endOfDayNotificationTimes.Count; i++)
			{
				float t = endOfDayNotificationTimes[i];
				// Only a threshold crossed between the previous and current update triggers a
				// warning. The break limits it to one warning per update, even if a long step
				// crosses several thresholds.
				if (prevElapsedTime < t && elapsedTimeSinceDayStart >= t)
				{
					NotifyEndOfDayIncoming(i, endOfDayNotificationTimes.Count);
					break;
				}
			}
		}

		void NotifyEndOfDayIncoming(int notificationId, int notificationCount)
		{
			// Notification volume builds up with time to readiness
			var vol = Mathf.Lerp(0.2f, 1.0f, notificationId / (notificationCount - 1.0f));

			DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("Shelter_Caravan_Near", Player.Me.transform, vol);
        }

		/// <summary>
		/// Adds elapsed time, the day counter and the day phase to the base time save.
		/// </summary>
		[Serializable]
		class ShelterTimeManagerSave : TimeManagerSave
		{
			public float elapsedTimeSinceDayStart;
			public int dayCounter;
			public ShelterDayPhase dayPhase;
		}
	}
}
