/*
 * Tracks a sauce quest in which a set quantity of one randomly picked, already known sauce recipe
 * must be produced within a sliding time window. Activate hooks the end-of-batch event on every
 * sauce machine in the kitchen and starts a coroutine that ages each stored batch by one each
 * second; with reset it also clears progress and picks the sauce. Each matching finished batch is
 * added to the quantities of stored batches still younger than timeInSeconds, and the quest
 * completes once that sum reaches sauceToMake. Deactivate removes the hooks and stops the aging,
 * and Save and Load carry the batch list and the picked recipe.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    [CreateAssetMenu(
        fileName = "MakeSauceInTimePizzaQuest",
        menuName = "Pizza/Quests/MakeSauceInTimePizzaQuest")]
    public class MakeSauceInTimePizzaQuest : PizzaQuest
    {
        /// <summary>
        /// Target total of sauce quantity from batches that finished inside one time window,
        /// compared against the summed float quantities.
        /// </summary>
        [SerializeField] private int sauceToMake;
        [SerializeField] private int timeInSeconds;
        /// <summary>
        /// Together with sauceCategories this is the pool PickSauce draws from; when both lists are
        /// empty every finished sauce counts and pickedSauce is not consulted.
        /// </summary>
        [SerializeField] private List<int> sauceIds;
        [SerializeField] private List<string> sauceCategories;

        /// <summary>
        /// One entry per counted batch that did not complete the quest, in finishing order; Tick
        /// ages each entry and M_MakeSauceEnd drops entries whose age has reached timeInSeconds.
        /// </summary>
        private List<SecondsAndQuantity> secondsAndQuantity = new List<SecondsAndQuantity>();
        /// <summary>
        /// Stays -1 until PickSauce succeeds on a reset activation; a failed pick leaves whatever
        /// value it had before.
        /// </summary>
        private int pickedSauce = -1;
        private Coroutine tickingCoroutine;

        #region QuestImplementation

        protected override object[] GetLocalizationParams()
        {
            // The first parameter is the number of stored batches, not their summed quantity.
            return new object[] {secondsAndQuantity.Count, sauceToMake, Localization.Get("saucePizzaRecipe_" + pickedSauce), timeInSeconds};
        }

        public override string GetDebug()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("value: ").Append(value).AppendLine()
                .Append("sauceToMake: ").Append(sauceToMake).AppendLine()
                .Append("timeInSeconds: ").Append(timeInSeconds).AppendLine()
                .Append("pickedSauce: ").Append(pickedSauce).AppendLine()
                .Append("sauceIds: ").AppendLine();
            foreach (var id in sauceIds)
            {
                builder.Append(id).Append(" ");
            }

            builder.Append("sauceCategories").AppendLine();
            foreach (var cat in sauceCategories)
            {
                builder.Append(cat).Append(" ");
            }
            
            builder.Append("secondsAndQuantity").AppendLine();
            foreach (var item in secondsAndQuantity)
            {
                builder.Append("s: ").Append(item.seconds).Append(" quantity: ").Append(item.quantity).AppendLine();
            }

            return builder.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);
            var machines =
                Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaSauceMachine>() ??
                new List<PizzaSauceMachine>();
            foreach (var machine in machines)
            {
                machine.MakeSauceEnd += M_MakeSauceEnd;
            }

            // The coroutine starts on every activation, reset or not, so batches restored by Load
            // keep aging.
            tickingCoroutine = Game.Coroutines.StartCoroutine(Tick());
            if (reset)
            {
                value = 0;
                // picked is copied only when at least one candidate recipe survived the filtering.
                if (PickSauce(out int picked, sauceCategories, sauceIds))
                {
                    pickedSauce = picked;
                }
                secondsAndQuantity.Clear();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            var machines =
                Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaSauceMachine>() ??
                new List<PizzaSauceMachine>();
            foreach (var machine in machines)
            {
                machine.MakeSauceEnd -= M_MakeSauceEnd;
            }

            // Stopping the coroutine freezes batch ages while the quest is inactive.
            Game.Coroutines.StopCoroutine(tickingCoroutine);
        }

        /// <summary>
        /// Builds candidates from the recipes of each category plus the explicit IDs, removes
        /// duplicates and keeps only sauce recipes the player knows. Example: categories give 3 and
        /// 5, sauceIds give 5 and 7, so the list is 3, 5, 7; if 7 is unknown it becomes 3, 5 and
        /// one of them is picked at random.
        /// </summary>
        public static bool PickSauce(out int picked, List<string> sauceCategories, List<int> sauceIds)
        {
            List<int> z = new List<int>();
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.RecipesManager != null)
            {
                foreach (var category in sauceCategories)
                {
                    List<PizzaRecipeBase> recipes = pizzaService.RecipesManager.GetRecipes(category);
                    z.AddRange(recipes.Select(r => r.ID));
                }
            }

            z.AddRange(sauceIds);
            z = z.Distinct().ToList();
            
            if (Game.Services.TryGetService(out PizzaService pizzaService2) && pizzaService2.RecipesManager != null)
                z.RemoveAll(i => !pizzaService2.RecipesManager.IsKnown(PizzaRecipeType.SauceRecipe, i));

            // picked is set before the count check, so callers rely on the return value to know
            // whether it is usable.
            picked = z.RandomElement();
            return z.Count > 0;
        }

        #endregion

        #region Logic
        
        public class SecondsAndQuantity
        {
            public int seconds;
            public float quantity;
        }
        
        private IEnumerator Tick()
        {
            while (true)
            {
                for (int i = 0; i < secondsAndQuantity.Count; i++)
                {
                    secondsAndQuantity[i].seconds += 1;
                }
                
                // Ages advance before the wait, so each stored batch gains a second as soon as the
                // coroutine starts and then one per second.
                yield return new WaitForSeconds(1f);
            }
        }
        
        private void M_MakeSauceEnd(PizzaSauceStats finishedSauce, float finishedSauceQuantity)
        {
            // A batch counts when both pools are empty or its recipe is the picked one; anything
            // else leaves the stored batches untouched.
            if (!(sauceIds.Count == 0 && sauceCategories.Count == 0 || finishedSauce.RecipeID == pickedSauce))
            {
                return;
            }

            float quantity = finishedSauceQuantity;
            int i;
            // Walking backwards keeps Remove from shifting entries that have not been visited yet.
            for (i = secondsAndQuantity.Count - 1; i >= 0; i--)
            {
                // With timeInSeconds 60, a batch aged 59 still adds its quantity while one aged 60
                // is removed for good.
                if (secondsAndQuantity[i].seconds < timeInSeconds)
                {
                    quantity += secondsAndQuantity[i].quantity;
                }
                else
                {
                    secondsAndQuantity.Remove(secondsAndQuantity[i]);
                }
            }

            // Greater or equal: with sauceToMake 10, earlier batches of 4 and 3 plus a new 3 total
            // 10 and complete the quest.
            if (quantity >= sauceToMake)
            {
                Complete();
                return;
            }

            // The new batch starts at age 0 and is stored only when it did not complete the quest.
            SecondsAndQuantity toAdd = new SecondsAndQuantity
            {
                quantity = finishedSauceQuantity
            };
            secondsAndQuantity.Add(toAdd);
        }

        #endregion Logic

        #region SaveLoad
        
        public class MakeSauceInTimePizzaQuestSave : PizzaQuestSave
        {
            public List<SecondsAndQuantity> seconds;
            public int pickedSauce = -1;

            public MakeSauceInTimePizzaQuestSave()
            {
                
            }
            
            public MakeSauceInTimePizzaQuestSave(int questId, float value, List<SecondsAndQuantity> seconds, int pickedSauce) : base(questId, value)
            {
                this.seconds = seconds;
                this.pickedSauce = pickedSauce;
            }
        }

        public override PizzaQuestSave Save()
        {
            // The live list is passed to the save object; no copy is made here.
            return new MakeSauceInTimePizzaQuestSave(Id, value, secondsAndQuantity, pickedSauce);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            if (save is MakeSauceInTimePizzaQuestSave s)
            {
                // Replaces the stored batches and pick with the saved ones; Activate with reset
                // false then keeps them.
                secondsAndQuantity = s.seconds;
                pickedSauce = s.pickedSauce;
            }
        }

        #endregion
    }
}
