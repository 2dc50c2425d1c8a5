/*
 * Display modes of the TV UI; Off is the zero value, so it is the default.
 */
namespace CS.GUI.TV {
    public enum TVUIMode
    {
        Off,
        IconGrid,
        RecipeInfo,
        Video
    }
}
