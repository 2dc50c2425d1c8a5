/*
 * Recipe packages with explicit values from 1 to 10; the default value 0 matches no package, so a
 * zero value can be told apart from every real one.
 */
namespace Recipes {
    public enum RecipePackage
    {
        Classic = 1,
        American = 2,
        Chinese = 3,
        Oktoberfest = 4,
        Halloween = 5,
        PelneLor = 6,
        Christmas = 7,
        Valentines2022 = 8,
        BBQ = 9,
        Shelter = 10
    }
}
