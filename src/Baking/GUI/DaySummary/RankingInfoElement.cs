/*
 * Writes one ranking row as plain text (rank number, participant name and points) with no
 * formatting or checks on the values.
 */
using UnityEngine;
using TMPro;

namespace Baking.GUI.DaySummary
{
    public class RankingInfoElement : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI rankingNumber;
        [SerializeField]
        private TextMeshProUGUI participantName;
        [SerializeField]
        private TextMeshProUGUI participantPoints;

        public void SetData(int ranking, string participant, int points)
        {
            rankingNumber.text = ranking.ToString();
            participantName.text = participant;
            participantPoints.text = points.ToString();
        }
    }
}
