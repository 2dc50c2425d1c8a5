/*
 * Locks or unlocks the handbook's quests view for a tutorial step, depending on lockView. Nothing
 * happens when no GUIHandbook instance exists.
 */
using CS.CookingSchool;
using UnityEngine;
using Shelter.GUI;
using Shelter.GUI.Handbook;

namespace Shelter.Tutorial
{
    public class CSTSShelterHandbookQuestsViewChangeLock : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private bool lockView;

        public void Apply()
        {
            if (GUIHandbook.Me == null) return;
            // The early return keeps the unlock call from running after a lock.
            if (lockView)
            {
                GUIHandbook.Me.LockHandbookView<GUIHandbookQuestsView>(true);
                return;
            }

            GUIHandbook.Me.UnlockHandbookView<GUIHandbookQuestsView>(true);
        }
    }
}
