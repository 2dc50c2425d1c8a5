/*
 * Adds up the grams of matching products cut in the configured cut type on every cutter machine
 * and completes once the total reaches ingredientsQuantityToMake. Activate hooks each machine's
 * ProductCut event and, on reset, zeroes the total kept in the inherited value; Deactivate removes
 * those handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(
        fileName = "UseCutterPizzaQuest",
        menuName = "Pizza/Quests/UseCutterPizzaQuest")]
    public class UseCutterPizzaQuest : PizzaQuest
    {
        [SerializeField] private BemarInsidesType cutType;
        [SerializeField] private int ingredientsQuantityToMake;
        [SerializeField] private List<int> ingredientIds;
        [SerializeField] private List<string> ingredientCategories;
        
        protected override object[] GetLocalizationParams()
        {
            return new object[] {value, ingredientsQuantityToMake, cutType};
        }
        
        public override string GetDebug()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("value: ").Append(value).AppendLine()
                .Append("cutType: ").Append(cutType).AppendLine()
                .Append("ingredientsQuantityToMake: ").Append(ingredientsQuantityToMake).AppendLine()
                .Append("ingredientIds: ").AppendLine();
            foreach (var id in ingredientIds)
            {
                builder.Append(id).Append(" ");
            }

            builder.Append("ingredientCategories").AppendLine();
            foreach (var cat in ingredientCategories)
            {
                builder.Append(cat).Append(" ");
            }

            return builder.ToString();
        }
        
        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);
            var machines =
                Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>() ??
                new List<CutterMachine>();
            foreach (var machine in machines)
            {
                machine.ProductCut += M_ProductCut;
            }

            if (reset)
            {
                value = 0;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            var machines =
                Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>() ??
                new List<CutterMachine>();
            foreach (var machine in machines)
            {
                machine.ProductCut -= M_ProductCut;
            }
        }

        private void M_ProductCut(int id, float gramsQuantity, BemarInsidesType cutType)
        {
            // A different cut type returns before any product lookup.
            if(this.cutType != cutType)
            {
                return;
            }
            
            bool isForMe = false;
            if (ingredientIds.Contains(id))
            {
                isForMe = true;
            }

            // Categories come from the product configuration under the "pizza" key; sharing any
            // one with the configured categories is enough.
            List<string> categories = Game.Configurations.Common.Products.GetProductCategories(id, "pizza");
            if (ingredientCategories.Intersect(categories).Count() > 0)
            {
                isForMe = true;
            }

            // Empty ID and category pools accept every product cut in the right type.
            if (ingredientIds.Count == 0 && ingredientCategories.Count == 0)
            {
                isForMe = true;
            }

            if (isForMe)
            {
                // Grams accumulate across cuts; with a target of 500, cuts of 200 and 350 reach
                // 550 and complete the quest.
                value += gramsQuantity;

                if (value >= ingredientsQuantityToMake)
                {
                    Complete();
                }
            }
        }
    }
}
