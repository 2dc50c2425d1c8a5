/*
 * Groups event actions and tracks when the whole event completes. Update walks the actions in list
 * order and stops at the first unfinished one, so an action is only updated once every action
 * before it has finished. The recipe setters pass a recipe only to actions flagged as needing one.
 * GetRecipe returns the recipe of the first such action that holds one.
 */
using System.Collections.Generic;
using System.Linq;

public class BaseCsimEvent
{
    public int ID;

    public List<BaseCsimEventAction> actions;

    private int _currentActionID;

    public bool isCompleted;

    public float delayTime;

    public int eventPriority;

    public bool RequiresRecipe => actions.Any((BaseCsimEventAction p) => p.needsRecipe);

    public bool ShouldGrantExperience => actions.Any((BaseCsimEventAction p) => p.grantExperience);

    public BaseCsimEvent()
    {
        actions = new List<BaseCsimEventAction>();
    }

    /// <summary>
    /// Finished actions are updated again on each tick. An empty action list counts as completed on
    /// the first call.
    /// </summary>
    public void Update(float pTime)
    {
        bool allFinished = true;
        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].Update(pTime);
            if (!actions[i].IsFinished)
            {
                allFinished = false;
                break;
            }
        }
        isCompleted = allFinished;
    }

    public void SetRecipe(Recipe r)
    {
        actions.ForEach(delegate (BaseCsimEventAction d)
        {
            if (d.needsRecipe)
            {
                d.SetRecipe(r);
            }
        });
    }

    public void SetRecipe(RecipesManager.RecipeStart r)
    {
        actions.ForEach(delegate (BaseCsimEventAction d)
        {
            if (d.needsRecipe)
            {
                d.SetRecipe(r);
            }
        });
    }

    public RecipesManager.RecipeStart GetRecipe()
    {
        // Actions that need a recipe but still hold null are skipped. Null is returned only when
        // no such action has a recipe.
        BaseCsimEventAction baseCsimEventAction = actions.FirstOrDefault((BaseCsimEventAction d) => d.needsRecipe && d.GetRecipe() != null);
        if (baseCsimEventAction == null)
        {
            return null;
        }
        return baseCsimEventAction.GetRecipe();
    }
}
