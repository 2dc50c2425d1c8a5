/*
 * Shows or hides the quests panel when applied. This happens either at once or through the panel's
 * transition coroutine, which is started on the global coroutine runner. If no quests panel
 * exists, Apply returns before choosing a direction.
 */
namespace Shelter.Tutorial
{
    using CS.CookingSchool;

    using CS.Quests;


    using UnityEngine;

    public class CSTSTutorialQuestsPanelVisibilityChange : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        public bool AtFinale => this.atFinale;

        [SerializeField]
        private bool atFinale;

        [SerializeField]
        private bool immediate;

        [SerializeField]
        private VisibilityType visibilityType;

        public void Apply()
        {
            // Checked once here; SwitchToVisible and SwitchToInvisible both use QuestsPanel.Me
            // without checking it again.
            if (QuestsPanel.Me == null)
            {
                return;
            }

            switch (this.visibilityType)
            {
                case VisibilityType.Visible:
                    this.SwitchToVisible();
                    return;
                case VisibilityType.Invisible:
                    this.SwitchToInvisible();
                    return;
            }
        }

        private void SwitchToVisible()
        {
            if (this.immediate)
            {
                QuestsPanel.Me.SwitchPanelToVisibleImmediate();
                return;
            }

            // The routine is started through Game.Coroutines, not this component, so disabling
            // this object does not stop it.
            Game.Coroutines.StartCoroutine(QuestsPanel.Me.SwitchPanelToVisibleRoutine(null, null));
        }

        private void SwitchToInvisible()
        {
            if (this.immediate)
            {
                QuestsPanel.Me.SwitchPanelToInvisibleImmediate();
                return;
            }

            // Same runner as in SwitchToVisible; immediate set skips the transition entirely.
            Game.Coroutines.StartCoroutine(QuestsPanel.Me.SwitchPanelToInvisibleRoutine(null, null));
        }

        private enum VisibilityType
        {
            Visible,
            Invisible,
        }
    }
}
