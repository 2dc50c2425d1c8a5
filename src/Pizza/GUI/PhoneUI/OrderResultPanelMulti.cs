/*
 * Expandable result panel: a header shows the first result set with an averaged star score, and a
 * list below shows one inner row per result set. SetData collapses the list first and then fills
 * the header and the rows, so every refresh starts closed. The expand button toggles the list,
 * mirrors the arrow and calls OnContentExpanded, which subclasses override for extra visuals.
 * Subclasses can also override SetData and UpdateElements to pick a different header score or a
 * different set of rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
    public class OrderResultPanelMulti : OrderResultPanelSimple
    {
        [Serializable]
        private class OrdersResultList :
            UIContentPanel<OrderResultPanelMulti, OrderResultPanelInner, PizzaOrderResultSet.ResultSetUIData>
        {
            /// <summary>
            /// Turns every separator on, then turns the last one off, so separators appear only
            /// between rows; with no rows, nothing happens.
            /// </summary>
            public void HandleSeparators()
            {
                foreach (OrderResultPanelInner panel in spawnedObjects)
                {
                    panel.ShowSeparator(true);
                }

                spawnedObjects.LastOrDefault()?.ShowSeparator(false);
            }

            protected override void SetData(OrderResultPanelInner uiElement,
                PizzaOrderResultSet.ResultSetUIData dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }
        
        [SerializeField]
        private OrdersResultList resultsList;
        [SerializeField]
        private Button expandButton;
        [SerializeField]
        private RectTransform expandArrow;
        [SerializeField]
        private RectTransform content;
        private bool expanded;

        public virtual void SetData(List<PizzaOrderResultSet.ResultSetUIData> productsResults)
        {
            ExpandContent(false);
            
            // Indexing throws on an empty list, so at least one result set is required.
            var header = productsResults[0];
            
            base.SetData(header);
            
            // The header score is the average over all sets, including the header entry itself.
            SetResultStarScore(PizzaOrderResultSet.ResultSetUIData.GetAverageStarResult(productsResults));

            // Unlike OrderResultPanelIngredients, the header entry also appears as a row in the
            // list.
            UpdateElements(productsResults);
        }

        protected virtual void UpdateElements(List<PizzaOrderResultSet.ResultSetUIData> elements)
        {
            resultsList.UpdateView(elements);
            // Separators are fixed after UpdateView, because UpdateView decides which rows exist.
            resultsList.HandleSeparators();
        }

        protected override void Awake()
        {
            base.Awake();
            // Awake runs once per component instance, so the click handler is registered only
            // once.
            expandButton.onClick.AddListener(ToggleExpandContent);
        }

        protected virtual void OnContentExpanded(bool active)
        {
        }

        protected void ExpandContent(bool expanded)
        {
            this.expanded = expanded;
            resultsList.Content.gameObject.SetActive(expanded);
            // A scale of -1 mirrors the arrow on all axes, so it points the other way while the
            // list is expanded.
            expandArrow.localScale = Vector3.one * (expanded ? -1 : 1);
            OnContentExpanded(expanded);
        }

        private void ToggleExpandContent()
        {
            ExpandContent(!expanded);
        }
    }
}
