using System.Collections.Generic;
using Shelter;
using Xunit;

[Collection("Engine")]
public class ShelterJobCheckoutTests
{
	private static FactionOrder Order(ShelterFaction faction, OrderRequirements.RequirementType type, int radiationLevel = 0, bool radiationBelow = false, params int[] products)
	{
		var requirements = new OrderRequirements();
		requirements.ApplySave(new OrderRequirements.Save(type, 2, 0, radiationLevel, radiationBelow, 0, products));
		return new FactionOrder(faction, requirements, 0);
	}

	private static ShelterCheckoutDishScore Dish(int stars, int radiation, params int[] usedProducts)
	{
		var score = new ShelterCheckoutDishScore { Stars = stars, Radiation = radiation };
		score.UsedProducts.AddRange(usedProducts);
		return score;
	}

	[Fact]
	public void ACheckoutDishMovesTheFactionsRadiationByTheBandOfTheGapButNeverPastTheDish()
	{
		ShelterService shelter = ShelterJobGame.Start();
		ShelterFaction faction = ShelterJobGame.Faction(initialRadiation: 8);

		Assert.Equal(5, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 5)));
		Assert.Equal(11, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 11)));
		Assert.Equal(7, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 7)));
		Assert.Equal(8, shelter.CheckoutService.GetPredictedFactionRadiation(faction, Dish(4, 20)));

		faction.Radiation = 20;
		Assert.Equal(11, faction.Radiation);
	}

	[Fact]
	public void ARadiationOrderIsMetAtItsLevelFromEitherSideAndNeverByAFailedDish()
	{
		ShelterJobGame.Start();
		ShelterFaction faction = ShelterJobGame.Faction(initialRadiation: 8);
		FactionOrder below = Order(faction, OrderRequirements.RequirementType.Radiation, 14, true);
		FactionOrder above = Order(faction, OrderRequirements.RequirementType.Radiation, 14, false);

		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(3, 14)));
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(3, 15)));
		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(above, Dish(3, 14)));
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(above, Dish(3, 13)));

		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(below, Dish(0, 10), out bool passedScore, out bool passedCriteria));
		Assert.False(passedScore);
		Assert.True(passedCriteria);
	}

	[Fact]
	public void AProductOrderIsMetByTheProductOrADerivativeOfIt()
	{
		ShelterJobGame.Start();
		FactionOrder order = Order(ShelterJobGame.Faction(initialRadiation: 8), OrderRequirements.RequirementType.Product, products: 5);

		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, Dish(3, 4, 3, 5)));
		Assert.True(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, Dish(3, 4, 6)));
		Assert.False(ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, Dish(3, 4, 3, 7)));
	}

	[Fact]
	public void AFailedOrderReplacesTheDishIncomeWithItsPenalty()
	{
		ShelterJobGame.Start();
		ShelterFaction faction = ShelterJobGame.Faction(initialRadiation: 8, reward: 40f, penalty: 15f);
		var choices = new ShelterCheckoutChoices(Order(faction, OrderRequirements.RequirementType.Radiation, 14, true));

		var summary = new CheckoutDishSummary(Dish(5, 16), choices, null) { FactionMoodProfitBonus = 3f };

		Assert.True(summary.DidFailOrder);
		Assert.Equal(-15f, summary.SpecialOrderProfit);
		Assert.Equal(-15f, summary.TotalProfit);
	}

	[Fact]
	public void LaxativeSpoilsADishAndStoneEssenceCostsAStar()
	{
		ShelterService shelter = ShelterJobGame.Start();

		Assert.Equal(0, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 12, 90), null));
		Assert.Equal(3, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 12, 91), null));
		Assert.Equal(0, shelter.CheckoutService.GetAdjustedDishStars(Dish(0, 3, 91), null));
		Assert.Equal(4, shelter.CheckoutService.GetAdjustedDishStars(Dish(4, 3, 12), null));
	}
}
