/*
 * Counts how much of one picked sauce recipe the sauce machines produce and completes once the
 * running total reaches sauceQuantityToMake. It reuses the random pick of a known recipe from
 * MakeSauceInTimePizzaQuest.PickSauce, keeps the total in the inherited value, and saves only the
 * picked recipe beside the base save data. Batches count only between Activate, which hooks every
 * sauce machine's end-of-batch event, and Deactivate, which removes those handlers.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(
        fileName = "MakeSaucePizzaQuest",
        menuName = "Pizza/Quests/MakeSaucePizzaQuest")]
    public class MakeSaucePizzaQuest : PizzaQuest
    {
        [SerializeField] private int sauceQuantityToMake;
        [SerializeField] private List<int> sauceIds;
        [SerializeField] private List<string> sauceCategories;
        
        /// <summary>
        /// Stays -1 until a reset activation picks a sauce; a failed pick keeps the previous value.
        /// </summary>
        private int pickedSauce = -1;

        protected override object[] GetLocalizationParams()
        {
            return new object[] {value, sauceQuantityToMake, Localization.Get("saucePizzaRecipe_" + pickedSauce)};
        }

        public override string GetDebug()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("value: ").Append(value).AppendLine()
                .Append("sauceQuantityToMake: ").Append(sauceQuantityToMake).AppendLine()
                .Append("pickedSauce: ").Append(pickedSauce).AppendLine()
                .Append("sauceIds: ").AppendLine();
            foreach (var id in sauceIds)
            {
                builder.Append(id).Append(" ");
            }

            builder.AppendLine().Append("sauceCategories").AppendLine();
            foreach (var cat in sauceCategories)
            {
                builder.Append(cat).Append(" ");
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

            if (reset)
            {
                // The pick happens only on reset, so a resumed quest keeps the pick restored by
                // Load.
                if (MakeSauceInTimePizzaQuest.PickSauce(out int picked, sauceCategories, sauceIds))
                {
                    pickedSauce = picked;
                }

                value = 0;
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
        }

        private void M_MakeSauceEnd(PizzaSauceStats sauce, float quantity)
        {
            bool isForMe = false;
            // The two checks are independent: with both pools empty any batch counts, otherwise
            // only the picked recipe does.
            if (sauceIds.Count == 0 && sauceCategories.Count == 0)
            {
                isForMe = true;
            }

            if (sauce.RecipeID == pickedSauce)
            {
                isForMe = true;
            }

            if (isForMe)
            {
                // value accumulates batch quantities; with a target of 5, batches of 2.5 and 2.5
                // complete the quest on the second one.
                value += quantity;

                if (value >= sauceQuantityToMake)
                {
                    Complete();
                }
            }
        }
        
        #region SaveLoad
        
        public class MakeSaucePizzaQuestSave : PizzaQuestSave
        {
            public int pickedSauce = -1;

            public MakeSaucePizzaQuestSave()
            {
                
            }
            
            public MakeSaucePizzaQuestSave(int questId, float value, int pickedSauce) : base(questId, value)
            {
                this.pickedSauce = pickedSauce;
            }
        }

        public override PizzaQuestSave Save()
        {
            // Only the pick is added here; the running total travels through the base save.
            return new MakeSaucePizzaQuestSave(Id, value, pickedSauce);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            if (save is MakeSaucePizzaQuestSave s)
            {
                // base.Load restores the running total, so only the pick is read here.
                pickedSauce = s.pickedSauce;
            }
        }

        #endregion
    }
}
