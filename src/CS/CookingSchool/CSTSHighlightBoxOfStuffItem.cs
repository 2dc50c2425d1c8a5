using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
    /// <summary>
    /// Highlights the box-of-stuff button matching itemID, and can also disable all other buttons.
    /// </summary>
    public class CSTSHighlightBoxOfStuffItem : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public string itemID;

        public bool on;

        public bool blockOthers;

        public void Apply()
        {
            GUIBoxOfStuffButton[] array = Object.FindObjectsOfType<GUIBoxOfStuffButton>();
            foreach (GUIBoxOfStuffButton gUIBoxOfStuffButton in array)
            {
                // With blockOthers, the matching button is made interactable again and the others
                // are disabled.
                if (blockOthers)
                {
                    if (gUIBoxOfStuffButton.LabelID != itemID)
                    {
                        gUIBoxOfStuffButton.button.interactable = false;
                    }
                    else
                    {
                        gUIBoxOfStuffButton.button.interactable = true;
                    }
                }
                if (gUIBoxOfStuffButton.LabelID == itemID)
                {
                    gUIBoxOfStuffButton.Highlight(on);
                }
            }
        }
    }
}
