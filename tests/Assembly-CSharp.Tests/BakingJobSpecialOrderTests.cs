using System;
using System.Collections.Generic;
using Baking.GameplayFlow;
using Xunit;

public class BakingJobSpecialOrderTests
{
	private static BakingSpecialOrder Order(string id, params BakingSpecialOrderRequirement[] requirements)
	{
		return Order(id, 0, requirements);
	}

	private static BakingSpecialOrder Order(string id, int minutesLater, params BakingSpecialOrderRequirement[] requirements)
	{
		DateTime realization = DateTime.MinValue.AddDays(3).AddHours(14).AddMinutes(minutesLater);
		return BakingSpecialOrder.CreateOrder(id, realization, realization.AddHours(-1), new List<BakingSpecialOrderRequirement>(requirements));
	}

	[Fact]
	public void AGeneratedOrderAppearsOnceItsTimeHasPassedAndIsThenDueForCheckoutWhenAccepted()
	{
		var orders = new BakingSpecialOrdersCollection();
		BakingSpecialOrder order = Order("a");
		Assert.True(orders.InsertSpecialOrderToAppear(order, 30f));
		Assert.False(orders.InsertSpecialOrderToAppear(order, 5f));

		Assert.False(orders.HasAnyOrderToAppear(30f));
		Assert.True(orders.HasAnyOrderToAppear(31f));
		Assert.Same(order, orders.FindEarliestOrderToAppear());
		List<IBakingSpecialOrder> due = orders.FindSpecialOrdersToAppear(31f);
		Assert.Equal(new IBakingSpecialOrder[] { order }, due);

		// What BakingSpecialOrders.AppearOrder does with each of them.
		order.SetOrderAvailable();
		orders.RemoveSpecialOrderToAppear(order);
		orders.InsertActiveSpecialOrder(order);
		Assert.False(orders.HasAnyOrderToAppear(100f));
		Assert.Equal(new IBakingSpecialOrderRead[] { order }, orders.FindSpecialOrdersByState(SpecialOrderState.Pending));

		order.SetOrderAccepted();
		Assert.Null(orders.FindSpecialOrderToCheckout(order.RealizationCheckoutBeginDate));
		Assert.Same(order, orders.FindSpecialOrderToCheckout(order.RealizationCheckoutBeginDate.AddMinutes(1)));
		Assert.Empty(orders.FindNotCheckoutedSpecialOrders(order.RealizationDate));
		Assert.Equal(new IBakingSpecialOrder[] { order }, orders.FindNotCheckoutedSpecialOrders(order.RealizationDate.AddMinutes(1)));
	}

	[Fact]
	public void ANewDayDropsOnlyTheOrdersNobodyAcceptedAndARejectedOrderIsRemoved()
	{
		var orders = new BakingSpecialOrdersCollection();
		BakingSpecialOrder pending1 = Order("p1", 0);
		BakingSpecialOrder pending2 = Order("p2", 10);
		BakingSpecialOrder ongoing = Order("o", 20);
		foreach (BakingSpecialOrder order in new[] { pending1, pending2, ongoing })
		{
			order.SetOrderAvailable();
			orders.InsertActiveSpecialOrder(order);
		}
		ongoing.SetOrderAccepted();

		Assert.True(orders.RemoveSpecialOrder("p1"));
		Assert.False(orders.RemoveSpecialOrder("missing"));
		orders.InsertActiveSpecialOrder(pending1);
		orders.RemoveAllPendingOrders();

		Assert.Equal(new IBakingSpecialOrder[] { ongoing }, orders.AllSpecialOrdersRead);
		// Orders are equal by their values, so a copy loaded from a save is found as the same one.
		orders.InsertActiveSpecialOrder(Order("copy", 20));
		Assert.Single(orders.AllSpecialOrdersRead);
	}

	[Fact]
	public void TheOrderRewardCountsTheStackRequirementTwiceOrStartsFromTwoHundred()
	{
		var stack = new BakingSpecialOrderStackSizeRequirement(5, 10, 3);
		var portions = new BakingSpecialOrderPortionsRequirement(new Dictionary<int, int>(), 40, 2, 4);

		Assert.Equal(30 + 30 + 40, Order("s", stack, portions).BakeBucksReward);
		Assert.Equal(200 + 40, Order("p", portions).BakeBucksReward);
	}

	[Fact]
	public void AMissingCakeTakesTheGreatestPenaltyWhoseDeviationWasReached()
	{
		var portions = new BakingSpecialOrderPortionsRequirement(new Dictionary<int, int> { { 1, 10 }, { 3, 35 }, { 5, 60 } }, 40, 4, 6);

		Assert.False(portions.CakeMeetsRequirement(null));
		Assert.Equal(35, portions.CalculatePenaltyPoints(null));
		Assert.Equal(0, new BakingSpecialOrderPortionsRequirement(new Dictionary<int, int> { { 5, 60 } }, 40, 4, 6).CalculatePenaltyPoints(null));
	}
}
