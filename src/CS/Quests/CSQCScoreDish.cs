/*
 * Completes a quest condition from the star rating of the latest dish in the player's recipe
 * history, and only once a juror has scored that dish. Each comparison flag set in condition is
 * tested and the results are OR-ed together, so Equal plus GreaterThan acts as "at least".
 */
using CS.CookingSchool;
using Recipes;
using UnityEngine;
using System.Linq;
using WI;

namespace CS.Quests
{
    public class CSQCScoreDish : CSQuestCondition
    {
        public int minimumStars;

        [EnumFlag] public EqualityCondition condition = EqualityCondition.GreaterThan;

        public override void Apply()
        {
            base.Apply();


        }

        public override bool Check()
        {
            var lastHistory = PlayerStats.Me.recipesHistory.LastOrDefault();

            if (lastHistory == null)
                return false;

            if (lastHistory.scoredByJuror)
            {
                var finish = false;

                var contactsLevel = 0;

                if(SkillSystem.TryGetPerkStatic(out Contacts perk) && perk.IsUnlock)
                {
                    contactsLevel = 1;
                }

                // The Contacts perk lowers the threshold by one: with minimumStars 6 and the perk
                // unlocked, GreaterThan needs more than 5, so a dish with 6 stars passes.
                if ((condition & EqualityCondition.Equal) > 0)
                {
                    finish |= lastHistory.stars == minimumStars - contactsLevel;
                }

                if ((condition & EqualityCondition.GreaterThan) > 0)
                {
                    finish |= lastHistory.stars > minimumStars - contactsLevel;
                }

                if ((condition & EqualityCondition.LessThan) > 0)
                {
                    finish |= lastHistory.stars < minimumStars - contactsLevel;
                }

                if(finish)
                {
                    FinishQuests();
                }

                return finish;
            }


            return false;
        }


    }
}
