/*
 * Once per day, adds timeToAdd (60 by default) to the current recipes. Minimal level becomes
 * int.MaxValue when recipe time is unconstrained.
 */
using UnityEngine;
using LanleTix;

public class TimeEnhancerPerk : OncePerDayPerk
{
    public override int MinimalLvL => Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false ? int.MaxValue : base.MinimalLvL;


    [SerializeField] private float timeToAdd = 60f;


    public void Execute()
    {
        if (!IsUnlock)
        {
            Debug.Log("Perk not unlocked");
            return;
        }

        RecipesManager.Me.AddTimeToCurrentRecipes(timeToAdd);

        PerkUsed();
    }
}
