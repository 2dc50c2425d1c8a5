/*
 * Sets the quests panel header to the configured localization key, and does nothing when no
 * QuestsPanel instance exists.
 */
using CS.CookingSchool;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSQuestPanelSetHeader : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private string headerLocalizationKey;

        public void Apply()
        {
            if (QuestsPanel.Me != null)
                QuestsPanel.Me.SetHeader(headerLocalizationKey);
        }
    }
}
