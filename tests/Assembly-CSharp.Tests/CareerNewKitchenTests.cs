using CS.GUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerNewKitchenTests
{
	[Fact]
	public void ANewCareerTakesItsFirstOrderWithNoPlateAndGoesBankruptAtAnOrderOnlyOnceItCannotBuyOne()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// No plate lies in the kitchen; the plate stack sells one for less than the cash.
		Assert.Equal(0, PlateCounter.Me.PlatesCount);

		SpecialModeScene.PassPreparation();
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > 0, 3000));
		EngineLoop.Step(2);
		Assert.False(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.False(BankruptAnimation.Me.gameObject.activeSelf);

		// With the cash below a plate's price, the next order bankrupts the kitchen.
		PlayerStats.Me.ForceSetCash(Game.Configurations.Common.Prices.GetPrice(100, AssetBundleType.CONTAINERS) - 1f);
		int orders = RecipesManager.Me.currentRecipes.Count;
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > orders, 20000));
		Assert.True(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.True(BankruptAnimation.Me.gameObject.activeSelf);
		Assert.Empty(errors.All);
	}
}
