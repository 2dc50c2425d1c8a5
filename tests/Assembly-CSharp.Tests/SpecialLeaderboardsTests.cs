/*
 * Checks ParseRecipeLeaderboardKey: a prefix-plus-ID key yields the ID, while the Christmas
 * board's name or a non-numeric suffix yields -1.
 */
using Xunit;

public class SpecialLeaderboardsTests
{
	[Fact]
	public void RecipeLeaderboardKeysGiveTheRecipeIdAfterTheFirstUnderscoreElseMinusOne()
	{
		Assert.Equal(12, LeaderboardsManager.ParseRecipeLeaderboardKey(LeaderboardsManager.recipeLeaderboardPrefix + 12));
		Assert.Equal(-1, LeaderboardsManager.ParseRecipeLeaderboardKey(LeaderboardsManager.christmasLeaderboardName));
		Assert.Equal(-1, LeaderboardsManager.ParseRecipeLeaderboardKey("RecipeLeaderboard_x"));
	}
}
