/*
 * Checks the shelter checkout's numbers directly, mostly without cooking anything. Scores are
 * built by hand: one helper sets stars, radiation and products, and another shapes a score to meet
 * whatever a faction order rolled. These scores are passed straight to the checkout service's
 * summary, order, radiation and star methods. The expected values pin down the mood bonus, the
 * order payout and penalty, the radiation pull and the star changes from products. One test
 * carries real pots to counters instead, to check the checkout window's choices and the hover
 * shown for each dish.
 */
using System.Collections.Generic;
using System.Linq;
using Shelter;
using WI;
using Xunit;

[Collection("Engine")]
public class ShelterJobCheckoutTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	/// <summary>
	/// Builds a score with the given stars and radiation, always on recipe 4501, and appends the
	/// product ids. When no products are passed, UsedProducts stays as the new score created it.
	/// </summary>
	private static ShelterCheckoutDishScore Dish(int stars, int radiation, params int[] usedProducts)
	{
		var score = new ShelterCheckoutDishScore { Stars = stars, Radiation = radiation, Recipe = Game.Configurations.Common.Recipes.FindRecipe(4501) };
		score.UsedProducts.AddRange(usedProducts);
		return score;
	}

	/// <summary>A dish that meets the order, whatever requirement it rolled.</summary>
	private static ShelterCheckoutDishScore DishFor(FactionOrder order)
	{
		OrderRequirements requirements = order.OrderRequirements;
		// Starts from four stars at exactly the order's radiation level, then adds only the recipe
		// or the products the order asks for; other requirement types need nothing more.
		ShelterCheckoutDishScore dish = Dish(4, requirements.RadiationLevel, 4001);
		switch (requirements.Type)
		{
			case OrderRequirements.RequirementType.Recipe:
				dish.Recipe = Game.Configurations.Common.Recipes.FindRecipe(requirements.RecipeId);
				break;
			case OrderRequirements.RequirementType.Product:
				dish.UsedProducts.AddRange(requirements.ProductIds);
				break;
		}
		return dish;
	}

	[Fact]
	public void TwoDishesAtTheCheckoutPayByStarsAndMoodAndMeetTheFactionsOrder()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		FactionOrder order = faction.Orders[0];
		// The order has to be activated first, since only an active order can be completed by a
		// dish.
		Assert.True(shelter.FactionsService.ActivateFactionOrder(order));
		faction.CurrentMood = FactionMood.Good;
		float cash = PlayerStats.Me.Cash;

		// A null pot is passed because the score is supplied directly and no real pot exists.
		CheckoutDishSummary forOrder = shelter.CheckoutService.CalculateDishSummary(null, new ShelterCheckoutChoices(order), DishFor(order));
		CheckoutDishSummary plain = shelter.CheckoutService.CalculateDishSummary(null, new ShelterCheckoutChoices(faction), Dish(5, 5, 4001));
		shelter.CheckoutService.ApplyCheckoutDishesEffects(new List<CheckoutDishSummary> { forOrder, plain });

		Assert.True(forOrder.DidCompleteOrder);
		Assert.Equal(FactionOrderState.Completed, order.State);
		Assert.Equal(10f, plain.FactionMoodProfitBonus);
		// The order's own SpecialOrderProfit is taken out and a flat 40 added in, so applying the
		// effects pays the completed order 40 on top of both dishes' other profit.
		Assert.Equal(cash + forOrder.TotalProfit + plain.TotalProfit - forOrder.SpecialOrderProfit + 40f, PlayerStats.Me.Cash);
		// A dish of radiation 5 pulls the faction's 8 down by the band of a gap of 3.
		Assert.Equal(5, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 5)));
		// At 6 the prediction is also 6, so the faction's 8 lands on the dish's value and never
		// goes past it.
		Assert.Equal(6, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 6)));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AFactionsMoodRaisesOrLowersTheDishProfitWhileItsPreferredRadiationIsActive()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		var choices = new ShelterCheckoutChoices(faction);
		// Below the stars for profit, so the dish itself earns nothing.
		ShelterCheckoutDishScore dish = Dish(1, 5);

		faction.CurrentMood = FactionMood.Good;
		CheckoutDishSummary good = shelter.CheckoutService.CalculateDishSummary(null, choices, dish);
		faction.CurrentMood = FactionMood.Bad;
		CheckoutDishSummary bad = shelter.CheckoutService.CalculateDishSummary(null, choices, dish);

		// Mood is read when each summary is computed, so the same choices and dish give +10 under
		// Good and -5 under Bad, and nothing comes from the dish itself.
		Assert.Equal(10f, good.TotalProfit);
		Assert.Equal(-5f, bad.TotalProfit);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ARadiationOrderIsMetAtItsLevelFromEitherSideAndNeverByAFailedDish()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		// Both orders are radiation orders at level 14 and differ only in the Save's boolean. With
		// true ("below"), a dish of 14 passes and 15 fails; with false ("above"), 14 passes and 13
		// fails.
		var below = new FactionOrder(faction, new OrderRequirements(), 0);
		below.OrderRequirements.ApplySave(new OrderRequirements.Save(OrderRequirements.RequirementType.Radiation, 2, 0, 14, true, 0, new int[0]));
		var above = new FactionOrder(faction, new OrderRequirements(), 1);
		above.OrderRequirements.ApplySave(new OrderRequirements.Save(OrderRequirements.RequirementType.Radiation, 2, 0, 14, false, 0, new int[0]));

		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(3, 14)));
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(3, 15)));
		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(above, Dish(3, 14)));
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(above, Dish(3, 13)));
		// A zero-star dish fails the order even though its radiation of 10 meets the criteria. The
		// out flags report which check failed: the score check did and the criteria check did not.
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(0, 10), out bool passedScore, out bool passedCriteria));
		Assert.False(passedScore);
		Assert.True(passedCriteria);

		// A failed order replaces the dish income with its penalty.
		var summary = new CheckoutDishSummary(Dish(5, 16), new ShelterCheckoutChoices(below), null) { FactionMoodProfitBonus = 3f };
		Assert.True(summary.DidFailOrder);
		Assert.Equal(-15f, summary.TotalProfit);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADishOnASimpleTradeAndOneOnASpecialOrderEachShowTheirHoverAtTheCounter()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		FactionOrder order = shelter.FactionsService.CurrentFaction.Orders[0];
		Assert.True(shelter.FactionsService.ActivateFactionOrder(order));
		// The search includes inactive children, because the hover stays hidden until a dish is
		// aimed at.
		var hover = CS.GUI.GUIKitchen.Me.hoverWindow.GetComponentInChildren<Shelter.GUI.Hovers.CheckoutDishHover>(true);
		var dishes = new List<ShelterCheckoutDish>();
		for (int i = 0; i < 2; i++)
		{
			// Counters sit at z = -2 and 0 and pots at z = -4 and -8, so each carry ends on its
			// own counter.
			ShelterCheckoutSpawnPoint counter = ShelterKitchen.Counter(new UnityEngine.Vector3(3f, 0.8f, -2f + 2f * i));
			Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new UnityEngine.Vector3(1f, 0.8f, -4f - 4f * i), UnityEngine.Vector3.one, UnityEngine.Quaternion.identity);
			ShelterKitchen.PutInPot(pot, 4001);
			ShelterKitchen.CarryPot(pot, counter);
			// The checkout window opens on the counter: the first dish goes to a simple trade, the second to the order.
			var selection = Shelter.GUI.GUIShelter.Me.Checkout.Selection;
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => selection.IsActive, 300));
			// The strings are transform paths under the selection window: a direct child for the
			// trade, and a nested path for the order's assign button.
			string button = i == 0 ? "SimpleTrade" : "GUICheckoutOrderSelection/Order/assignButton";
			selection.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			PlayerInput.Click(1);
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => !Shelter.GUI.GUIShelter.Me.Checkout.IsActive, 300));
			dishes.Add(counter.CurrentlySlottedDish);

			// The player looks at the dish on the counter.
			PlayerInput.AimAt(counter);
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => hover.IsShown && hover.HoveredDish == counter.CurrentlySlottedDish, 300));
			// Only the order has requirements, met or not.
			Assert.Equal(i == 1, hover.transform.Find("requirementsMetObject").gameObject.activeSelf || hover.transform.Find("requirementsNotMetObject").gameObject.activeSelf);
		}

		Assert.Null(dishes[0].CheckoutChoices.SpecialOrder);
		Assert.Same(order, dishes[1].CheckoutChoices.SpecialOrder);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void LaxativeSpoilsADishAndStoneEssenceCostsAStar()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();

		// Product 4008 drops the four stars to 0 and product 4009 takes one star off, compared
		// with the same dish without either product.
		Assert.Equal(0, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 4001, 4008), null));
		Assert.Equal(3, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 4001, 4009), null));
		Assert.Equal(4, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 4001), null));
		Assert.Empty(errors.All);
	}
}
