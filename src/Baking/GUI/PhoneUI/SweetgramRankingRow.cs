/*
 * Displays one ranking entry: place number, name and points. SetData also toggles the player
 * highlight and colours: white text for the player's own row, otherwise the phone's highlight
 * colour for number and points and its normal colour for the name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Baking.GUI.PhoneUI
{
    public class SweetgramRankingRow : MonoBehaviour
    {
        [SerializeField] private GameObject playerHighlight;
        [SerializeField] private Text rankingNumber;
        [SerializeField] private TextMeshProUGUI participantName;
        [SerializeField] private Text participantPoints;

        public void SetData(int ranking, string participant, int points, bool isPlayer)
        {
            rankingNumber.text = ranking.ToString();
            participantName.text = participant;
            playerHighlight.SetActive(isPlayer);
            participantPoints.text = points.ToString();

            rankingNumber.color = isPlayer ? Color.white : PhoneController.Me.PhoneColors.highlightColor;
            participantName.color = isPlayer ? Color.white : PhoneController.Me.PhoneColors.normalColor;
            participantPoints.color = isPlayer ? Color.white : PhoneController.Me.PhoneColors.highlightColor;
        }

        public void UpdateData(int ranking, int points)
        {
            // Changes only the place and point texts; name, highlight and colours keep what the
            // last SetData set.
            rankingNumber.text = ranking.ToString();
            participantPoints.text = points.ToString();
        }
    }
}
