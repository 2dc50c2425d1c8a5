/*
 * Starts a recipe for a dinner guest through the game's RecipesManager, first ending the guest's
 * current recipe when one is set; registers itself as a dinner module in Awake and does nothing on
 * initialization or default data.
 */
using UnityEngine;

public class ChristmasDinnerRecipesManager : MonoBehaviour, IChristmasDinnerModule
{
    public void Initialize() 
    { 
    }

    public Recipe StartRecipe(ChristmasDinnerGuest guest, Recipe recipe)
    {
        if (guest.Recipe != null)
        {
            LanleTix.TemporalSingleton<RecipesManager>.Me?.EndRecipe(guest.Recipe, false, null, -1, true, false, true);
        }

        // Returns null when no RecipesManager instance exists.
        return LanleTix.TemporalSingleton<RecipesManager>.Me?.StartRecipe(recipe);
    }

    public void SetDefaultData()
    {
        
    }

    private void Awake()
    {
        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerRecipesManager>(this);
    }
}
