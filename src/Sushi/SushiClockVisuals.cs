/*
 * Turns the clock's hand transforms to match the current game time of day. Each frame it builds
 * the hour, minute and second from the time service and redoes the angles only when that value
 * changed since the last update. Each hand gets its angle plus a neutral offset, applied only on
 * the axes selected by rotationMask.
 */
using System;
using UnityEngine;

namespace Sushi
{
    public class SushiClockVisuals : MonoBehaviour
    {
        [SerializeField]
        private Transform hourHand;

        [SerializeField]
        private Transform minuteHand;

        [SerializeField]
        private Transform secondHand;

        /// <summary>
        /// Each component scales the hand angle on that axis, so a mask of (0, 0, 1) turns the
        /// hands only around Z.
        /// </summary>
        [SerializeField]
        private Vector3 rotationMask;

        [SerializeField] private float hourHandNeutralRotationAngle;

        [SerializeField] private float minuteHandNeutralRotationAngle;

        [SerializeField] private float secondHandNeutralRotationAngle;

        private TimeSpan currentTimeSpan;

        protected virtual void Update()
        {
            UpdateCurrentTime();
        }

        private void UpdateCurrentTime()
        {
            ITimeService currentTime = Game.CurrentGameService.Time;
            var timeSpan = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);

            // Skips the work when the time has not changed since the last update.
            if (currentTimeSpan.Ticks == timeSpan.Ticks)
            {
                return;
            }

            // Each angle uses the whole time of day, not just its own field, so hands move
            // smoothly; at 1:30:15 the second hand gets 32490°, which wraps to 90°, the minute
            // hand gets 541.5°, which wraps to 181.5°, and the hour hand gets 45.125°.
            float degreesOnSeconds = (float)timeSpan.TotalSeconds / 60 * 360;
            float degreesOnMinutes = (float)timeSpan.TotalMinutes / 60 * 360;
            float degreesOnHours = (float)timeSpan.TotalHours / 12 * 360;

            // Any hand left unassigned is skipped, so a clock may have fewer than three hands.
            if (secondHand != null)
            {
                secondHand.localEulerAngles = Vector3.Scale(rotationMask,
                    Vector3.one * (degreesOnSeconds + secondHandNeutralRotationAngle));
            }

            if (minuteHand != null)
            {
                minuteHand.localEulerAngles = Vector3.Scale(rotationMask,
                    Vector3.one * (degreesOnMinutes + minuteHandNeutralRotationAngle));
            }

            if (hourHand != null)
            {
                hourHand.localEulerAngles = Vector3.Scale(rotationMask,
                    Vector3.one * (degreesOnHours + hourHandNeutralRotationAngle));
            }

            currentTimeSpan = timeSpan;
        }
    }
}
