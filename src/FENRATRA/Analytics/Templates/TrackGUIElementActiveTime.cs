/*
 * Measures how long a UI element stays visible, excluding time the application is out of focus,
 * and reports that time when the element is hidden. Showing resets the accumulated time and
 * records a timestamp. Losing focus adds the elapsed span to reservedTime, and regaining focus
 * restarts the timestamp. Hiding stops tracking and sends the element name with the total seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENRATRA.Analytics.Templates
{
    public class TrackGUIElementActiveTime : GUIElementTracker
    {
        const string TIME_KEY = "timeInWindow";

        private float timeStamp;
        private float reservedTime;
        private bool isTracking;


        protected override string ELEMENT_KEY => "window";

        private void OnApplicationFocus(bool hasFocus)
        {
            // Focus changes while the element is hidden must not touch the counters, or the next
            // report would include them.
            if (!isTracking)
            {
                return;
            }

            if(!hasFocus)
            {
                // Example: the element is shown at 10 s, focus is lost at 25 s, regained at 40 s,
                // and the element is hidden at 50 s. Then reservedTime is 15 and timeStamp is 40,
                // so the report is 50 - 40 + 15 = 25 seconds.
                reservedTime += Time.unscaledTime - timeStamp;
            }
            else
            {
                timeStamp = Time.unscaledTime;
            }
        }

        protected override void HandleWindowVisibilityChange(object[] parameters)
        {
            if(!HasParams(parameters))
            {
                return;
            }

            object isVisible = parameters[0];
            // First parameters that are not bool are ignored and leave tracking unchanged.
            if(isVisible is bool)
            {
                bool visible = (bool)isVisible;
                if (visible)
                {
                    isTracking = true;
                    reservedTime = 0;
                    timeStamp = Time.unscaledTime;
                }
                else
                {
                    isTracking = false;
                    this.Send();
                }
            }


        }

        public override Dictionary<string, object> ConvertData()
        {
            // Computed when called. Since Send runs right after tracking stops, the current
            // unscaled time is the hide time.
            return new Dictionary<string, object>()
            {
                { ELEMENT_KEY, elementName },
                { TIME_KEY, Time.unscaledTime - timeStamp + reservedTime}
            };
        }
    }
}
