using System.Collections.Generic;
using System.Reflection;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Pizza3OvenTests
{
	[Fact]
	public void APizzaInTheFuelledOvenTakesHeatEverySimulationTickFromRawToBakedToBurnt()
	{
		PizzaWorld.Start();
		new GameObject("GameManager").AddComponent<GameManager>();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Pizza);
		var ovenObject = new GameObject("Oven");
		var chamber = new GameObject("Chamber");
		chamber.transform.SetParent(ovenObject.transform);
		chamber.AddComponent<BoxCollider>().isTrigger = true;
		HeatTrigger heatTrigger = chamber.AddComponent<HeatTrigger>();
		PizzaWorld.Set(heatTrigger, "thermalGoodnesType", GoodnesType.ThermalBaking);
		PizzaWorld.Set(heatTrigger, "attached", new List<MovablePhysics>());
		PizzaOven oven = ovenObject.AddComponent<PizzaOven>();
		PizzaWorld.Set(oven, "heatCurve", AnimationCurve.Linear(0f, 0f, 1f, 10f));
		PizzaWorld.Set(oven, "heatTrigger", heatTrigger);
		oven.SetFuel(200f);
		PizzaBase pizza = PizzaWorld.Pizza(new PizzaDoughStats(new Dictionary<int, float> { { 1, 60f } }, PizzaDoughState.Perfect, 7), 2, 0f);
		pizza.gameObject.AddComponent<MovablePhysics>();
		SphereCollider pizzaTrigger = pizza.gameObject.AddComponent<SphereCollider>();
		pizzaTrigger.isTrigger = true;

		// Sliding the pizza into the oven's chamber.
		typeof(HeatTrigger).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(heatTrigger, new object[] { pizzaTrigger });

		// The kitchen is loaded and the day runs: the stands' simulation ticks.
		((IKitchenService)Game.KitchenServices.Stands).HandleKitchenSceneLoaded();
		FieldInfo duringGame = typeof(GameManager).GetField("duringGame", BindingFlags.Static | BindingFlags.NonPublic);
		duringGame.SetValue(null, true);
		try
		{
			Bake(oven, heatTrigger, pizza.PizzaHeatTakerComponent);
		}
		finally
		{
			duringGame.SetValue(null, false);
		}
	}

	private static void Bake(PizzaOven oven, HeatTrigger heatTrigger, PizzaHeatTakerComponent heat)
	{
		Assert.Equal(10f, heatTrigger.Heat);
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
