/*
 * Resets the singleton quests panel, passing it the configured header ID, when this setup step is
 * applied.
 */
using CS.Quests;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSClearQuestPanelSteps : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private string headerID = string.Empty;

      [ContextMenu("Apply")]
      public void Apply()
      {
         QuestsPanel.Me.ResetPanel(headerID);
      }
   }
}
