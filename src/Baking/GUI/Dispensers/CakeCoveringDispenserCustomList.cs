/*
 * Lists the player-made cake coverings of one type, set in the inspector, narrowed by a text
 * search. UpdateView takes every definition instance from the baking service's covering data and
 * keeps those whose type matches. It then filters them by unique name and hands the result to the
 * nested panel, which binds each one to a custom element. A delete click on an element comes back
 * through HandleOnElementDeleted to the OnDeleteElementClicked subscriber. That subscriber also
 * receives this list, so it can tell which panel raised the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GUI.Dispensers
{
    public class CakeCoveringDispenserCustomList : UIContentPanelWrapper
    {
        [SerializeField]
        private CustomFrostingOrIcingViewPanel viewPanel;
        [SerializeField]
        private CakeCoveringType coveringTypeToDisplay;

        public CakeCoveringType CoveringTypeToDisplay => coveringTypeToDisplay;
        public IReadOnlyList<DispenserSetupElementBase> VisibleElements => viewPanel.DisplayedElements;

        public Action<CakeCoveringDispenserCustomList, DispenserSetupCustomElement> OnDeleteElementClicked;
        public Action<DispenserSetupCustomElement> OnSelectElement;

        private FilterSearchString<CakeCoveringDefinitionInstance> searchFilter = new FilterSearchString<CakeCoveringDefinitionInstance>(string.Empty);

        public override void Show()
        {
            base.Show();
            UpdateView();
        }

        public void ApplySearchFilter(string searchValue)
        {
            searchFilter.SetSearchFilter(searchValue);

            // While the list is inactive, only the filter text is stored. Show calls UpdateView,
            // so the new filter still applies when the list next appears.
            if (gameObject.activeSelf)
            {
                UpdateView();
            }
        }

        public List<CakeCoveringDefinitionInstance> FilteredFillings(List<CakeCoveringDefinitionInstance> allFillings)
        {
            // Matches on the unique name stored on the instance, not on a localized definition
            // name.
            return searchFilter.FilterContent(allFillings, element => element.UniqueName).ToList();
        }

        public void UpdateView()
        {
            List<CakeCoveringDefinitionInstance> desiredDispenserFillings = new List<CakeCoveringDefinitionInstance>();
            foreach (CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance in Game.Services.GetService<BakingService>().Data.CakeCoveringData.DefinitionInstanceCollectionRead)
            {
                if (cakeCoveringDefinitionInstance.CakeCoveringType == CoveringTypeToDisplay)
                {
                    desiredDispenserFillings.Add(cakeCoveringDefinitionInstance);
                }
            }

            viewPanel.UpdateView(FilteredFillings(desiredDispenserFillings));
        }

        private void HandleOnElementDeleted(DispenserSetupCustomElement cakeCoveringListElement)
        {
            OnDeleteElementClicked?.Invoke(this, cakeCoveringListElement);
        }

        [Serializable]
        public class CustomFrostingOrIcingViewPanel : UIContentPanel<CakeCoveringDispenserCustomList, DispenserSetupCustomElement, CakeCoveringDefinitionInstance>
        {
            protected override void SetData(DispenserSetupCustomElement uiElement, CakeCoveringDefinitionInstance dataElement)
            {
                uiElement.SetData(dataElement);
                // The handler is assigned rather than added, so binding the same element again
                // replaces the earlier handler instead of stacking a second one.
                uiElement.OnDeleteClickAction = parentBehaviour.HandleOnElementDeleted;
            }
        }
    }
}
