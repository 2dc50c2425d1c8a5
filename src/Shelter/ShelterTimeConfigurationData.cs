/*
 * Holds day-cycle timing settings read through getters: the starting hour, time acceleration, the
 * lengths in seconds of the first day, later days and cleanup, and when and how often end-of-day
 * notifications appear.
 */
using System;
using UnityEngine;

namespace Shelter
{
   [Serializable]
   public class ShelterTimeConfigurationData
   {
      public float StartHour => startHour;
      public float TimeAcceleration => timeAcceleration;
      public float FirstDayTimeSecondsLength => firstDayTimeSecondsLength;
      public float DayTimeSecondsLength => dayTimeSecondsLength;
      public float CleanupTimeSecondsLength => cleanupTimeSecondsLength;
      public float EndOfDayNotificationTime => endOfDayNotificationTime;
      public float EndOfDayNotificationInterval => endOfDayNotificationInterval;

      [SerializeField]
      public float startHour = 12;

      [SerializeField]
      public float timeAcceleration = 20;

      /// <summary>
      /// The defaults are 1200 seconds for the first day, 1800 for later days and 300 for cleanup.
      /// </summary>
      [SerializeField]
      public float firstDayTimeSecondsLength = 20 * 60;

      [SerializeField]
      public float dayTimeSecondsLength = 30 * 60;

      [SerializeField]
      public float cleanupTimeSecondsLength = 5 * 60;
      
      /// <summary>
      /// The default first notification at 1080 seconds, repeated every 60 seconds, falls inside
      /// both the 1200-second first day and the 1800-second later days.
      /// </summary>
      [Header("End of day notification")]
      [Tooltip("How many seconds after start of day notifications will start")]
      [SerializeField]
      private float endOfDayNotificationTime = 18 * 60;
      [Tooltip("How many seconds should pass between notifications")]
      [SerializeField]
      private float endOfDayNotificationInterval = 1 * 60;
   }
}
