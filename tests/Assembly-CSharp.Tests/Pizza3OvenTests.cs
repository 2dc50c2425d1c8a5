using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Pizza3OvenTests : System.IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	[Fact]
	public void APizzaInTheFuelledOvenTakesHeatEverySimulationTickFromRawToBakedToBurnt()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start();
		var ovenObject = new GameObject("Oven");
		ovenObject.transform.position = new Vector3(0f, 0f, 3f);
		HeatTrigger heatTrigger = PizzaWorld.Chamber(ovenObject.transform, 0f);
		PizzaOven oven = ovenObject.AddComponent<PizzaOven>();
		PizzaWorld.Set(oven, "heatCurve", AnimationCurve.Linear(0f, 0f, 1f, 10f));
		PizzaWorld.Set(oven, "heatTrigger", heatTrigger);
		oven.SetFuel(200f);
		PizzaBase pizza = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 0f);

		// Sliding the pizza into the oven's chamber.
		pizza.transform.position = heatTrigger.transform.position;

		// The kitchen is loaded and the day runs: the stands' simulation ticks.
		Bake(oven, heatTrigger, pizza.PizzaHeatTakerComponent);
		Assert.Empty(errors.All);
	}

	private static void Bake(PizzaOven oven, HeatTrigger heatTrigger, PizzaHeatTakerComponent heat)
	{
		Assert.InRange(heatTrigger.Heat, 9.99f, 10f);
		Assert.True(heat.IsRaw);
		Assert.True(EngineLoop.StepUntil(() => !heat.IsRaw, 2000));
		float bakedAt = heat.TakenHeat;
		Assert.False(heat.IsBurned);
		Assert.True(EngineLoop.StepUntil(() => heat.IsBurned, 4000));

		// About ten heat a tick: the first step past 60 ends the raw stage.
		Assert.InRange(bakedAt, 65f, 70f);
		Assert.True(heat.TakenHeat > 120f);
		// The fuel burns away, and the oven's heat falls with it.
		Assert.True(oven.CurrentFuel < 200f);
		Assert.True(heatTrigger.Heat < 10f);
	}
}
