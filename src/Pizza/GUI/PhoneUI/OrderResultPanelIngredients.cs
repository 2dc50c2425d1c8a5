/*
 * Result panel for an ingredient group. The first result set is a summary header that shows its
 * own stars, and the remaining sets become the collapsible rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    public class OrderResultPanelIngredients : OrderResultPanelMulti
    {
        [SerializeField] private GameObject expandShadow;

        public override void SetData(List<PizzaOrderResultSet.ResultSetUIData> productsResults)
        {
            ExpandContent(false);
            
            // First throws on an empty list, so at least the header entry is required.
            var header = productsResults.First();
            
            base.SetData(header);
            
            // Unlike the base class, this uses the header's own stars instead of an average over
            // all entries.
            SetResultStarScore(header.Stars);

            var expandableElements = productsResults.Skip(1).ToList();
            UpdateElements(expandableElements);
        }
        
        /// <summary>
        /// The shadow is visible only while the rows are expanded.
        /// </summary>
        protected override void OnContentExpanded(bool active)
        {
            expandShadow.SetActive(active);
        }
    }
}
