/*
 * Serializable settings for one rival bakery: a display name, a chance to lose instead of earn,
 * and ranges for start points and weekly earnings and losses. Each Vector2 holds a range as X and
 * Y, with the properties exposing the serialized fields for reading and writing.
 */
using UnityEngine;

namespace Configuration
{
    [System.Serializable]
    public class RivalBakeryData
    {
        public string ShowingName
        {
            get { return showingName; }
            set { showingName = value; }
        }
        public Vector2 StartPoints
        {
            get { return startPoints; }
            set { startPoints = value; }
        }
        public float ChanceToLossInsteadOfEarn
        {
            get { return chanceToLossInsteadOfEarn; }
            set { chanceToLossInsteadOfEarn = value; }
        }
        public Vector2 WeeklyEarnCount
        {
            get { return weeklyEarnCount; }
            set { weeklyEarnCount = value; }
        }
        public Vector2 WeeklyLossCount
        {
            get { return weeklyLossCount; }
            set { weeklyLossCount = value; }
        }

        [SerializeField, Header("Main")]
        private string showingName;
        [SerializeField, Tooltip("Random value between X and Y")]
        private Vector2 startPoints = new Vector2(0, 100);

        /// <summary>
        /// Stored as a percentage, so the default of 25 means one week in four on a 0 to 100 scale.
        /// </summary>
        [SerializeField, Header("Flow"), Tooltip("Chance is procentage")]
        private float chanceToLossInsteadOfEarn = 25;
        /// <summary>
        /// Default range 20 to 60; the loss range below uses the same default.
        /// </summary>
        [SerializeField, Tooltip("Random value between X and Y")]
        private Vector2 weeklyEarnCount = new Vector2(20, 60);
        [SerializeField, Tooltip("Random value between X and Y")]
        private Vector2 weeklyLossCount = new Vector2(20, 60);
    }
}
