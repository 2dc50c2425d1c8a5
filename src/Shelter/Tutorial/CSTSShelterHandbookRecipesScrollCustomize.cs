/*
 * Turns scrolling of the handbook recipes grid on or off for a tutorial step, reaching the grid
 * through the recipes view of the current GUIHandbook. The step is skipped when no handbook
 * exists.
 */
using CS.CookingSchool;
using UnityEngine;
using Shelter.GUI;
using Shelter.GUI.Handbook;

namespace Shelter.Tutorial
{
    public class CSTSShelterHandbookRecipesScrollCustomize : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool scrollEnabled;

        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        public void Apply()
        {
            if (GUIHandbook.Me != null)
            {
                GUIHandbook.Me.GetView<GUIHandbookRecipesView>().HandbookRecipesGrid.SetScrollEnabled(scrollEnabled);
            }
        }
    }
}
