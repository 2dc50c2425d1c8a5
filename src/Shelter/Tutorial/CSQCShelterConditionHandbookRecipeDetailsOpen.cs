/*
 * Passes while the handbook is on the recipes view with the configured recipe's details open; any
 * other view gives false.
 */
using CS.Quests;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHandbookRecipeDetailsOpen : CSQuestCondition
    {
        [SerializeField]
        private int recipeID = 0;

        public override bool Check()
        {
            if (GUIHandbook.Me.CurrentView is GUIHandbookRecipesView recipesView)
            {
                return recipesView.IsRecipeDetailsOpened(recipeID);
            }

            return false;
        }
    }
}
