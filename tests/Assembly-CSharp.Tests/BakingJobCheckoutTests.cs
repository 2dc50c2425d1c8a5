using System.Collections.Generic;
using Baking;
using Baking.Checkout;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobCheckoutTests
{
	[Fact]
	public void AClientCountsTheWishedHashtagsACakeHas()
	{
		var client = new BakingClient(4, new List<string> { "#sweet", "#tall", "#pink" });

		Assert.Equal(2, client.CheckHashtagsMet(new List<string> { "#pink", "#sweet", "#salty" }));
		Assert.Equal(0, client.CheckHashtagsMet(new List<string>()));
		Assert.Equal(BakingClient.IdentifyCakeTypesByClient.Any, client.GetRequirementType());
	}

	[Fact]
	public void AClientWithoutACakeTypeComesWithGuestsAndMayBuyAFewPortionsMoreThanThereAreGuests()
	{
		BakingJobKneadingTests.StartWithBaking(BakingJobKneadingTests.Node<BakingConfigurationNode>("{\"checkoutAttributes\":{\"portionCakeTypeThreshold\":1}}"));
		var noCakes = new List<Cake>();

		for (int seed = 0; seed < 20; seed++)
		{
			Random.InitState(seed);
			var client = new BakingClient(seed, new List<string> { "#sweet" });
			Assert.Equal(client.MinimalPortionCount, client.MaximalPortionCount);
			client.GenerateRequirements(noCakes);
			client.GenerateGuests(new List<string> { "#sweet" }, noCakes);

			int guests = client.Guests.Count;
			Assert.Equal(guests, client.MinimalPortionCount);
			if (client.GetRequirementType() == BakingClient.IdentifyCakeTypesByClient.Any)
			{
				Assert.InRange(guests, 2, 5);
				Assert.Equal(guests + (guests < 5 ? 2 : 3), client.MaximalPortionCount);
			}
			else
			{
				Assert.Equal(BakingClient.IdentifyCakeTypesByClient.Cookies, client.GetRequirementType());
				Assert.Equal(1, guests);
				Assert.Equal(2, client.MaximalPortionCount);
			}

			client.AttachCakes(noCakes);
			client.GenerateSelectedCakesList();
			Assert.False(client.ShouldBought);
			Assert.Empty(client.SelectedCakesCollection.cakes);
			Assert.Same(client, client.SelectedCakesCollection.bakingClient);
		}
	}
}
