/*
 * Fills a list of cake coverings of one CoveringTypeToDisplay, which must be set before elements
 * are created. The list has two parts. Predefined coverings come from configuration, with
 * customizable ones moved to the front. Player-made instances come from the saved baking data and
 * are appended after them, and only these instances have their delete clicks forwarded through
 * ElementDeleteClicked. SelectCakeCovering finds and selects the element that matches a given
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class UICakeCoveringElementsList : UIElementsList<UICakeCoveringListElement>
    {
        #region Events
        /// <summary>
        /// Raised with the element whose delete button was clicked; only elements built from saved
        /// instances are wired to it.
        /// </summary>
        public event Action<UICakeCoveringListElement> ElementDeleteClicked;
        #endregion

        #region Fields

        [SerializeField]
        private ScrollRect elementsScrollView;

        #endregion

        #region Properties

        /// <summary>
        /// Filter compared against each definition's and each saved instance's covering type during
        /// CreateElements; changing it later does not rebuild the list by itself.
        /// </summary>
        public Baking.CakeCoveringType CoveringTypeToDisplay { get; set; }

        #endregion

        #region Methods

        public void SelectCakeCovering(Baking.CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            // A null instance selects nothing and leaves the current selection as it is.
            if (cakeCoveringDefinitionInstance == null)
            {
                return;
            }

            foreach (UICakeCoveringListElement listElement in ListElements)
            {
                bool sameNames = cakeCoveringDefinitionInstance.UniqueName == listElement.CakeCoveringDefinitionInstance.UniqueName;
                bool sameDefinitions = cakeCoveringDefinitionInstance.OriginalDefinition == listElement.CakeCoveringDefinitionInstance.OriginalDefinition;

                // An element matches when both its UniqueName and its OriginalDefinition are
                // equal, or when it holds the same instance. Only the first match in list order is
                // selected.
                if (sameNames && sameDefinitions || cakeCoveringDefinitionInstance == listElement.CakeCoveringDefinitionInstance)
                {
                    SelectElement(listElement);

                    return;
                }
            }
        }

        protected override void CreateElements()
        {
            // Base creation runs first, then predefined elements, then saved ones, so saved
            // instances come after the predefined ones in the list.
            base.CreateElements();
            CreatePredefinedElements();
            CreateCustomizedElements();
        }

        private void CreatePredefinedElements()
        {
            foreach (string cakeCoveringID in Game.Configurations.Baking.CakeCoverings.CakeCoveringIDs)
            {
                Baking.CakeCoveringDefinition cakeCoveringDefinition = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(cakeCoveringID);

                if (cakeCoveringDefinition.CakeCoveringType == CoveringTypeToDisplay)
                {
                    UICakeCoveringListElement cakeCoveringListElement = CreateElementInstance();

                    // Predefined elements get a new instance built from the configuration ID.
                    cakeCoveringListElement.SetData(new Baking.CakeCoveringDefinitionInstance(cakeCoveringID));

                    if (cakeCoveringDefinition.IsCustomizable)
                    {
                        // Each customizable definition is moved to the front as it is created.
                        // When there are several, the last one created ends up first.
                        cakeCoveringListElement.transform.SetAsFirstSibling();
                    }
                }
            }
        }

        private void CreateCustomizedElements()
        {
            foreach (Baking.CakeCoveringDefinitionInstance cakeCoveringInstance in Game.Services.GetService<Baking.BakingService>().Data.CakeCoveringData.DefinitionInstanceCollectionRead)
            {
                if (cakeCoveringInstance.CakeCoveringType == CoveringTypeToDisplay)
                {
                    UICakeCoveringListElement cakeCoveringListElement = CreateElementInstance();

                    // Subscribing only here leaves predefined elements with no delete forwarding.
                    cakeCoveringListElement.DeleteClicked += HandleOnElementDeleted;
                    cakeCoveringListElement.SetData(cakeCoveringInstance);
                }
            }
        }

        private void HandleOnElementDeleted(UICakeCoveringListElement cakeCoveringListElement)
        {
            ElementDeleteClicked?.Invoke(cakeCoveringListElement);
        }

        #endregion
    }
}
