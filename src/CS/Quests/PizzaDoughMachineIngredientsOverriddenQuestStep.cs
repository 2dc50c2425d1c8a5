/*
 * Quest step that is skipped unless the kitchen's pizza dough machine exists and reports
 * overridden current dough ingredients. Missing kitchen services or a missing machine also mean
 * skip.
 */
using Pizza;

namespace CS.Quests
{
    public class PizzaDoughMachineIngredientsOverriddenQuestStep : QuestStep
    {
        public override bool ShouldSkipStep()
        {
            PizzaDoughMachine machine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();
            if (machine != null && machine.OverriddenCurrentDoughIngredients)
            {
                return false;
            }

            return true;
        }
    }
}
