/*
 * Checks the pizza rules behind acceptance and scoring: whether an order template fits the chosen
 * dough, sauce and toppings, how OrdersManager.CheckScore reads an OrderSummaryData under its
 * different flags, and how PizzaDoughScore grades size, dough type and bake. The acceptance and
 * dough tests need the configuration loaded by PizzaWorld.Start, while the score-check test builds
 * its summary by hand from Cell and starts nothing. Dispose resets the platform manager after each
 * test.
 */
using System.Collections.Generic;
using Pizza;
using Xunit;

[Collection("Engine")]
public class PizzaRuleTests : System.IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	/// <summary>
	/// StagesResult is an empty list rather than null, so a hand-made cell has a list for anything
	/// that reads its stages.
	/// </summary>
	private static OrderSummaryDataScoreCell Cell(OrderSummaryData.ScoreSourceType source, OrderSummaryData.ScoreType score)
	{
		return new OrderSummaryDataScoreCell { SourceType = source, Score = score, StagesResult = new List<OrderSummaryDataScoreCell.StringWithScore>() };
	}

	[Fact]
	public void AnOrderIsAcceptableOnlyWithKnownRecipesAndToppingsWithinTheRepeatLimit()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start();
		var categories = Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza");
		PizzaOrderTemplate pepperoni = Game.Configurations.Pizza.Orders.GetOrderByID(1002);
		PizzaOrderTemplate bianca = Game.Configurations.Pizza.Orders.GetOrderByID(1003);
		var napoli = new List<int> { PizzaWorld.Napoli };
		var marinara = new List<int> { PizzaWorld.Marinara };
		var toppings = new List<int> { PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella };

		// Napoli dough, Marinara and both pepperoni and mozzarella make the pepperoni template
		// acceptable; dropping mozzarella, using garlic sauce or giving no dough each makes it
		// unacceptable.
		Assert.True(PizzaHelpers.OrderIsAcceptable(pepperoni, napoli, marinara, toppings, categories, 2));
		Assert.False(PizzaHelpers.OrderIsAcceptable(pepperoni, napoli, marinara, new List<int> { PizzaWorld.SlicedPepperoni }, categories, 2));
		Assert.False(PizzaHelpers.OrderIsAcceptable(pepperoni, napoli, new List<int> { PizzaWorld.GarlicSauce }, toppings, categories, 2));
		Assert.False(PizzaHelpers.OrderIsAcceptable(pepperoni, new List<int>(), marinara, toppings, categories, 2));
		// The bianca template accepts mushroom with basil but not mushroom alone; the last
		// argument is 2 in every call.
		Assert.True(PizzaHelpers.OrderIsAcceptable(bianca, napoli, marinara, new List<int> { PizzaWorld.SlicedMushroom, PizzaWorld.Basil }, categories, 2));
		Assert.False(PizzaHelpers.OrderIsAcceptable(bianca, napoli, marinara, new List<int> { PizzaWorld.SlicedMushroom }, categories, 2));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AScoreCheckTakesTheWorstPartTheNamedPartOrEnoughPartsIncludingTheRequiredOnes()
	{
		var summary = new OrderSummaryData
		{
			Score = new List<OrderSummaryDataScoreCell>
			{
				Cell(OrderSummaryData.ScoreSourceType.Dough, OrderSummaryData.ScoreType.Gold),
				Cell(OrderSummaryData.ScoreSourceType.Sauce, OrderSummaryData.ScoreType.Gold),
				Cell(OrderSummaryData.ScoreSourceType.Cheese, OrderSummaryData.ScoreType.Silver),
				Cell(OrderSummaryData.ScoreSourceType.Ingredient, OrderSummaryData.ScoreType.Gold),
				Cell(OrderSummaryData.ScoreSourceType.Time, OrderSummaryData.ScoreType.Bronze)
			}
		};
		var needsCheese = new List<OrderSummaryData.ScoreSourceType> { OrderSummaryData.ScoreSourceType.Cheese };
		var needsDough = new List<OrderSummaryData.ScoreSourceType> { OrderSummaryData.ScoreSourceType.Dough };
		OrderSummaryData.ScoreType gold = OrderSummaryData.ScoreType.Gold;

		// The worst cell wins: Bronze from Time, although three cells are Gold.
		Assert.Equal(OrderSummaryData.ScoreType.Bronze, summary.GetPizzaScore());
		// With the second argument true the worst cell is compared: Bronze passes a Bronze minimum
		// and fails Silver, whatever source is named.
		Assert.True(OrdersManager.CheckScore(summary, true, false, false, 0, OrderSummaryData.ScoreSourceType.Dough, OrderSummaryData.ScoreType.Bronze, null));
		Assert.False(OrdersManager.CheckScore(summary, true, false, false, 0, OrderSummaryData.ScoreSourceType.Dough, OrderSummaryData.ScoreType.Silver, null));
		// With every flag false only the named source counts: Sauce is Gold and passes, Cheese is
		// Silver and fails a Gold minimum.
		Assert.True(OrdersManager.CheckScore(summary, false, false, false, 0, OrderSummaryData.ScoreSourceType.Sauce, gold, null));
		Assert.False(OrdersManager.CheckScore(summary, false, false, false, 0, OrderSummaryData.ScoreSourceType.Cheese, gold, null));
		// With the third argument alone true, Silver fails and Bronze passes even though the named
		// Dough cell is Gold.
		Assert.False(OrdersManager.CheckScore(summary, false, true, false, 0, OrderSummaryData.ScoreSourceType.Dough, OrderSummaryData.ScoreType.Silver, null));
		Assert.True(OrdersManager.CheckScore(summary, false, true, false, 0, OrderSummaryData.ScoreSourceType.Dough, OrderSummaryData.ScoreType.Bronze, null));
		// Three Gold cells (Dough, Sauce, Ingredient) meet a count of 3 when Dough is required but
		// not when Cheese, only Silver, is required; a count of 4 fails with no required list.
		Assert.True(OrdersManager.CheckScore(summary, false, true, true, 3, OrderSummaryData.ScoreSourceType.Dough, gold, needsDough));
		Assert.False(OrdersManager.CheckScore(summary, false, true, true, 3, OrderSummaryData.ScoreSourceType.Dough, gold, needsCheese));
		Assert.False(OrdersManager.CheckScore(summary, false, true, true, 4, OrderSummaryData.ScoreSourceType.Dough, gold, null));
		// The required list is left as it was passed.
		Assert.Equal(new List<OrderSummaryData.ScoreSourceType> { OrderSummaryData.ScoreSourceType.Cheese }, needsCheese);
	}

	[Fact]
	public void TheDoughScoreFailsTheWrongSizeTypeAndBakeAndASpoiledDoughScoresNothing()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start();
		var order = new PizzaOrder(1001, 0, PizzaSize.Medium, PizzaWorld.Napoli, -1, new List<int>(), 30f, 6);
		// otherRecipe is a dough other than the Napoli one the order names; spoiled is built so
		// that it scores nothing.
		PizzaDoughStats otherRecipe = PizzaWorld.Dough(68f, 32f, 6f);
		PizzaDoughStats spoiled = PizzaWorld.Dough(85f, 15f, 10f);

		// Size 1, the wrong dough and heat 50 give the stages in order Size, DoughType,
		// Thermal_raw and a score of None.
		OrderSummaryDataScoreCell smallRaw = new PizzaDoughScore(PizzaWorld.Pizza(otherRecipe, 1, 50f)).GetScore(order);
		PizzaBase overheated = PizzaWorld.Pizza(otherRecipe, 2, 110f);
		// After baking 15 the taken heat reads exactly 100 although the pizza was built with 110;
		// a further 25 turns the third stage into Thermal_burnt with a Bronze score, still short
		// of IsExtremelyBurned.
		PizzaWorld.Bake(overheated, 15f);
		float snapped = overheated.PizzaHeatTakerComponent.TakenHeat;
		PizzaWorld.Bake(overheated, 25f);
		OrderSummaryDataScoreCell burnt = new PizzaDoughScore(overheated).GetScore(order);
		// Spoiled dough replaces every stage key with doughScoring_SpoiledDough and scores None,
		// even at size 2 and heat 100.
		OrderSummaryDataScoreCell spoiledScore = new PizzaDoughScore(PizzaWorld.Pizza(spoiled, 2, 100f)).GetScore(order);

		Assert.Equal(OrderSummaryData.ScoreType.None, smallRaw.Score);
		Assert.Equal(new[] { "Size", "DoughType", "Thermal_raw" }, smallRaw.StagesResult.ConvertAll(stage => stage.Key));
		Assert.Equal(100f, snapped);
		Assert.Equal(OrderSummaryData.ScoreType.Bronze, burnt.Score);
		Assert.Equal("Thermal_burnt", burnt.StagesResult[2].Key);
		Assert.False(overheated.PizzaHeatTakerComponent.IsExtremelyBurned);
		Assert.Equal(OrderSummaryData.ScoreType.None, spoiledScore.Score);
		Assert.All(spoiledScore.StagesResult, stage => Assert.Equal("doughScoring_SpoiledDough", stage.Key));
		Assert.Empty(errors.All);
	}
}
