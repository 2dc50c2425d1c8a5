/*
 * Shows one star sprite per score by mapping each integer to the failed, bronze, silver or gold
 * icon of the assigned set; any other value clears the sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class PizzaScoreUI : UIBehaviour
    {
        [SerializeField] private Image[] stars;
        [SerializeField] private PizzaScoreStarsSet starIcons;

        public void SetData(int[] scores)
        {
            // A length mismatch is only logged, and the loop still covers the shorter length, so
            // with 3 stars and 2 scores the third star keeps its old sprite.
            if (scores.Length != stars.Length)
            {
                Debug.LogError("UI has different settings than data sent");
            }

            for (int i = 0; i < stars.Length && i < scores.Length; i++)
            {
                switch (scores[i])
                {
                    case (int) GradeClassification.Failed:
                        stars[i].sprite = starIcons.failed;
                        break;
                    case (int) GradeClassification.Bronze:
                        stars[i].sprite = starIcons.bronze;
                        break;
                    case (int) GradeClassification.Silver:
                        stars[i].sprite = starIcons.silver;
                        break;
                    case (int) GradeClassification.Gold:
                        stars[i].sprite = starIcons.gold;
                        break;
                    default:
                        stars[i].sprite = null;
                        break;
                }
            }
        }
    }
}
