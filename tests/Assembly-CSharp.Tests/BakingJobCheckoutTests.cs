using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using Baking;
using WI;
using Xunit;

[Collection("Engine")]
public class BakingJobCheckoutTests : IDisposable
{
	public void Dispose()
	{
		System.IO.File.WriteAllLines("/tmp/p22/log.txt", BakingKitchen.Errors);
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void AtTheDaysEndClientsBuyTheCakesOnTheCounterForTheirIngredientsShippedPricesAndRateThem()
	{
		BakingService baking = BakingKitchen.Enter();
		UnityEngine.Random.InitState(7);
		BakingFormDoughSlot round = BakingKitchen.Form(2100);
		round.AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });
		round.CurrentCake.ModifyBakePoints(180f, round.CurrentCake.BakingParameters.PreferredSecondsTime);
		Cake baked = round.PickCurrentCake();
		BakingFormDoughSlot square = BakingKitchen.Form(2101);
		square.AddIngredients(new Dictionary<int, float> { { 2002, 500f }, { 2004, 300f }, { 2001, 200f } });
		Cake raw = square.PickCurrentCake();
		Assert.True(baked.IsBaked());
		Assert.False(raw.IsBaked());
		float price = baked.GetCost() + raw.GetCost();
		Assert.True(price > 0f);
		BakingKitchen.Checkout(baked, raw);
		float pastryCash = 0f;
		PlayerStats.Me.OnCashChanged += (delta, type) => pastryCash += type == PlayerStats.CashType.PASTRY ? delta : 0f;

		BakingKitchen.EndDay();

		Assert.True(baked == null && raw == null);
		Assert.Equal(price, pastryCash, 2);
		Assert.Equal(1, baking.PlayerStats.GetGatheredReactions(SocialReactionType.Heart));
		Assert.Equal(1, baking.PlayerStats.GetGatheredReactions(SocialReactionType.Sad));
	}
}
