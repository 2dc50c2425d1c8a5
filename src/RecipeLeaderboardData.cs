/// <summary>
/// Plain holder pairing a recipe ID with its global, local and user scores.
/// </summary>
public class RecipeLeaderboardData
{
    public int recipeID;

    public int topGlobalScore;

    public int topLocalScore;

    public int userScore;
}
