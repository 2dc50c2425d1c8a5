/*
 * Counts ingredient quantity placed into containers by hand and completes once the total reaches
 * ingredientsQuantityToAdd. Activate subscribes to the static ProductAdded event and zeroes the
 * count on reset; Deactivate unsubscribes.
 */
namespace Pizza
{
    using System;
    using System.Text;
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenuAttribute(fileName = "AddToBemarPizzaQuest", menuName = "Pizza/Quests/AddToBemarPizzaQuest")]
    public class AddToBemarPizzaQuest : PizzaQuest
    {
        [SerializeField]
        private int ingredientsQuantityToAdd;
        [SerializeField]
        private List<int> ingredientIds;
        [SerializeField]
        private List<string> ingredientCategories;

        protected override object[] GetLocalizationParams()
        {
            // Format arguments: {0} is the quantity counted so far, {1} the target.
            return new object[] { value, ingredientsQuantityToAdd };
        }

        public override string GetDebug()
        {
            var sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine();
            sb.Append("ingredientsQuantityToAdd: ").Append(ingredientsQuantityToAdd).AppendLine();
            sb.Append("productsIds: ").AppendLine();
            foreach (var item in ingredientIds)
            {
                sb.Append(item).Append(" ");
            }
            sb.Append("productsCategories").AppendLine();
            foreach (var item in ingredientCategories)
            {
                sb.Append(item).Append(" ");
            }

            return sb.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            BemarContainsComponent.ProductAdded += BemarContainsComponent_ProductAdded;

            if (reset)
            {
                value = 0;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            BemarContainsComponent.ProductAdded -= BemarContainsComponent_ProductAdded;
        }

        private void BemarContainsComponent_ProductAdded(BemarBase bemarBase, int productId, BemarContainsComponent.AddType addType, float quantity)
        {
            // Additions of any other AddType are not counted.
            if (addType != BemarContainsComponent.AddType.ByHand)
            {
                return;
            }

            // A product counts if its id is listed, if one of its "pizza" categories is listed, or
            // if both filter lists are empty, in which case every product counts.
            bool shouldAdd = false;

            if (ingredientIds.Contains(productId))
            {
                shouldAdd = true;
            }

            var productCategories = Game.Configurations.Common.Products.GetProductCategories(productId, "pizza");
            if (ingredientCategories.Intersect(productCategories).Count() > 0)
            {
                shouldAdd = true;
            }
            if (ingredientIds.Count == 0 && ingredientCategories.Count == 0)
            {
                shouldAdd = true;
            }

            if (shouldAdd)
            {
                // Quantity is truncated on each addition before summing, so adding 2.7 counts 2
                // and adding 0.5 counts nothing.
                value += (int)quantity;

                // Example: with a target of 5, additions of 2 and then 3 reach 5 on the second one
                // and complete the quest.
                if (value >= ingredientsQuantityToAdd)
                {
                    Complete();
                }
            }
        }
    }
}
