/*
 * Completes the quest after pizzaToMake pizzas leave the oven containing a chosen ingredient. A
 * reset activation picks one unlocked product at random from ingredientIds and
 * ingredientCategories. It then collects that product's sliced variants for every BemarInsidesType
 * except Sauce into alternativeIngredients, so a pizza with the base product or any variant
 * counts. OnPizzaMade, driven by the oven's removal event, counts each pizza GlobalId at most
 * once, and Save and Load carry the pick, the variants and the contributed ids.
 */
using UnityEngine;
using Pizza;
using System.Collections.Generic;
using Pizza.Configuration;
using System.Linq;
using System.Text;
using LanleTix;

namespace Pizza
{
    [CreateAssetMenu(fileName = "MakePizzaPizzaQuest", menuName = "Pizza/Quests/MakePizzaPizzaQuest")]
    public class MakePizzaPizzaQuest : PizzaQuest
    {
        [SerializeField] private int pizzaToMake;
        [SerializeField] private bool resetWhenNotMatched;
        [SerializeField] private List<int> ingredientIds;
        [SerializeField] private List<string> ingredientCategories;

        /// <summary>
        /// Stays -1 until an ingredient is picked; it forms the "product_" localization key passed
        /// as the third parameter.
        /// </summary>
        private int pickedIngredient = -1;
        private List<int> alternativeIngredients = new List<int>();
        /// <summary>
        /// Entries are added in OnPizzaMade and replaced only by Load.
        /// </summary>
        private List<int> alreadyContributingIDs = new List<int>();

        protected override object[] GetLocalizationParams()
        {
            return new object[] { value, pizzaToMake, Localization.Get("product_" + pickedIngredient) };
        }

        public override string GetDebug()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine()
            .Append("pizzaToMake: ").Append(pizzaToMake).AppendLine()
            .Append("resetWhenNotMatched: ").Append(resetWhenNotMatched).AppendLine()
            .Append("pickedIngredient: ").Append(pickedIngredient).AppendLine()
            .Append("ingredientIds: ").AppendLine();
            foreach (var id in ingredientIds)
            {
                sb.Append(id).Append(" ");
            }
            sb.Append("ingredientCategories").AppendLine();
            foreach (var category in ingredientCategories)
            {
                sb.Append(category).Append(" ");
            }
            return sb.ToString();
        }

        public override void Activate(System.Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            var furnance = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (furnance != null)
            {
                furnance.PizzaRemovedFromFurnance += OnPizzaMade;
            }

            if (reset)
            {
                value = 0;

                var config = Game.Configurations.Pizza.SlicedProducts;
                // When nothing is pickable, pickedIngredient and alternativeIngredients are left
                // as they were.
                if (PickIngredient(out var picked))
                {
                    if (config.TryFindProductDefinition(picked, out var productDefinition))
                    {
                        // Every insides type except Sauce is tried; types with no sliced data for
                        // the product are skipped.
                        var insidesTypes = (BemarInsidesType[])System.Enum.GetValues(typeof(BemarInsidesType));
                        foreach (var type in insidesTypes)
                        {
                            if (type != BemarInsidesType.Sauce)
                            {
                                if (config.TryFindSlicedProductData(productDefinition.ProductID, type, out var bemarData))
                                {
                                    alternativeIngredients.Add(bemarData.ProductID);
                                }
                            }
                        }
                    }

                    pickedIngredient = picked;
                    // The picked product itself is added last, so the product in its own form also
                    // counts.
                    alternativeIngredients.Add(pickedIngredient);
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Clears the matching set; a reset activation or Load refills it.
            alternativeIngredients.Clear();

            var furnance = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (furnance != null)
            {
                furnance.PizzaRemovedFromFurnance -= OnPizzaMade;
            }
        }

        bool PickIngredient(out int picked)
        {
            // Category products come first, then the explicit ids; Distinct removes products
            // listed both ways, so none is weighted twice in the random pick.
            List<int> pickableItems = new List<int>();
            foreach (var ingrCategory in ingredientCategories)
            {
                var category = Game.Configurations.Common.Products.GetProductsCategory("pizza", ingrCategory);
                if (category != null) pickableItems.AddRange(category.ProductsIDs);
            }

            pickableItems.AddRange(ingredientIds);
            pickableItems = pickableItems.Distinct().ToList();

            if (PizzaProductsManager.Me != null)
            {
                // Locked products are removed only when a products manager instance exists;
                // without one, every listed product stays pickable.
                pickableItems.RemoveAll(i => !PizzaProductsManager.Me.IsProductUnlocked(i));
            }

            // The draw happens before the emptiness check; the caller uses picked only when the
            // method returns true.
            picked = pickableItems.RandomElement();
            return pickableItems.Count > 0;
        }

        void OnPizzaMade(PizzaBase pizzaBase)
        {
            // Keeps the same pizza from raising value twice if the removal event fires for it
            // again.
            if (alreadyContributingIDs.Contains(pizzaBase.GlobalId))
            {
                Debug.LogWarning("This pizza already contributed to this quest. Early return.");
                return;
            }

            alreadyContributingIDs.Add(pizzaBase.GlobalId);

            // With no ids and no categories configured, every pizza is a match; otherwise at least
            // one attached product must be the pick or one of its variants.
            var success = ingredientIds.Count == 0 && ingredientCategories.Count == 0;

            if (pizzaBase.PizzaIngredientsComponent.AttachedProducts.Any(p => alternativeIngredients.Contains(p.ProductID)))
                success = true;

            if (success)
            {
                value++;
                if (value >= pizzaToMake)
                {
                    // Clearing the variants after completion means later pizzas no longer match
                    // unless both filter lists are empty.
                    alternativeIngredients.Clear();
                    Complete();
                }
            }
            else if (resetWhenNotMatched)
                value = 0;
        }

        public override PizzaQuestSave Save()
        {
            // The save constructor copies alternativeIngredients but stores alreadyContributingIDs
            // as the same list.
            return new MakePizzaPizzaQuestSave(Id, value, pickedIngredient, alternativeIngredients, alreadyContributingIDs);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            MakePizzaPizzaQuestSave makePizzaQuestSave;
            if ((makePizzaQuestSave = save as MakePizzaPizzaQuestSave) != null)
            {
                pickedIngredient = makePizzaQuestSave.pickedIngredient;
                alternativeIngredients = makePizzaQuestSave.alternativeIngredients;
                alreadyContributingIDs = makePizzaQuestSave.alreadyContributingIDs;
            }
        }

        public class MakePizzaPizzaQuestSave : PizzaQuestSave
        {
            public int pickedIngredient = -1;
            public List<int> alternativeIngredients = new List<int>();
            public List<int> alreadyContributingIDs = new List<int>();

            public MakePizzaPizzaQuestSave() { }

            public MakePizzaPizzaQuestSave(int questId, float value, int pickedIngredient, List<int> alternativeIngredients, List<int> alreadyContributingIDs) : base(questId, value)
            {
                this.pickedIngredient = pickedIngredient;
                this.alternativeIngredients = new List<int>(alternativeIngredients);
                this.alreadyContributingIDs = alreadyContributingIDs;
            }
        }
    }
}
