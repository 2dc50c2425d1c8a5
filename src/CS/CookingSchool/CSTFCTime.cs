/*
 * A condition that turns true once timeToTrue seconds of unscaled time have passed since its first
 * Check.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTFCTime : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        public float timeToTrue = 60f;

        private float enabledTime = float.MaxValue;

        private bool started;

        private void OnEnable()
        {
            enabledTime = Time.unscaledTime;
        }

        public bool Check()
        {
            // The first Check restarts the clock from now and fails. Later calls measure against
            // that start, unaffected by the time scale.
            if (!started)
            {
                started = true;
                enabledTime = Time.unscaledTime;
                return false;
            }
            return Time.unscaledTime >= enabledTime + timeToTrue;
        }
    }
}
