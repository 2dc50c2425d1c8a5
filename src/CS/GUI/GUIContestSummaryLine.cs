/*
 * Fills one ranking row. Places below 4 show a trophy tinted by place instead of a number; other
 * places show the number followed by a dot. The score is shown with one decimal. Only the player's
 * row gets a coloured score: good in the top three, normal at fourth, bad below that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIContestSummaryLine : MonoBehaviour
    {
        public enum TextColor
        {
            Bad,
            Normal,
            Good
        }

        /// <summary>
        /// Keyed only by places 1 to 3. SetData looks up any place below 4 here, so a place of 0 or
        /// less would throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<int, Color> trophyColors = new Dictionary<int, Color>()
        { { 1, new Color(0.867f, 0.749f, 0.141f) }, { 2, new Color(0.659f, 0.659f, 0.659f) }, { 3, new Color(0.8f, 0.376f, 0.141f) } };

        private static Dictionary<TextColor, Color> textColors = new Dictionary<TextColor, Color>()
        { { TextColor.Bad, new Color(0.866f, 0.4f, 0.1412f) }, { TextColor.Normal, new Color(0.769f, 0.769f, 0.769f) }, { TextColor.Good, new Color(0.145f, 0.616f, 0.227f) } };

        [SerializeField] private Image imgTrophy;
        [SerializeField] private AutoLocalizedText txtPlaceValue;
        [SerializeField] private AutoLocalizedText txtRestaurantName;
        [SerializeField] private AutoLocalizedText txtScoreValue;

        public void SetData(int place, string restaurantNameId, float score, bool isPlayer = false)
        {
            if(place < 4)
            {
                imgTrophy.gameObject.SetActive(true);
                txtPlaceValue.gameObject.SetActive(false);

                // Trophy colours: 1 is gold, 2 is silver, 3 is bronze.
                imgTrophy.color = trophyColors[place];
            }
            else
            {
                imgTrophy.gameObject.SetActive(false);
                txtPlaceValue.gameObject.SetActive(true);

                txtPlaceValue.text = place + ".";
            }


            txtRestaurantName.text = restaurantNameId;
            // F1 rounds to one decimal, e.g. 12.345 shows as 12.3, using the current culture's
            // separator.
            txtScoreValue.text = score.ToString("F1");

            // Rival rows leave the score colour as it is in the prefab.
            if(isPlayer)
            {
                if(place < 4)
                    txtScoreValue.color = textColors[TextColor.Good];
                else if(place > 4)
                    txtScoreValue.color = textColors[TextColor.Bad];
                else
                    txtScoreValue.color = textColors[TextColor.Normal];
            }
        }
    }
}
