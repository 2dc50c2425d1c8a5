/*
 * Announces a recipe's progress over the intercom. Update watches the assigned recipe and sends
 * the start, one-minute and overtime messages at most once each. When the recipe ends, EndAction
 * picks a fail, refund or success message from the latest recipe history entry. Initialize sets
 * needsRecipe, so the owning event hands this action its recipe through SetRecipe.
 */
using WI;

public class DishInformer : BaseCsimEventAction
{
    public string S_DishStart;

    public string S_DishOneMinue;

    public string S_DishSuccess;

    public string S_DishRefund;

    public string S_DishFail;

    public string S_DishOvertime;

    private bool reminderShowed;

    private bool orderShowed;

    private bool timedShowed;

    private bool orderReminded;

    private bool overtimeShowed;

    public override void Initialize(CsimEventAction cEvent)
    {
        // The refund text is read here together with the other dish texts.
        base.Initialize(cEvent);
        S_DishStart = cEvent.GetStringPropertyValue("S_DishStart");
        S_DishOneMinue = cEvent.GetStringPropertyValue("S_DishOneMinue");
        S_DishSuccess = cEvent.GetStringPropertyValue("S_DishSuccess");
        S_DishRefund = cEvent.GetStringPropertyValue("S_DishRefund");
        S_DishFail = cEvent.GetStringPropertyValue("S_DishFail");
        S_DishOvertime = cEvent.GetStringPropertyValue("S_DishOvertime");
        needsRecipe = true;
        initialized = true;
    }

    public override void Update(float pTime)
    {
        if (!initialized)
        {
            return;
        }
        // Until a recipe is assigned nothing happens, and the action never finishes.
        if (assignedRecipe != null)
        {
            if (assignedRecipe.started && assignedRecipe.recipe.timeStage == Recipes.RecipeTimeStage.STARTED && !orderShowed)
            {
                EventsManager.Me.CreateIntercomCustomEvent(S_DishStart, Intercom.Speaker.Waiter, Intercom.Attitude.Neutral);
                orderShowed = true;
            }
            // Fires once the estimate minus the elapsed time drops under 60 seconds. For example,
            // 300 and 245 leave 55, which triggers it. An already negative remainder triggers it
            // too.
            if (assignedRecipe.started && assignedRecipe.recipe.EstimatedTime - assignedRecipe.recipe.currentTime < 60f && !orderReminded)
            {
                EventsManager.Me.CreateIntercomCustomEvent(S_DishOneMinue, Intercom.Speaker.Waiter, Intercom.Attitude.Negative);
                orderReminded = true;
            }
            if (assignedRecipe.started && assignedRecipe.recipe.timeStage == Recipes.RecipeTimeStage.OVERTIME && !overtimeShowed)
            {
                EventsManager.Me.CreateIntercomCustomEvent(S_DishOvertime, Intercom.Speaker.Waiter, Intercom.Attitude.Negative);
                overtimeShowed = true;
            }
            // Unlike the checks above, the end check does not require started.
            if (assignedRecipe.recipe.timeStage == Recipes.RecipeTimeStage.ENDED)
            {
                EndAction();
            }
        }
    }

    public override void EndAction()
    {
        // The ended recipe is taken to be the last history entry. An empty history throws on index
        // -1.
        Recipes.RecipeHistory recipeHistory = PlayerStats.Me.recipesHistory[PlayerStats.Me.recipesHistory.Count - 1];
        // Failure is checked first, so a failed dish never gets the refund or success text.
        // Otherwise a refund flag, or stars at or below DishRefundLevel, selects the refund text.
        if (recipeHistory.failed)
        {
            EventsManager.Me.CreateIntercomCustomEvent(S_DishFail, Intercom.Speaker.Waiter, Intercom.Attitude.Negative);
        }
        else if (recipeHistory.refundNeeded || recipeHistory.stars <= Constants.Me.DishRefundLevel)
        {
            EventsManager.Me.CreateIntercomCustomEvent(S_DishRefund, Intercom.Speaker.Waiter, Intercom.Attitude.Negative);
        }
        else
        {
            EventsManager.Me.CreateIntercomCustomEvent(S_DishSuccess, Intercom.Speaker.Waiter, Intercom.Attitude.Positive);
            // Only the success branch sets grantExperience, which the owning event exposes through
            // ShouldGrantExperience.
            grantExperience = true;
        }
        base.EndAction();
    }
}
