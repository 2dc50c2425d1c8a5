/*
 * A setup or finale step configured with a perk panel ID and an on flag. AtFinale reports the
 * atFinale field.
 */
using CS.GUI.ScreenUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHighlightPerk : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement, ICookSchoolTaskSetupElement
    {
        public int perkPanelID;

        public bool on;

        public bool atFinale;

        public bool AtFinale => atFinale;

        public void Apply()
        {
        }
    }
}
