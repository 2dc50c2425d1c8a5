using Sushi;
using Sushi.Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiJob2PaymentTests
{
	[Fact]
	public void ASetIsPricedAtEachElementsIdealRecipeRewardTimesItsCountAndUnknownRecipesAddNothing()
	{
		SushiRecipe nigiri = SushiJobWorld.Recipe(1, SushiRecipe.Type.Nigiri, Rarity.Common, 100);
		JsonUtility.FromJsonOverwrite("{\"requiresWasabi\":true}", nigiri);
		SushiRecipe sashimi = SushiJobWorld.Recipe(2, SushiRecipe.Type.Sashimi, Rarity.Common, 200);
		SushiJobWorld.Start(new[] { nigiri, sashimi });
		SushiJobWorld.Set(Game.Configurations.Sushi.DishRewards, "ConfigData", JsonUtility.FromJson<SushiDishRewardsConfigurationData>(
			"{\"moneyRewards\":{\"sashimiBaseReward\":8,\"nigiriBaseReward\":10,\"nigiriWasabiReward\":3,\"nigiriMistakeInArtRewardPenalty\":4}}"));
		var set = ScriptableObject.CreateInstance<SushiSet>();
		JsonUtility.FromJsonOverwrite("{\"recipeId\":50,\"sushiSetElements\":[{\"recipeId\":1,\"productCount\":2},{\"recipeId\":2,\"productCount\":3},{\"recipeId\":99,\"productCount\":1}]}", set);

		Assert.Equal(13f, SushiDishMoneyMethods.CalculateReward(nigiri), 3);
		Assert.Equal(2 * 13f + 3 * 8f, SushiDishMoneyMethods.CalculateReward(set), 3);
	}
}
