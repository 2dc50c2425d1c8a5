/*
 * Lists the loose products one dispenser can take. UpdateView goes through every configured loose
 * product ID. It keeps products allowed for TargetDispenserType whose type equals either
 * CoveringTypeToDisplay or AdditionalProductTypeToDisplay. Those products are filtered by
 * localized name and passed to viewPanel. The setup window uses one instance per tab and sets the
 * target type and additional type before showing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanleTix;

namespace Baking.GUI.Dispensers
{
    public class LooseProductsDispenserPredefinedList : UIContentPanelWrapper
    {
        [Serializable]
        public class ToppingOrDustingViewPanel : UIContentPanel<LooseProductsDispenserPredefinedList, DispenserSetupPredefinedElement, LooseProductDispenserData>
        {
            protected override void SetData(DispenserSetupPredefinedElement uiElement, LooseProductDispenserData dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }

        [SerializeField] private ToppingOrDustingViewPanel viewPanel;
        [SerializeField] private LooseProductType coveringTypeToDisplay;

        private FilterSearchString<LooseProductDispenserData> searchFilter = new FilterSearchString<LooseProductDispenserData>(String.Empty);

        public LooseProductType CoveringTypeToDisplay
        {
            get
            {
                return coveringTypeToDisplay;
            }
        }

        /// <summary>
        /// This widens the list to a second type. For example, a topping list with this set to
        /// Dusting shows toppings and dustings.
        /// </summary>
        public LooseProductType AdditionalProductTypeToDisplay { get; set; }

        public LooseProductsDispenserType TargetDispenserType { get; set; }

        public System.Action<DispenserSetupPredefinedElement> OnSelectElement;


        public IReadOnlyList<DispenserSetupElementBase> VisibleElements => viewPanel.DisplayedElements;

        public override void Show()
        {
            base.Show();
            UpdateView();
        }

        public void ApplySearchFilter(string searchValue)
        {
            searchFilter.SetSearchFilter(searchValue);

            // While the object is inactive, the filter is only stored, and the next Show rebuilds
            // the list.
            if(this.gameObject.activeSelf)
            {
                UpdateView();
            }
        }

        public List<LooseProductDispenserData> FilteredFillings(List<LooseProductDispenserData> allFillings)
        {
            return searchFilter.FilterContent(allFillings, element => Localization.Get(element.LocID)).ToList();
        }

        public void UpdateView()
        {
            var allAllowedToppings = new List<LooseProductDispenserData>();

            foreach (var productID in Game.Configurations.Baking.LooseProducts.LooseProductsIDs)
            {
                var productData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(productID);

                var checkCurrentType = productData.LooseProductType == CoveringTypeToDisplay;
                var atLeastOneType = productData.LooseProductType == AdditionalProductTypeToDisplay;

                // The dispenser check runs before the type check, so a product of a matching type
                // that this dispenser does not allow is dropped.
                if (productData.IsAllowedForDispenser(TargetDispenserType))
                {
                    if (checkCurrentType || atLeastOneType)
                    {
                        allAllowedToppings.Add(productData);
                    }
                }
            }

            viewPanel.UpdateView(FilteredFillings(allAllowedToppings));
        }
    }
}
