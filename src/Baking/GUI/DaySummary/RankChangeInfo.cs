/*
 * Shows how far a ranking moved: a flat line when unchanged, otherwise an arrow plus the size of
 * the move, tinted highlight for a negative change and error for a positive one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Baking.GUI.DaySummary
{
    public class RankChangeInfo : MonoBehaviour
    {
        [SerializeField]
        private Image line;
        [SerializeField]
        private Image arrow;
        [SerializeField]
        private TextMeshProUGUI changeValue;
        [SerializeField]
        private GUIStylesheet colors;

        public void SetData(int rankChange)
        {
            line.gameObject.SetActive(rankChange == 0);
            arrow.gameObject.SetActive(rankChange != 0);
            changeValue.gameObject.SetActive(rankChange != 0);
            changeValue.text = Mathf.Abs(rankChange).ToString();
            // A negative change means a smaller rank number: 5 to 3 gives -2, so the arrow stays
            // unrotated and the text reads 2. A positive change flips the arrow 180 degrees about
            // X.
            arrow.transform.eulerAngles = new Vector3(rankChange < 0 ? 0 : 180, 0, 0);
            arrow.color = rankChange < 0 ? colors.highlightColor : colors.errorColor;
            changeValue.color = rankChange < 0 ? colors.highlightColor : colors.errorColor;
        }
    }
}
