using System.Collections.Generic;
using Configuration;
using Shelter;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob2MoodTests
{
	private static ShelterFactionsConfigurationNode.MoodProfitBonus Bonus(FactionMood mood, float bonus)
	{
		return JsonUtility.FromJson<ShelterFactionsConfigurationNode.MoodProfitBonus>("{\"mood\":" + (int)mood + ",\"bonus\":" + bonus + "}");
	}

	[Fact]
	public void TheCheckoutAddsTheFactionsMoodBonusToTheDishProfitWhileItsPreferredRadiationIsActive()
	{
		ShelterService shelter = ShelterJobGame.Start();
		PizzaWorld.Set(Game.Configurations.Shelter.Factions, "MoodProfitBonuses", new List<ShelterFactionsConfigurationNode.MoodProfitBonus>
		{
			Bonus(FactionMood.Good, 12f),
			Bonus(FactionMood.Bad, -8f)
		});
		ShelterFaction faction = ShelterJobGame.Faction(initialRadiation: 5);
		var choices = new ShelterCheckoutChoices(faction);
		// Below the stars for profit, so the dish itself earns nothing.
		var dish = new ShelterCheckoutDishScore { Stars = 1, Radiation = 5 };

		faction.CurrentMood = FactionMood.Good;
		CheckoutDishSummary good = shelter.CheckoutService.CalculateDishSummary(null, choices, dish);
		faction.CurrentMood = FactionMood.Bad;
		CheckoutDishSummary bad = shelter.CheckoutService.CalculateDishSummary(null, choices, dish);

		Assert.Equal(12f, good.FactionMoodProfitBonus);
		Assert.Equal(12f, good.TotalProfit);
		Assert.Equal(-8f, bad.TotalProfit);
	}
}
