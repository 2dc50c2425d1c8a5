/*
 * Single row inside an expandable result panel; it shows one result set, the ingredient's name and
 * an optional separator line.
 */
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    public class OrderResultPanelInner : OrderResultPanelSimple
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI productNameLabel;
        
        [SerializeField]
        private GameObject Separator;

        public override void SetData(PizzaOrderResultSet.ResultSetUIData resultSetData)
        {
            base.SetData(resultSetData);

            // A star value of -1 is pushed into the score display explicitly, after the base has
            // set the results.
            if(resultSetData.Stars == -1)
            {
                resultInfo.OverrideScore(-1);
            }

            productNameLabel.text = resultSetData.IngredientLocID;
        }

        public void ShowSeparator(bool state)
        {
            // The owning list calls this to hide the separator under the last row.
            Separator?.SetActive(state);
        }
    }
}
