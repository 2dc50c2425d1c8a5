/*
 * Day timing settings: a start hour, a time acceleration factor and three phase durations whose
 * sum gives the whole day.
 */
using System;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiTimeConfigurationData
    {
        /// <summary>
        /// These two are public as well as serialized, so unlike the durations they can be written
        /// directly.
        /// </summary>
        [SerializeField] public float startHour = 12.0f;
        [SerializeField] public float timeAcceleration = 20.0f;
        [SerializeField] private float preparationPhaseDuration;
        [SerializeField] private float regularPhaseDuration;
        [SerializeField] private float cleanupPhaseDuration;

        public float StartHour => startHour;
        public float TimeAcceleration => timeAcceleration;
        public float PreparationPhaseDuration => preparationPhaseDuration;
        public float RegularPhaseDuration => regularPhaseDuration;
        public float CleanupPhaseDuration => cleanupPhaseDuration;
        /// <summary>
        /// Example: durations of 60, 480 and 60 give 600, in the same unit as the fields.
        /// </summary>
        public float DayTotalDuration => preparationPhaseDuration + regularPhaseDuration + cleanupPhaseDuration;
    }
}
