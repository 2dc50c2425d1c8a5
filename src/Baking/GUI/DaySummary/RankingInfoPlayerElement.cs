/*
 * Extends the ranking row for the player with a rank-change indicator fed from previous and
 * current positions.
 */
namespace Baking.GUI.DaySummary
{
    public class RankingInfoPlayerElement : RankingInfoElement
    {
        [UnityEngine.SerializeField]
        private RankChangeInfo rankChange;

        /// <summary>
        /// The change is current minus previous, so moving from 7 to 4 passes -3, shown in the
        /// highlight color.
        /// </summary>
        public void SetData(int previousRanking, int currentRanking, string participant, int points)
        {
            SetData(currentRanking, participant, points);
            rankChange.SetData(currentRanking - previousRanking);
        }
    }
}
