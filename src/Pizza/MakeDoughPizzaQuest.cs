/*
 * Adds the mass of each matching dough made by the kitchen's dough machines to value and completes
 * the quest once value reaches doughQuantityToMake. A dough matches by recipe id, by sharing a
 * category with its dough recipe, or automatically when no ids or categories are configured. Apart
 * from a reset activation, this class never resets progress.
 */
using UnityEngine;
using Pizza;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Pizza
{
    [CreateAssetMenu(fileName = "MakeDoughPizzaQuest", menuName = "Pizza/Quests/MakeDoughPizzaQuest")]
    public class MakeDoughPizzaQuest : PizzaQuest
    {
        [SerializeField] private int doughQuantityToMake;
        [SerializeField] private List<int> doughIds;
        [SerializeField] private List<string> doughCategories;

        protected override object[] GetLocalizationParams()
        {
            return new object[] { value, doughQuantityToMake };
        }

        public override string GetDebug()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine()
            .Append("doughQuantityToMake: ").Append(doughQuantityToMake).AppendLine()
            .Append("doughIds: ").AppendLine();
            foreach (var doughId in doughIds)
            {
                sb.Append(doughId).Append(" ");
            }
            sb.Append("doughCategories").AppendLine();
            foreach (var category in doughCategories)
            {
                sb.Append(category).Append(" ");
            }
            return sb.ToString();
        }

        public override void Activate(System.Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            // Missing kitchen services give an empty list, so activation then subscribes to no
            // machines.
            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false) ?? new List<PizzaDoughMachine>();
            foreach (var machine in doughMachines)
            {
                machine.DoughMade += M_MakeDoughEnd;
            }

            if (reset)
                value = 0;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false) ?? new List<PizzaDoughMachine>();
            foreach (var machine in doughMachines)
            {
                machine.DoughMade -= M_MakeDoughEnd;
            }
        }

        void M_MakeDoughEnd(PizzaDough dough)
        {
            var success = false;

            // The three checks below only ever set success to true, so any one of them is enough.
            if (doughIds.Contains(dough.PizzaDoughStats.RecipeID))
                success = true;

            var recipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe, dough.PizzaDoughStats.RecipeID);
            if (recipe != null)
            {
                if (doughCategories.Intersect(recipe.Categories).Count() > 0)
                    success = true;
            }

            // Empty filters accept every dough.
            if (doughIds.Count == 0 && doughCategories.Count == 0)
                success = true;

            if (success)
            {
                // Mass is added, not a count: with doughQuantityToMake 10, doughs of mass 4
                // complete the quest on the third one, at 12.
                value += dough.GetMass;
                if (value >= doughQuantityToMake)
                    Complete();
            }
        }
    }
}
