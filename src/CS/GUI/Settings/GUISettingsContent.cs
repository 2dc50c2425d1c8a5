using UnityEngine;

namespace CS.GUI.Settings
{
    /// <summary>
    /// Base for one settings tab. Tabs are switchable by default, and the parent window drives
    /// these panels instead of their own base update.
    /// </summary>
    public abstract class GUISettingsContent : GUISingleInitWindow
    {
        public bool IsTabSwitchable { get; private set; }

        /// <summary>
        /// Changes action logic in main panel
        /// When switch is false -> can't change tabs
        /// When switch is true -> normal tab switching
        /// </summary>
        private protected void SetIsTabSwitchable(bool isSwitchable)
        {
            IsTabSwitchable = isSwitchable;
        }
        /// <summary>
        /// No-op by default; tabs that persist values override this.
        /// </summary>
        public virtual void Save()
        {
        }

        public virtual void ResetToDefault()
        {
        }

        protected override void Start()
        {
            base.Start();
            UseBaseUpdate = false;
            SetIsTabSwitchable(true);
        }
    }
}
