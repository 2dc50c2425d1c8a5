/*
 * A generic window that carries a localization ID for its name and a ShouldShowWindow check, which
 * here always allows showing and which subclasses can override.
 */
using UnityEngine;

namespace CS.GUI
{
    public class ConditionalAppearanceWindow : GUIGenericWindow
    {
        #region Fields

        [SerializeField, Header("Condtitional Appearance Window")]
        private string windowNameLocID;

        #endregion

        #region Properties

        public string WindowNameLocID => windowNameLocID;

        #endregion

        #region Methods

        public virtual bool ShouldShowWindow()
        {
            return true;
        }

        #endregion
    }
}
