/*
 * Covers checkout at the bakery counter and the clients who buy there. One test seeds the random
 * generator, places a baked cake and a raw cake at checkout and ends the day. It then checks that
 * PASTRY cash equals the two cakes' costs and that one Heart and one Sad reaction were gathered.
 * The other tests create BakingClient objects directly to check hashtag matching and how many
 * guests and portions a client is given across twenty seeds.
 */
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
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void AtTheDaysEndClientsBuyTheCakesOnTheCounterForTheirIngredientsShippedPricesAndRateThem()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		// A fixed seed makes the clients generated at the day's end, and their reactions,
		// repeatable.
		UnityEngine.Random.InitState(7);
		BakingFormDoughSlot round = BakingKitchen.Form(2100);
		round.AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });
		// Heating at 180 for the preferred time bakes the round cake, while the square cake is
		// picked up raw.
		round.CurrentCake.ModifyBakePoints(180f, round.CurrentCake.BakingParameters.PreferredSecondsTime);
		Cake baked = round.PickCurrentCake();
		BakingFormDoughSlot square = BakingKitchen.Form(2101);
		square.AddIngredients(new Dictionary<int, float> { { 2002, 500f }, { 2004, 300f }, { 2001, 200f } });
		Cake raw = square.PickCurrentCake();
		Assert.True(baked.IsBaked());
		Assert.False(raw.IsBaked());
		// The expected takings are the two cakes' costs, so both cakes must be sold.
		float price = baked.GetCost() + raw.GetCost();
		Assert.True(price > 0f);
		BakingKitchen.Checkout(baked, raw);
		float pastryCash = 0f;
		// Only PASTRY cash changes are counted, which leaves out any other income at the day's
		// end.
		PlayerStats.Me.OnCashChanged += (delta, type) => pastryCash += type == PlayerStats.CashType.PASTRY ? delta : 0f;

		BakingKitchen.EndDay();

		Assert.True(baked == null && raw == null);
		Assert.Equal(price, pastryCash, 2);
		// The two cakes bring one Heart and one Sad reaction between them.
		Assert.Equal(1, baking.PlayerStats.GetGatheredReactions(SocialReactionType.Heart));
		Assert.Equal(1, baking.PlayerStats.GetGatheredReactions(SocialReactionType.Sad));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AClientCountsTheWishedHashtagsACakeHas()
	{
		var client = new BakingClient(4, new List<string> { "#sweet", "#tall", "#pink" });

		// "#pink" and "#sweet" match while "#salty" does not, so the count is 2; an empty list
		// gives 0.
		Assert.Equal(2, client.CheckHashtagsMet(new List<string> { "#pink", "#sweet", "#salty" }));
		Assert.Equal(0, client.CheckHashtagsMet(new List<string>()));
		Assert.Equal(BakingClient.IdentifyCakeTypesByClient.Any, client.GetRequirementType());
	}

	[Fact]
	public void AClientWithoutACakeTypeComesWithGuestsAndMayBuyAFewPortionsMoreThanThereAreGuests()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		var noCakes = new List<Cake>();

		// Twenty seeds cover both kinds of client that GetRequirementType can give.
		for (int seed = 0; seed < 20; seed++)
		{
			UnityEngine.Random.InitState(seed);
			var client = new BakingClient(seed, new List<string> { "#sweet" });
			// Before requirements and guests are generated, the minimum and maximum portion counts
			// are equal.
			Assert.Equal(client.MinimalPortionCount, client.MaximalPortionCount);
			client.GenerateRequirements(noCakes);
			client.GenerateGuests(new List<string> { "#sweet" }, noCakes);

			int guests = client.Guests.Count;
			Assert.Equal(guests, client.MinimalPortionCount);
			if (client.GetRequirementType() == BakingClient.IdentifyCakeTypesByClient.Any)
			{
				Assert.InRange(guests, 2, 5);
				// The extra portions are 2 for fewer than five guests and 3 for five guests: for
				// example, 3 guests allow up to 5 portions and 5 guests allow up to 8.
				Assert.Equal(guests + (guests < 5 ? 2 : 3), client.MaximalPortionCount);
			}
			else
			{
				// A client that is not Any is a cookie client, with 1 guest and at most 2
				// portions.
				Assert.Equal(BakingClient.IdentifyCakeTypesByClient.Cookies, client.GetRequirementType());
				Assert.Equal(1, guests);
				Assert.Equal(2, client.MaximalPortionCount);
			}

			// With no cakes offered, the client buys nothing, and its empty selection still points
			// back to the client.
			client.AttachCakes(noCakes);
			client.GenerateSelectedCakesList();
			Assert.False(client.ShouldBought);
			Assert.Empty(client.SelectedCakesCollection.cakes);
			Assert.Same(client, client.SelectedCakesCollection.bakingClient);
		}
		Assert.Empty(errors.All);
	}
}
