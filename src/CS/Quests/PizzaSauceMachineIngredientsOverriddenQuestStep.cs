/*
 * Quest step that is skipped unless the kitchen's pizza sauce machine exists and reports
 * overridden current sauce ingredients. Missing kitchen services or a missing machine also mean
 * skip.
 */
using Pizza;

namespace CS.Quests
{
    public class PizzaSauceMachineIngredientsOverriddenQuestStep : QuestStep
    {
        public override bool ShouldSkipStep()
        {
            PizzaSauceMachine machine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>();
            if (machine != null && machine.OverriddenCurrentSauceIngredients)
            {
                return false;
            }

            return true;
        }
    }
}
