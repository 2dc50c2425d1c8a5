using System;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJob2SpecialOrderRatingTests : IDisposable
{
	public void Dispose()
	{
		EngineLoop.FrameTime = 1f / 60f;
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheDaysSpecialOrderAppearsIsAcceptedAndAFittingCakeDeliveredOnItsDayIsRated()
	{
		BakingService baking = BakingKitchen.Enter();
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => baking.SpecialOrders.FindSpecialOrders(SpecialOrderState.Pending).Count > 0, 1200));
		IBakingSpecialOrderRead order = baking.SpecialOrders.FindSpecialOrders(SpecialOrderState.Pending).Single();
		string taste = Assert.Single(Assert.Single(order.GetOrderRequirements<BakingSpecialOrderHashtagsRequirement>()).Hashtags);
		BakingSpecialOrderPortionsRequirement portions = Assert.Single(order.GetOrderRequirements<BakingSpecialOrderPortionsRequirement>());
		Assert.Equal(8, portions.MinimumPortionCount);
		baking.SpecialOrders.AcceptSpecialOrder(order.OrderUniqueID);

		BakingKitchen.EndDay();
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => baking.SpecialOrders.CurrentCheckoutSpecialOrderRead == order, 2400));
		Cake cake = BakingKitchen.BakedSponge(taste == "#sweet" ? 2003 : taste == "#chocolate" ? 2006 : 2007);

		// What the door does with the cake in hand (its sending then opens the phone's Pastry Express app).
		BakingSpecialOrderCheckoutData rating = BakingSpecialOrderReceiver.RateSpecialOrder((IBakingSpecialOrder)order, cake);

		Assert.True(rating.CakeDelivered);
		Assert.Empty(rating.FailedRequirements);
		Assert.True(rating.OrderCakeCustomerScore > 0);
		Assert.Equal(order.BakeBucksReward, rating.OrderBakeBucks);
		Assert.Equal(2, rating.OrderPerkPoints);
		Assert.True(rating.OrderReactions.Values.Sum() > 0);
	}
}
