/*
 * Text colors; None is an alias of Normal, and both are 0.
 */
namespace RecipesComponentData {
    public enum TextColor {
        Normal,
        None = Normal,
        Orange,
        Green,
        Grey,
        ShelterOrange
    }
}
