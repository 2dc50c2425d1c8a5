/*
 * Resets one recipe's time once per day. Minimal level becomes int.MaxValue when recipe time is
 * unconstrained.
 */
using UnityEngine;
using LanleTix;

public class ResetDishTimePerk : OncePerDayPerk
{
    public override int MinimalLvL => Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false ? int.MaxValue : base.MinimalLvL;

    public void Execute(Recipe toReset)
    {
        if (!IsUnlock)
        {
            Debug.Log("Perk not unlocked");
            return;
        }

        if (toReset != null)
        {
            RecipesManager.Me.ResetRecipeTime(toReset);
        }

        // Marks the perk used even when the recipe is null.
        PerkUsed();
    }
}
