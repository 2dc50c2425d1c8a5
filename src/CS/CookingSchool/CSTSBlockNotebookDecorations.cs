/*
 * A setup step that makes only the decoration buttons listed in exceptIds interactable and
 * disables all the others.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSBlockNotebookDecorations : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public List<int> exceptIds;

        public bool on;

        public void Apply()
        {
            ScreenGUIButtonOfDecorationChoice[] decorationButtons = Object.FindObjectsOfType<ScreenGUIButtonOfDecorationChoice>();
            foreach (ScreenGUIButtonOfDecorationChoice decorationButton in decorationButtons)
            {
                // Only active buttons are found by FindObjectsOfType, so hidden buttons keep their
                // state. An empty list locks every button found.
                decorationButton.SetInteractable(exceptIds.Contains(decorationButton.DecoID));
            }
        }
    }
}
