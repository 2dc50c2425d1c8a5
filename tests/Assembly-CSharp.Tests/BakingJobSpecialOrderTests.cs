/*
 * Tests the baking job's special orders, using orders made by the shipped generator. Generate
 * enters the kitchen and asks BakingSpecialOrdersGenerator for the given number of orders, passing
 * an empty list of existing ones. The tests move those orders through a
 * BakingSpecialOrdersCollection in the game's sequence: waiting to appear at a time, made
 * available and moved to the active list, then accepted, checked out or dropped. The last two
 * tests check an order's reward and portion penalties, and a figurine requirement against the
 * sponge BakingKitchen bakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the Engine collection, so xUnit never runs these tests alongside the other engine tests.
/// </summary>
[Collection("Engine")]
public class BakingJobSpecialOrderTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// Orders as the special orders make them at a day's start, from the shipped generator.
	/// </summary>
	private static List<IBakingSpecialOrder> Generate(int count)
	{
		BakingKitchen.Enter();
		// The empty list passes no existing orders to the generator.
		return new BakingSpecialOrdersGenerator().GenerateSpecialOrders(new List<IBakingSpecialOrderRead>(), count);
	}

	[Fact]
	public void AGeneratedOrderAppearsOnceItsTimeHasPassedAndIsThenDueForCheckoutWhenAccepted()
	{
		using var errors = new LoggedErrors();
		IBakingSpecialOrder order = Generate(1).Single();
		var orders = new BakingSpecialOrdersCollection();
		// An order that is already waiting to appear is refused. The second call, with an earlier
		// time, therefore leaves 30 in place.
		Assert.True(orders.InsertSpecialOrderToAppear(order, 30f));
		Assert.False(orders.InsertSpecialOrderToAppear(order, 5f));

		// An order becomes due only once the time has passed its own: at 30 it is not due, at 31
		// it is. If the refused 5 had been kept, the order would already be due at 30.
		Assert.False(orders.HasAnyOrderToAppear(30f));
		Assert.True(orders.HasAnyOrderToAppear(31f));
		Assert.Same(order, orders.FindEarliestOrderToAppear());
		List<IBakingSpecialOrder> due = orders.FindSpecialOrdersToAppear(31f);
		Assert.Equal(new IBakingSpecialOrder[] { order }, due);

		// What BakingSpecialOrders.AppearOrder does with each of them.
		order.SetOrderAvailable();
		orders.RemoveSpecialOrderToAppear(order);
		orders.InsertActiveSpecialOrder(order);
		// After it moves to the active list, nothing is waiting to appear, even at a much later
		// time.
		Assert.False(orders.HasAnyOrderToAppear(100f));
		// SetOrderAvailable puts the order in the Pending state.
		Assert.Equal(new IBakingSpecialOrderRead[] { order }, orders.FindSpecialOrdersByState(SpecialOrderState.Pending));

		order.SetOrderAccepted();
		// Checkout finds the order only after its begin date: at the exact date the result is
		// null, and one minute later the order is found.
		Assert.Null(orders.FindSpecialOrderToCheckout(order.RealizationCheckoutBeginDate));
		Assert.Same(order, orders.FindSpecialOrderToCheckout(order.RealizationCheckoutBeginDate.AddMinutes(1)));
		// In the same way, an accepted order counts as not checked out only after its realization
		// date has passed.
		Assert.Empty(orders.FindNotCheckoutedSpecialOrders(order.RealizationDate));
		Assert.Equal(new IBakingSpecialOrder[] { order }, orders.FindNotCheckoutedSpecialOrders(order.RealizationDate.AddMinutes(1)));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ANewDayDropsOnlyTheOrdersNobodyAcceptedAndARejectedOrderIsRemoved()
	{
		using var errors = new LoggedErrors();
		List<IBakingSpecialOrder> generated = Generate(3);
		var orders = new BakingSpecialOrdersCollection();
		foreach (IBakingSpecialOrder order in generated)
		{
			order.SetOrderAvailable();
			orders.InsertActiveSpecialOrder(order);
		}
		IBakingSpecialOrder ongoing = generated[2];
		// Only the third order is accepted; the other two stay pending.
		ongoing.SetOrderAccepted();

		// Removing an unknown ID returns false instead of throwing.
		Assert.True(orders.RemoveSpecialOrder(generated[0].OrderUniqueID));
		Assert.False(orders.RemoveSpecialOrder("missing"));
		// Putting the first order back makes it pending again, so RemoveAllPendingOrders has two
		// orders to drop.
		orders.InsertActiveSpecialOrder(generated[0]);
		orders.RemoveAllPendingOrders();

		Assert.Equal(new IBakingSpecialOrder[] { ongoing }, orders.AllSpecialOrdersRead);
		// Orders are equal by their values, so a copy loaded from a save is found as the same one.
		JsonSerializerSettings settings = Game.SaveLoadManager.Settings;
		orders.InsertActiveSpecialOrder(JsonConvert.DeserializeObject<IBakingSpecialOrder>(JsonConvert.SerializeObject(ongoing, settings), settings));
		Assert.Single(orders.AllSpecialOrdersRead);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnOrderIsWorthTwoHundredBakeBucksAndItsRequirementsAndAMissingCakeTakesTheGreatestPenaltyReached()
	{
		using var errors = new LoggedErrors();
		IBakingSpecialOrder order = Generate(1).Single();
		// The generated order carries exactly one portions requirement.
		BakingSpecialOrderPortionsRequirement portions = order.GetOrderRequirements<BakingSpecialOrderPortionsRequirement>().Single();
		Cake cake = BakingKitchen.BakedSponge();

		// The shipped taste (50) and portions (100) requirements, on the base of 200.
		Assert.Equal(200 + 50 + 100, order.BakeBucksReward);
		// Eight portions short reach both shipped penalties (one and four portions): the greater
		// one is taken; the round cake's eight portions take none.
		Assert.False(portions.CakeMeetsRequirement(null));
		// Null stands for a missing cake.
		Assert.Equal(40, portions.CalculatePenaltyPoints(null));
		Assert.True(portions.CakeMeetsRequirement(cake));
		Assert.Equal(0, portions.CalculatePenaltyPoints(cake));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AFigurinesRequirementIsMetOnlyByAsManyFigurinesWithItsHashtagAsItAsksFor()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		// As the decoration step makes it for a count above one: two figurines tagged #tall.
		var requirement = new BakingSpecialOrderDecorationRequirement(30, "#tall", 2);
		Cake cake = BakingKitchen.BakedSponge();
		// The bare sponge has no figurines, so it fails the requirement.
		Assert.False(requirement.CakeMeetsRequirement(cake));

		var candle = new GameObject("Candle").AddComponent<DecorationItem>();
		candle.id = 2800;
		cake.DecorationComponent.Decorations.AddItem(candle);
		// Item 2800 counts toward the requirement, but one of them is short of the two asked for.
		Assert.False(requirement.CakeMeetsRequirement(cake));

		// The second item needs a GameObject of its own to be a separate decoration.
		var secondCandle = new GameObject("Candle").AddComponent<DecorationItem>();
		secondCandle.id = 2800;
		cake.DecorationComponent.Decorations.AddItem(secondCandle);
		Assert.True(requirement.CakeMeetsRequirement(cake));
		Assert.Empty(errors.All);
	}
}
