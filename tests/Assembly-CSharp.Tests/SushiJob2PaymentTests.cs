/*
 * Starts the game with the Sushi DLC and checks reward pricing: nigiri 3101 gives 13, maki 3103
 * gives 12, and set 3150 gives 2 × 13 + 12 = 38. Dispose resets the gaming platform after each
 * test.
 */
using System;
using BC.GamingPlatforms;
using Sushi;
using Xunit;

[Collection("Engine")]
public class SushiJob2PaymentTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void ASetIsPricedAtEachElementsIdealRecipeRewardTimesItsCount()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.StartGame();
		var recipes = Game.Configurations.Sushi.Recipes;
		Assert.True(recipes.TryGetSetRecipe(3150, out SushiSet salmonSet));

		// Nigiri: base 10 and 3 for the wasabi; a one-ingredient maki: 12.
		Assert.Equal(13f, SushiDishMoneyMethods.CalculateReward(recipes.GetSushiRecipe(3101)), 3);
		Assert.Equal(12f, SushiDishMoneyMethods.CalculateReward(recipes.GetSushiRecipe(3103)), 3);
		Assert.Equal(2 * 13f + 12f, SushiDishMoneyMethods.CalculateReward(salmonSet), 3);
		Assert.Empty(errors.All);
	}
}
