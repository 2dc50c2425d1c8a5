/*
 * Base result panel that forwards a result set's results to its PizzaOrderResultSet and lets
 * subclasses replace the displayed star score.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    public class OrderResultPanelSimple : UIBehaviour
    {
        [SerializeField]
        protected PizzaOrderResultSet resultInfo;

        public PizzaOrderResultSet ResultInfo => resultInfo;

        public virtual void SetData(PizzaOrderResultSet.ResultSetUIData resultsData)
        {
            resultInfo.SetData(resultsData.Results);
        }

        /// <summary>
        /// Subclasses call this after SetData to replace the score with a value of their own, such
        /// as an average or the header's stars.
        /// </summary>
        protected void SetResultStarScore(int score)
        {
            resultInfo.OverrideScore(score);
        }
    }
}
