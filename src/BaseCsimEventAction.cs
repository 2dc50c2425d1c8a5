/// <summary>
/// Base for event actions. Update calls EndAction while the action is initialized and not finished,
/// and the default EndAction only marks it finished, so a plain action completes on its first
/// update after Initialize. SetRecipe with a Recipe reuses the existing RecipeStart holder or
/// creates one with 0f. The RecipeStart overload replaces the holder outright.
/// </summary>
public abstract class BaseCsimEventAction
{
    public string Name;

    public bool IsFinished;

    public bool initialized;

    public bool needsRecipe;

    protected RecipesManager.RecipeStart assignedRecipe;

    public bool grantExperience;

    public virtual void EndAction()
    {
        IsFinished = true;
    }

    public virtual void Initialize(CsimEventAction cEvent)
    {
        initialized = true;
    }

    public virtual void Update(float pTime)
    {
        if (initialized && !IsFinished)
        {
            EndAction();
        }
    }

    public virtual void SetRecipe(Recipe r)
    {
        if (assignedRecipe != null)
        {
            assignedRecipe.recipe = r;
        }
        else
        {
            assignedRecipe = new RecipesManager.RecipeStart(r, 0f);
        }
    }

    public virtual void SetRecipe(RecipesManager.RecipeStart r)
    {
        assignedRecipe = r;
    }

    public virtual RecipesManager.RecipeStart GetRecipe()
    {
        return assignedRecipe;
    }

    public virtual void SetData(object[] pars)
    {
    }
}
