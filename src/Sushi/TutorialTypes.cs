/*
 * Sushi tutorial topics, covering cooking steps, ingredients, dish add-ons and evaluation,
 * progression, the phone apps and day phases.
 */
namespace Sushi {
    public enum TutorialTypes {
        MakingRice,
        MakingMaki,
        MakingNigiri,
        MakingTamagoyaki,
        MakingTempura,
        UsingRecipes,
        MakiIngredients,
        NigiriIngredients,
        Sashimi,
        UsingWasabi,
        RegularDishes,
        SpecialDishes,
        Purchasing,
        DishAdditions,
        DishEvaluation,
        ExpPoints,
        Perks,
        GachaApp,
        Contacts,
        TutorialApp,
        DayPhases
    }
}
