/*
 * A quest condition that passes when the player's recipe history holds an entry for recipeId with
 * at least minimumStars. Apply reports a serve quest with no extra arguments. Check searches
 * either the whole history or only its final entry, and finishes the quests on success.
 */
using System.Linq;
using UnityEngine;
using WI;

namespace CS.CookingSchool
{
    public class CSTFCRecipeFinishedWithMinStars : Quests.CSQuestCondition
    {
        /// <summary>
        /// Any searches the whole history; Last looks only at the final entry.
        /// </summary>
        public enum RangeType
        {
            Any,
            Last
        }

        public int recipeId;

        public int minimumStars;

        public RangeType recipeToCheck;

        public override void Apply()
        {
            base.Apply();
            createdQuests.Add(Quests.QuestsPanel.Me.ReportStandardQuest(base.TargetStep, new string[] { "quest_serve" }, new string[0]));
        }

        public override bool Check()
        {
            var recipesHistory = PlayerStats.Me.recipesHistory;
            if (recipeToCheck == RangeType.Any)
            {
                if (recipesHistory.Any((Recipes.RecipeHistory x) => x.ID == recipeId && x.stars >= minimumStars))
                {
                    FinishQuests();
                    return true;
                }
            }
            else
            {
                // An empty history gives null and fails. A final entry for a different recipe
                // hides earlier successes: the history [recipe 7 with 3 stars, recipe 9] fails for
                // recipe 7.
                Recipes.RecipeHistory recipeHistory = recipesHistory.LastOrDefault();
                if (recipeHistory == null)
                {
                    return false;
                }
                if (recipeHistory.ID == recipeId && recipeHistory.stars >= minimumStars)
                {
                    FinishQuests();
                    return true;
                }
            }
            return false;
        }
    }
}
