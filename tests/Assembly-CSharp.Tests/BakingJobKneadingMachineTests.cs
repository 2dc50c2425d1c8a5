/*
 * Drives the two dough machines that BakingKitchen assembles. The first test fills the kneading
 * machine's bowl with products 2002 and 2004, mounts the bowl and a hook on the stand and clicks
 * its switch. The dough must appear at once in the bowl with the same amounts, the switch must
 * return to mode 0, and the dough must press into square form 2101 as layer 2. The second test
 * fills a dispenser that holds a round mould and checks the single round cake it produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobKneadingMachineTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheKneadingMachineWithItsHookKneadsFlourAndButterInItsBowlIntoAShortcrustDough()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		KneadingMachineStand machine = BakingKitchen.KneadingMachine();
		KneadingMachineContainer bowl = BakingKitchen.Bowl();
		EngineLoop.Step(2);
		foreach (var ingredient in new Dictionary<int, float> { { 2002, 500f }, { 2004, 300f } })
		{
			ProductGroup product = Game.Configurations.Common.Products.AllProducts.First(group => group.id == ingredient.Key);
			bowl.AddVirtualProductToContainer(product.stats.CloneToPartStats(product.id, product.type, ingredient.Value), ingredient.Value);
		}
		machine.MainSpawnPoint.RegisterMovable(bowl);
		var hook = new GameObject("Hook").AddComponent<DummyMovable>();
		hook.gameObject.AddComponent<Hook>();
		// Index 1 is the attachment place, because KneadingMachine adds the bowl place first and
		// the attachment place second.
		machine.GetComponentsInChildren<SpawnPoint>()[1].RegisterMovable(hook);
		Switch sw = machine.GetComponentInChildren<Switch>();

		sw.ProcessClick();
		RawDough dough = UnityEngine.Object.FindObjectOfType<RawDough>();
		Assert.Same(bowl.MainSpawnPoint, dough.OwnerSpawnPoint);
		Assert.Empty(bowl.virtualProductPartStats);
		Assert.Equal(500f, dough.DoughIngredients[2002], 1);
		Assert.Equal(300f, dough.DoughIngredients[2004], 1);
		// The stand mixes for one second, which is about 60 frames at 1/60 s per frame, well
		// inside the 600 allowed.
		Assert.True(EngineLoop.StepUntil(() => sw.Mode == 0, 600));

		BakingFormDoughSlot square = BakingKitchen.Form(2101);
		Assert.True(square.InteractWithDough(dough, true));
		Assert.Equal(new List<int> { 2 }, square.CurrentCake.GetCakeDoughLayersIDs());
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDoughDispenserFilledWithSpongeBatterMakesARoundSpongeCakeInItsMould()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingDoughDispenser dispenser = BakingKitchen.DoughDispenser(2100);
		// 1200 + 600 + 600 + 600 = 3000 ml, the dispenser's maximum volume, so it reports full.
		dispenser.AddIngredients(new Dictionary<int, float> { { 2002, 1200f }, { 2003, 600f }, { 2000, 600f }, { 2005, 600f } });
		Assert.True(dispenser.IsFull);
		Assert.Equal(1, dispenser.CalculatePiecesCanProduce());

		Cake cake = null;
		dispenser.ProduceCake(made => cake = made);
		Assert.True(EngineLoop.StepUntil(() => cake != null, 60));
		Assert.StartsWith("Round cake", cake.name);
		Assert.Equal(new List<int> { 1 }, cake.GetCakeDoughLayersIDs());
		// The one cake used 2000 of the 3000 ml, which leaves 1000.
		Assert.Equal(1000f, dispenser.DoughMilliliters, 1);
		Assert.Empty(errors.All);
	}
}
