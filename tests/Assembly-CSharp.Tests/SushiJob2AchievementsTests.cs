using BC.GamingPlatforms;
using Sushi;
using Sushi.Achievements;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiJob2AchievementsTests
{
	private static bool Unlocked(string achievement)
	{
		GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(achievement, out bool unlocked);
		return unlocked;
	}

	[Fact]
	public void ALegendaryUnlockGrantsTheGachaGuruAndTheLastRecipeGrantsTheSushiMaster()
	{
		SushiRecipe legendary = SushiJobWorld.Recipe(1, SushiRecipe.Type.Nigiri, Rarity.Legendary, 100);
		SushiRecipe common = SushiJobWorld.Recipe(2, SushiRecipe.Type.Nigiri, Rarity.Common, 200);
		SushiGameService sushi = SushiJobWorld.Start(new[] { legendary, common });
		new GameObject("GameManager").AddComponent<GameManager>();
		GamingPlatformManager.Reset();
		var tracker = new RecipesAchievementTracker();
		tracker.Init();
		try
		{
			Assert.False(Unlocked("DLC_SUSHI_SUSHI_MASTER"));

			sushi.Recipes.UnlockRecipe(1);
			Assert.True(Unlocked("DLC_SUSHI_GACHA_GURU"));
			Assert.False(Unlocked("DLC_SUSHI_SUSHI_MASTER"));

			sushi.Recipes.UnlockRecipe(2);
			Assert.True(Unlocked("DLC_SUSHI_SUSHI_MASTER"));
		}
		finally
		{
			tracker.Deinit();
			GamingPlatformManager.Reset();
		}
	}
}
