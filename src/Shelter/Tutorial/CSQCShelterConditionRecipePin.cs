/*
 * Passes while the handbook has a pinned recipe whose ID is the configured one; with nothing
 * pinned it fails.
 */
using CS.Quests;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionRecipePin : CSQuestCondition
    {
        [SerializeField]
        private int recipeID = 0;

        public override bool Check()
        {
            return GUIHandbook.Me.PinnedRecipe != null && GUIHandbook.Me.PinnedRecipe.ID == recipeID;
        }
    }
}
