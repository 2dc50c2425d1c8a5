/*
 * Drives ThermalGoodness, which keeps a list of heat areas. It raises each active area's value for
 * a cooking method by the heat passed to ChangeValues times a multiplier, one rate up to 100 (the
 * perfect cook) and another from there up to the cap of 200. Averages are taken over all areas,
 * active or not, and an area flagged removeWhen200 is dropped after it burns. GetScoreValue scores
 * the areas against the methods a recipe wants and takes off heat from methods it does not want.
 */
using System.Collections.Generic;
using Recipes.Scoring;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CareerThermalTests
{
	[Fact]
	public void FryingRaisesTheHeatToAPerfectCookThenBurnsItUpToTwoHundred()
	{
		EngineLoop.Reset();
		var thermal = new ThermalGoodness();
		// Created active, unlike the areas in the next test, which are switched on by hand.
		ThermalGoodness.ThermalGoodnessArea area = thermal.CreateArea(true);

		// 10000 heat gives 50 here, a default frying rate of 0.005 per unit; other methods' values
		// stay at 0.
		thermal.ChangeValues(10000f, GoodnesType.ThermalFrying);
		Assert.Equal(50f, thermal.GetAverageValue(GoodnesType.ThermalFrying), 3);
		Assert.Equal(0f, thermal.GetAverageValue(GoodnesType.ThermalBaking));

		// 16000 more would reach 130 at that rate, but this call stops at 100, the perfect cook.
		thermal.ChangeValues(16000f, GoodnesType.ThermalFrying);
		Assert.Equal(100f, area.GetGoodnesPointValue(GoodnesType.ThermalFrying), 3);
		Assert.Equal(100f, area.VisualValue, 3);

		// Past 100 the over multiplier applies: 5000 × 0.01 = 50 takes the value to 150.
		thermal.overMultiplierFry = 0.01f;
		thermal.ChangeValues(5000f, GoodnesType.ThermalFrying);
		Assert.Equal(150f, thermal.GetAverageValue(GoodnesType.ThermalFrying), 3);

		// 10000 × 0.01 would reach 250; both the value and VisualValue stop at 200.
		thermal.ChangeValues(10000f, GoodnesType.ThermalFrying);
		Assert.Equal(200f, thermal.GetAverageValue(GoodnesType.ThermalFrying), 3);
		Assert.Equal(200f, area.VisualValue, 3);
	}

	[Fact]
	public void OnlyActiveAreasHeatAndBurntAreasMarkedForRemovalAreDropped()
	{
		EngineLoop.Reset();
		var thermal = new ThermalGoodness();
		ThermalGoodness.ThermalGoodnessArea idle = thermal.CreateArea(false);
		ThermalGoodness.ThermalGoodnessArea burning = thermal.CreateArea(false);
		burning.active = true;
		burning.removeWhen200 = true;

		thermal.ChangeValues(8000f, GoodnesType.ThermalBaking);
		// Only the area switched to active heats: 8000 × 0.005 = 40, while the idle one stays at
		// 0.
		Assert.Equal(40f, burning.GetPointValue(GoodnesType.ThermalBaking), 3);
		Assert.Equal(0f, idle.GetPointValue(GoodnesType.ThermalBaking));
		// The average counts the idle area too: (40 + 0) / 2 = 20.
		Assert.Equal(20f, thermal.GetAverageValue(GoodnesType.ThermalBaking), 3);

		// The burning area reaches 200 on this call but is still in the list; it is removed on the
		// next call.
		thermal.ChangeValues(200000f, GoodnesType.ThermalBaking);
		Assert.Equal(2, thermal.Areas.Count);
		thermal.ChangeValues(200000f, GoodnesType.ThermalBaking);
		Assert.Equal(new[] { idle }, thermal.Areas);
	}

	[Fact]
	public void MicrowaveHeatsAtTheSpeedSetForTheMicrowave()
	{
		EngineLoop.Reset();
		var thermal = new ThermalGoodness();
		thermal.CreateArea(true);
		// The boiling rate is set to a different value to show that microwaving does not use it:
		// 3000 × 0.01 = 30.
		thermal.underMultiplierMicrovawe = 0.01f;
		thermal.underMultiplierBoil = 0.001f;

		thermal.ChangeValues(3000f, GoodnesType.ThermalMicrowave);

		Assert.Equal(30f, thermal.GetAverageValue(GoodnesType.ThermalMicrowave), 3);
		// With false, it returns underMultiplierMicrovawe, 0.01.
		Assert.Equal(0.01f, thermal.GetThermalMultiplier(GoodnesType.ThermalMicrowave, false));
	}

	[Fact]
	public void ThermalScoreWeighsWantedMethodsByTheirHeatAndTakesOffUnwantedHeat()
	{
		EngineLoop.Reset();
		var thermal = new ThermalGoodness();
		ThermalGoodness.ThermalGoodnessArea area = thermal.CreateArea(true);
		area.SetPointValue(GoodnesType.ThermalFrying, 80f);
		area.SetPointValue(GoodnesType.ThermalBaking, 50f);
		var wanted = new List<GoodnessTypeValue>
		{
			new GoodnessTypeValue { goodnesType = GoodnesType.ThermalFrying, reqValue = 100f },
			new GoodnessTypeValue { goodnesType = GoodnesType.ThermalBaking, reqValue = 50f },
		};

		// Each wanted method scores its value over its reqValue, weighted by its reqValue over the
		// total wanted. Here that is frying 80/100 × 100/150 plus baking 50/50 × 50/150.
		float score = thermal.GetScoreValue(wanted, out List<ThermalsReceivedScore> results);
		Assert.Equal(0.8f * 2f / 3f + 1f / 3f, score, 4);
		Assert.Equal(2, results.Count);

		area.SetPointValue(GoodnesType.ThermalGrilled, 30f);
		score = thermal.GetScoreValue(wanted, out results);
		// Grilling is not wanted, so its 30 is taken off as 0.3 and it is reported as Unwanted.
		Assert.Equal(0.8f * 2f / 3f + 1f / 3f - 0.3f, score, 4);
		ThermalsReceivedScore unwanted = results.Find(r => r.Key == GoodnesType.ThermalGrilled);
		Assert.Equal(ProductScoreOutcomeType.Unwanted, unwanted.ScoreOutcomeType);

		area.SetPointValue(GoodnesType.ThermalFrying, 160f);
		area.SetPointValue(GoodnesType.ThermalGrilled, 100f);
		// With frying overcooked at 160 and 100 of unwanted grilling, which alone takes off 1, the
		// score comes out as 0.
		Assert.Equal(0f, thermal.GetScoreValue(wanted, out results));
	}
}
