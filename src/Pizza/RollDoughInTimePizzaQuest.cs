/*
 * Completes when doughToRoll matching doughs of an allowed size are rolled within timeInSeconds of
 * one another. Rolls arrive through two static PizzaRolled events, from the rolling strategy and
 * the rolling pin, and both feed one handler. The seconds list stores the age of each counted
 * roll, oldest first, and a coroutine ages all of them by one each second. A new roll completes
 * the quest when enough rolls are stored and the oldest is still young enough; otherwise the
 * oldest is swapped for the new one. Save and Load carry the age list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(
        fileName = "RollDoughInTimePizzaQuest",
        menuName = "Pizza/Quests/RollDoughInTimePizzaQuest")]
    public class RollDoughInTimePizzaQuest : PizzaQuest
    {
        /// <summary>
        /// Flag set of allowed sizes; a roll passes only when every bit of its size is in this set.
        /// </summary>
        [SerializeField, EnumFlag] private PizzaSize pizzaSize;
        [SerializeField] private int doughToRoll;
        [SerializeField] private int timeInSeconds;
        [SerializeField] private List<int> doughIds;
        [SerializeField] private List<string> doughCategories;

        /// <summary>
        /// Ages in seconds of counted rolls, oldest first since new ones are appended; the handler
        /// never grows it beyond doughToRoll - 1 entries.
        /// </summary>
        private List<int> seconds = new List<int>();
        private Coroutine tickingCoroutine;

        #region QuestImplementation

        protected override object[] GetLocalizationParams()
        {
            // The first parameter is the number of stored rolls.
            return new object[] {seconds.Count, doughToRoll, timeInSeconds, pizzaSize};
        }

        public override string GetDebug()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("value: ").Append(value).AppendLine()
                .Append("pizzaSize: ").Append(pizzaSize).AppendLine()
                .Append("doughToRoll: ").Append(doughToRoll).AppendLine()
                .Append("timeInSeconds: ").Append(timeInSeconds).AppendLine()
                .Append("doughIds: ").AppendLine();
            foreach (var id in doughIds)
            {
                builder.Append(id).Append(" ");
            }

            builder.Append("doughCategories").AppendLine();
            foreach (var cat in doughCategories)
            {
                builder.Append(cat).Append(" ");
            }
            
            builder.Append("seconds").AppendLine();
            foreach (var item in seconds)
            {
                builder.Append("s: ").Append(item).AppendLine();
            }

            return builder.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            // Both events are static, so Deactivate must remove these handlers or the quest keeps
            // receiving rolls while inactive.
            RollingDoughStrategy.PizzaRolled += RollingDoughStrategy_PizzaRolled;
            RollingPin.PizzaRolled += RollingDoughStrategy_PizzaRolled;
            tickingCoroutine = Game.Coroutines.StartCoroutine(Tick());
            if (reset)
            {
                value = 0;
                seconds.Clear();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            RollingDoughStrategy.PizzaRolled -= RollingDoughStrategy_PizzaRolled;
            RollingPin.PizzaRolled -= RollingDoughStrategy_PizzaRolled;
            Game.Coroutines.StopCoroutine(tickingCoroutine);
        }

        #endregion
        
        #region Logic
        
        private IEnumerator Tick()
        {
            while (true)
            {
                for (int i = 0; i < seconds.Count; i++)
                {
                    seconds[i] += 1;
                }
                
                // Ages advance before the wait, so stored rolls gain a second as soon as the
                // coroutine starts.
                yield return new WaitForSeconds(1f);
            }
        }
        
        private void RollingDoughStrategy_PizzaRolled(int recipeId, PizzaSize pizzaSize)
        {
            // A size outside the configured flags ends the check before any recipe lookup.
            if (!this.pizzaSize.HasFlag(pizzaSize))
            {
                return;
            }
            
            bool isForMe = false;
            if (doughIds.Contains(recipeId))
            {
                isForMe = true;
            }

            // The roll is looked up as a dough recipe so its categories can be matched; when no
            // recipe is found the category test is skipped.
            PizzaRecipeBase recipeBase = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe, recipeId);

            if (recipeBase != null)
            {
                if (doughCategories.Intersect(recipeBase.Categories).Count() > 0)
                {
                    isForMe = true;
                }
            }
            
            // Empty ID and category pools accept every dough of an allowed size.
            if (doughIds.Count == 0 && doughCategories.Count == 0)
            {
                isForMe = true;
            }

            if (isForMe)
            {
                // This roll plus the stored ones make doughToRoll. Example with doughToRoll 3 and
                // timeInSeconds 30: stored 25, 10 completes because 25 < 30; stored 40, 10 becomes
                // 10, 0.
                if (seconds.Count >= doughToRoll - 1)
                {
                    // Only the first age needs checking, since all entries age together and it was
                    // added earliest.
                    if (seconds[0] < timeInSeconds)
                    {
                        Complete();
                    }
                    else
                    {
                        seconds.RemoveAt(0);
                        seconds.Add(0);
                    }
                }
                else
                {
                    seconds.Add(0);                   
                } 
            }
        }
        
        #endregion Logic
        
        #region SaveLoad
        
        public class RollDoughInTimePizzaQuestSave : PizzaQuestSave
        {
            public List<int> seconds;
            
            public RollDoughInTimePizzaQuestSave()
            {
                
            }
            
            public RollDoughInTimePizzaQuestSave(int questId, float value, List<int> seconds) : base(questId, value)
            {
                this.seconds = seconds;
            }
        }

        public override PizzaQuestSave Save()
        {
            // The live age list goes into the save, not a copy.
            return new RollDoughInTimePizzaQuestSave(Id, value, seconds);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            if (save is RollDoughInTimePizzaQuestSave s)
            {
                seconds = s.seconds;
            }
        }
        
        #endregion
    }
}
