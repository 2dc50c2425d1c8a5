/*
 * A setup step that turns the highlight on or off for box-of-stuff buttons labelled itemID. With
 * blockOthers, it also makes only those buttons interactable.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHighlightBoxOfStuffItem : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public string itemID;

        public bool on;

        public bool blockOthers;

        public void Apply()
        {
            GUIBoxOfStuffButton[] boxOfStuffButtons = Object.FindObjectsOfType<GUIBoxOfStuffButton>();
            foreach (GUIBoxOfStuffButton boxOfStuffButton in boxOfStuffButtons)
            {
                // Without blockOthers, every button keeps its current interactable state.
                if (blockOthers)
                {
                    if (boxOfStuffButton.LabelID != itemID)
                    {
                        boxOfStuffButton.button.interactable = false;
                    }
                    else
                    {
                        boxOfStuffButton.button.interactable = true;
                    }
                }
                // Every button with this label is highlighted, not only the first one.
                if (boxOfStuffButton.LabelID == itemID)
                {
                    boxOfStuffButton.Highlight(on);
                }
            }
        }
    }
}
