/*
 * Lists figurine bundles. UpdateView looks up data for every configured bundle ID, filters the
 * found bundles by their localized name against the stored search text, and passes the result to
 * viewPanel. viewPanel binds each bundle to a DispenserSetupPredefinedElement. Show always
 * rebuilds the list, and ApplySearchFilter rebuilds it only while the object is active.
 * VisibleElements exposes the elements the panel currently displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Baking.GUI.Dispensers
{
    public class FigurinesDrawerListView : UIContentPanelWrapper
    {
        [Serializable]
        public class ToppingOrDustingViewPanel : UIContentPanel<FigurinesDrawerListView, DispenserSetupPredefinedElement, FigurinesBundleData>
        {
            protected override void SetData(DispenserSetupPredefinedElement uiElement, FigurinesBundleData dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }

        [SerializeField] private ToppingOrDustingViewPanel viewPanel;
        
        private FilterSearchString<FigurinesBundleData> searchFilter = new FilterSearchString<FigurinesBundleData>(String.Empty);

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

            // While the object is inactive, the filter is only stored, and the next Show applies
            // it.
            if (gameObject.activeSelf)
            {
                UpdateView();
            }
        }

        public List<FigurinesBundleData> FilteredFillings(List<FigurinesBundleData> allFillings)
        {
            // Matches against Localization.Get of each bundle's LocID, not against its ID.
            return searchFilter.FilterContent(allFillings, element => Localization.Get(element.LocID)).ToList();
        }

        public void UpdateView()
        {
            var allAllowedBundles = new List<FigurinesBundleData>();

            foreach (var bundleID in Game.Configurations.Baking.DecorationItems.FigurinesBundleIDs)
            {
                var figurinesData = Game.Configurations.Baking.DecorationItems.FindFigurinesBundleData(bundleID);

                // IDs with no bundle data are skipped.
                if (figurinesData != null)
                {
                    allAllowedBundles.Add(figurinesData);
                }
            }

            this.viewPanel.UpdateView(FilteredFillings(allAllowedBundles));
        }
    }
}
