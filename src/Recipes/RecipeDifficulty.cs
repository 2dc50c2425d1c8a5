/*
 * Difficulties start at 1, so default(RecipeDifficulty), which is 0, matches no member.
 */
namespace Recipes {
    public enum RecipeDifficulty
    {
        Easy = 1,
        Medium = 2,
        Hard = 3
    } 
}
