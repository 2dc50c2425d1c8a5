/*
 * Quest base that re-checks completion at the end of every recipe. StartQuest subscribes to
 * RecipesManager.OnRecipeEnd, and setting Completed to true unsubscribes before the base setter
 * runs. Setting it back to false does not resubscribe.
 */
using Recipes;

namespace CS.DailyQuests
{
    public class BaseDailyQuestWithOnOrderFinishedCheck : BaseDailyQuest
    {
        public override bool Completed
        {
            get
            {
                return base.Completed;
            }
            set
            {
                if(value)
                    LanleTix.TemporalSingleton<RecipesManager>.Me.OnRecipeEnd -= CheckQuestOnOrderFinished;
                base.Completed = value;
            }
        }

        public override void StartQuest()
        {
            base.StartQuest();
            LanleTix.TemporalSingleton<RecipesManager>.Me.OnRecipeEnd += CheckQuestOnOrderFinished;
        }
        
        /// <summary>
        /// Calls the virtual CheckIfCompleted so the subclass's completion rule runs; the score
        /// data is ignored.
        /// </summary>
        protected virtual void CheckQuestOnOrderFinished(RecipeScoreData rh)
        {
            CheckIfCompleted();
        }
    }
}
