/*
 * Shows or hides the handbook hints during a tutorial step. The immediate flag chooses between the
 * instant call and the animated one. Nothing happens when no GUIHandbook instance exists.
 */
using CS.CookingSchool;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHandbookHintsVisibilityChange : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        private enum VisibilityType
        {
            Visible,
            Invisible
        }

        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private bool immediate;

        [SerializeField]
        private VisibilityType visibilityType;

        public void Apply()
        {
            // Without a handbook instance, the step is skipped silently instead of failing.
            if (GUIHandbook.Me == null) return;
            switch (visibilityType)
            {
                case VisibilityType.Visible:
                    // Each branch breaks out of the switch right after its immediate call, so the
                    // animated call runs only when immediate is false.
                    if (immediate)
                    {
                        GUIHandbook.Me.ShowHintsImmediate();
                        break;
                    }

                    GUIHandbook.Me.PlayShowHints();
                    break;
                case VisibilityType.Invisible:
                    if (immediate)
                    {
                        GUIHandbook.Me.HideHintsImmediate();
                        break;
                    }

                    GUIHandbook.Me.PlayHideHints();
                    break;
            }
        }
    }
}
