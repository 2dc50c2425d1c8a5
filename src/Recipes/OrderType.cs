/*
 * Order kinds; Standard is the zero value, so it is the default.
 */
namespace Recipes {
    public enum OrderType
    {
        Standard,
        Contest,
        Critic,
        Derper,
        Gourmet,
        Hastend,
    }
}
