/*
 * Reminder that its task ticks; it shows an intercom message every interval seconds and alternates
 * with a second communicate when that one has a string ID.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CookSchoolTaskReminder : MonoBehaviour, ITickingWithDelta
    {
        [SerializeField] private IntercomCommunicate communicate;
        [SerializeField] private IntercomCommunicate another;
        public IntercomCommunicate Communicate => communicate;

        public float interval = 7f;
        /// <summary>
        /// Starting at -5 delays the first reminder: with an interval of 7 it fires after 12
        /// seconds, then every 7.
        /// </summary>
        private float timePassed = -5f;

        private void Awake()
        {
            communicate.priority = -127;
            another.priority = -127;
        }

        public void Tick(float dt)
        {
            timePassed += dt;
            if (timePassed >= interval)
            {
                timePassed -= interval;
                Remind();
            }
        }

        private bool normalCommunicate = true;

        public void Remind()
        {
            communicate.priority = -127;
            another.priority = -127;
            // On alternate calls the second communicate is shown only if its stringId is
            // non-empty; otherwise the main one repeats.
            GUI.GUIKitchen.Me.intercom.ShowCommunicate(!normalCommunicate && another.stringId.Length > 0 ? another : communicate);
            normalCommunicate = !normalCommunicate;
        }
    }
}
