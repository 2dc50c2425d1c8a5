using System;
using System.Collections.Generic;
using Baking;
using Baking.GameplayFlow;
using Configuration;
using Xunit;

[Collection("Engine")]
public class BakingJob2SpecialOrderRatingTests
{
	[Fact]
	public void AMissedOrderEarnsNothingButStillDrawsReactionsForTwentyPortionsAtScoreZero()
	{
		BakingJobKneadingTests.StartWithBaking(
			BakingJobKneadingTests.Node<BakingConfigurationNode>("{}"),
			BakingJobKneadingTests.Node<BakingSpecialOrdersConfigurationNode>("{\"orderBaseCakeScoreFluctuation\":10," +
				"\"reactionTypeToCakeScoreCollection\":[{\"key\":2,\"value\":{\"x\":0,\"y\":10}},{\"key\":3,\"value\":{\"x\":11,\"y\":100}}]}"),
			BakingJobKneadingTests.Node<BakingPerksConfigurationNode>("{\"rewardBySpecialOrderCollection\":[{\"rankingTier\":0,\"perkPointsReward\":5}]}"));
		Assert.Equal(5, Game.Configurations.Baking.Perks.GetPerkPointsRewardForSpecialOrder(BakeryRankingTier.Tier1));
		DateTime realization = DateTime.MinValue.AddDays(3).AddHours(14);
		var portions = new BakingSpecialOrderPortionsRequirement(new Dictionary<int, int> { { 1, 10 } }, 40, 4, 6);
		BakingSpecialOrder order = BakingSpecialOrder.CreateOrder("missed", realization, realization.AddHours(-1), new List<BakingSpecialOrderRequirement> { portions });

		BakingSpecialOrderCheckoutData checkout = BakingSpecialOrderReceiver.RateSpecialOrder(order, null);

		Assert.Equal(new BakingSpecialOrderRequirement[] { portions }, checkout.FailedRequirements);
		Assert.Equal(0, checkout.OrderBakeBucks);
		Assert.Equal(0, checkout.OrderPerkPoints);
		Assert.False(checkout.CakeDelivered);
		// 16 reactions spread around 0 (clamped to 0..9) and 10 at 0 itself: all in the 0..10 range.
		Assert.Equal(new Dictionary<SocialReactionType, int> { { SocialReactionType.Haha, 26 } }, checkout.OrderReactions);
	}
}
