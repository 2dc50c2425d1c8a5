/*
 * Runs the fire growth loop on a hand-built burning product. FireManager.PlayFire starts the Fire
 * with ID 1. Each IncreaseHeatTriggersTime interval, the fire grows the radius of its child heat
 * sphere by IncreaseHeatTriggersSpeed, up to MaxHeatTriggerRadius. It sets the child HeatTrigger's
 * constHeat to IncreaseHeatPower times the radius. All expected values are read from the shipped
 * FireData, so the test follows data changes.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialFireTests
{
	[Fact]
	public void ABurningProductsFireGrowsItsHeatByTheShippedFireDataUpToItsLimit()
	{
		EngineLoop.Reset();
		// Clears the private Initialized flag so that Program.Main initializes the game again.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		new GameObject("TickTock").AddComponent<TickTock>();
		// The scene's fire manager with the fire data that it holds.
		var manager = CareerScene.Make<FireManager>("Fire manager", ("_data", Resources.Load<FireData>("FireData/FireData")));
		FireData data = manager.Data;

		// A burnt product: its thermal area is on, held by a stove's heat, and its fire sits on it.
		var product = new GameObject("burnt steak");
		// The product stays inactive while the checker, stove heat, fire and flame child are
		// attached. Their startup then runs once everything is set.
		product.SetActive(false);
		product.AddComponent<BoxCollider>();
		var checker = product.AddComponent<ThermalAreaChecker>();
		checker.Init(new ThermalGoodness.ThermalGoodnessArea { active = true }, null);
		var stove = new GameObject("stove heat").AddComponent<HeatTrigger>();
		stove.constHeat = 250f;
		checker.currentHeatTrigger = stove;
		var fire = product.AddComponent<Fire>();
		fire.ID = 1;
		fire.FireType = FireType.Movable;
		fire.ThermalAreaCheckers = new List<ThermalAreaChecker> { checker };
		typeof(Fire).GetField("_customParticles", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fire, new GameObject("flames").AddComponent<ParticleSystem>());
		var flame = new GameObject("fire heat");
		flame.transform.SetParent(product.transform);
		var sphere = flame.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		// A radius of zero marks "not grown yet", which the first wait below uses as its signal.
		sphere.radius = 0f;
		var fireHeat = flame.AddComponent<HeatTrigger>();
		product.SetActive(true);
		EngineLoop.Step();

		manager.PlayFire(1, 0f);
		Assert.True(fire.IsBurning);
		// The interval in seconds times 60 gives frames. Two extra frames allow for the step in
		// which the fire starts. After the first growth the radius is one speed increment, and the
		// heat is power times that radius.
		Assert.True(EngineLoop.StepUntil(() => sphere.radius > 0f, Mathf.CeilToInt(data.IncreaseHeatTriggersTime * 60f) + 2));
		Assert.Equal(data.IncreaseHeatTriggersSpeed, sphere.radius, 3);
		Assert.Equal(data.IncreaseHeatPower * sphere.radius, fireHeat.constHeat, 2);

		Assert.True(EngineLoop.StepUntil(() => sphere.radius >= data.MaxHeatTriggerRadius, 60 * 60));
		// Two more intervals after reaching the limit show that the radius and heat stay clamped
		// at the maximum.
		EngineLoop.Step(Mathf.CeilToInt(data.IncreaseHeatTriggersTime * 60f) * 2);
		Assert.Equal(data.MaxHeatTriggerRadius, sphere.radius, 3);
		Assert.Equal(data.IncreaseHeatPower * data.MaxHeatTriggerRadius, fireHeat.constHeat, 2);
		Assert.Empty(errors.All);
	}
}
