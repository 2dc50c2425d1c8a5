/*
 * Lists the built-in, non-customizable cake coverings of one type, filtered by a search text.
 * UpdateView walks every covering ID in the baking configuration and keeps the definitions of the
 * configured type that are not customizable. It wraps each one in a new
 * CakeCoveringDefinitionInstance built from its ID, filters them by localized name and passes the
 * rest to the nested panel for binding. Customizable definitions are left out here; the setup
 * window shows them through its creator button instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GUI.Dispensers
{
    public class CakeCoveringDispenserPredefinedList : UIContentPanelWrapper
    {
        [SerializeField]
        private FrostingOrIcingViewPanel viewPanel;
        [SerializeField]
        private CakeCoveringType coveringTypeToDisplay;

        public CakeCoveringType CoveringTypeToDisplay => coveringTypeToDisplay;
        public IReadOnlyList<DispenserSetupElementBase> VisibleElements => viewPanel.DisplayedElements;

        public Action<DispenserSetupPredefinedElement> OnSelectElement;

        private FilterSearchString<CakeCoveringDefinitionInstance> searchFilter = new FilterSearchString<CakeCoveringDefinitionInstance>(string.Empty);

        public override void Show()
        {
            base.Show();
            UpdateView();
        }

        public void ApplySearchFilter(string searchValue)
        {
            searchFilter.SetSearchFilter(searchValue);

            // While the list is inactive, only the filter is stored. Show calls UpdateView, so the
            // filter takes effect the next time the list is displayed.
            if (gameObject.activeSelf)
            {
                UpdateView();
            }
        }

        public List<CakeCoveringDefinitionInstance> FilteredFillings(List<CakeCoveringDefinitionInstance> allFillings)
        {
            // Searching compares against the localized name from the definition's LocID, so
            // results follow the current language rather than the raw ID.
            return searchFilter.FilterContent(allFillings, element => Localization.Get(element.OriginalDefinition.LocID)).ToList();
        }

        public void UpdateView()
        {
            List<CakeCoveringDefinitionInstance> desiredDispenserFillings = new List<CakeCoveringDefinitionInstance>();
            foreach (string id in Game.Configurations.Baking.CakeCoverings.CakeCoveringIDs)
            {
                CakeCoveringDefinition definition = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(id);
                if (definition.CakeCoveringType == CoveringTypeToDisplay)
                {
                    if (!definition.IsCustomizable)
                    {
                        desiredDispenserFillings.Add(new CakeCoveringDefinitionInstance(id));
                    }
                }
            }

            viewPanel.UpdateView(FilteredFillings(desiredDispenserFillings));
        }

        [Serializable]
        public class FrostingOrIcingViewPanel : UIContentPanel<CakeCoveringDispenserPredefinedList, DispenserSetupPredefinedElement, CakeCoveringDefinitionInstance>
        {
            protected override void SetData(DispenserSetupPredefinedElement uiElement, CakeCoveringDefinitionInstance dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }
    }
}
