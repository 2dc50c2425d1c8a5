/*
 * Passes while the handbook's current view matches the configured view type.
 */
using CS.Quests;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHandbookOpenView : CSQuestCondition
    {
        [SerializeField]
        private ShelterHandbookViewTypes wantedView;

        /// <summary>
        /// Each supported enum value is mapped to its view class with a type test; any other value,
        /// or no current view, gives false.
        /// </summary>
        private bool IsProperView()
        {
            GUIHandbookViewBase viewBase = GUIHandbook.Me.CurrentView;

            switch (wantedView)
            {
                case ShelterHandbookViewTypes.Quest:
                    return viewBase is GUIHandbookQuestsView;
                case ShelterHandbookViewTypes.Recipe:
                    return viewBase is GUIHandbookRecipesView;
                case ShelterHandbookViewTypes.Tutorial:
                    return viewBase is GUIHandbookTutorialsView;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike several sibling conditions, this does not raise the quest-finished event.
        /// </summary>
        public override bool Check()
        {
            return IsProperView();
        }
    }
}
