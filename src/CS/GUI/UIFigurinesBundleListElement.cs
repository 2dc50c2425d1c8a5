/*
 * A list row that stores a figurines bundle ID and shows the given display name on its label, if
 * it has one.
 */
using UnityEngine;

namespace CS.GUI
{
    public class UIFigurinesBundleListElement : UIListElement
    {
        #region Fields

        [SerializeField]
        private AutoLocalizedText nameLabel;

        #endregion

        #region Properties

        /// <summary>
        /// The key that UIFigurinesBundlesElementsList matches against when selecting a row.
        /// </summary>
        public int BundleID { get; private set; }

        #endregion

        #region Methods

        public void SetData(int bundleID, string displayName)
        {
            BundleID = bundleID;

            if (nameLabel != null)
            {
                nameLabel.text = displayName;
            }
        }

        #endregion
    }
}
