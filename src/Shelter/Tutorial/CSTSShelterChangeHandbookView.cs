/*
 * Switches the handbook to the quests, recipes or tutorials view chosen in the Inspector, always
 * at setup and never at the finale. GetView maps the enum to a view. An unmapped value or a
 * missing view yields null, so no switch happens.
 */
using CS.CookingSchool;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterChangeHandbookView : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private ShelterHandbookViewTypes wantedView;

        public bool AtFinale => false;

        public void Apply()
        {
            GUIHandbookViewBase view = GetView();
            if (view != null)
                GUIHandbook.Me.SwitchView(view);
        }

        private GUIHandbookViewBase GetView()
        {
            switch (wantedView)
            {
                case ShelterHandbookViewTypes.Quest:
                    return GUIHandbook.Me.GetView<GUIHandbookQuestsView>();
                case ShelterHandbookViewTypes.Recipe:
                    {
                        var view = GUIHandbook.Me.GetView<GUIHandbookRecipesView>();
                        // Backs out of an open recipe detail page first, so the recipes view is
                        // not left showing recipe details.
                        if (view != null && view.IsDisplayingRecipeDetails)
                            view.HandleOnRecipeDetailsViewBackClicked();
                        return view;
                    }
                case ShelterHandbookViewTypes.Tutorial:
                    return GUIHandbook.Me.GetView<GUIHandbookTutorialsView>();
            }

            return null;
        }
    }
}
