/*
 * A setup or finale step that turns the highlight on or off for the decoration button with
 * decorationID.
 */
using System.Linq;
using CS.GUI.ScreenUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHighlightDecoration : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement, ICookSchoolTaskSetupElement
    {
        public int decorationID;

        public bool on;

        public bool atFinale;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            ScreenGUIButtonOfDecorationChoice[] decorationButtons = Object.FindObjectsOfType<ScreenGUIButtonOfDecorationChoice>();
            // First throws if no active button has that ID, so the button must be on screen when
            // this runs.
            decorationButtons.Where((ScreenGUIButtonOfDecorationChoice x) => x.DecoID == decorationID).First().SetHighlight(on);
        }
    }
}
