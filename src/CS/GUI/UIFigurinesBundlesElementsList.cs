/*
 * Builds one row for each configured figurines bundle ID that has bundle data, labelled with that
 * bundle's display name, and selects a row by bundle ID on request.
 */
namespace CS.GUI
{
    public class UIFigurinesBundlesElementsList : UIElementsList<UIFigurinesBundleListElement>
    {
        #region Methods

        public void SelectLooseProductElement(int bundleID)
        {
            // Selects the first row whose BundleID matches; with no match, the selection is left
            // unchanged.
            foreach (UIFigurinesBundleListElement listElement in ListElementsRead)
            {
                if (listElement.BundleID == bundleID)
                {
                    SelectElement(listElement);

                    return;
                }
            }
        }

        protected override void CreateElements()
        {
            base.CreateElements();

            foreach (int bundleID in Game.Configurations.Baking.DecorationItems.FigurinesBundleIDs)
            {
                // IDs without bundle data are skipped, so the list can have fewer rows than
                // configured IDs. The data is looked up again on the next line.
                if (Game.Configurations.Baking.DecorationItems.FindFigurinesBundleData(bundleID) != null)
                {
                    CreateElementInstance().SetData(bundleID, Game.Configurations.Baking.DecorationItems.FindFigurinesBundleData(bundleID).DisplayName);
                }
            }
        }

        #endregion
    }
}
