using System.Collections.Generic;
using BC.GamingPlatforms;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PizzaJobs2Tests : System.IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// An empty bemar of the kitchen, standing in a machine's bemar spot.
	/// </summary>
	private static BemarBase Bemar(SpawnPoint spot)
	{
		var bemarObject = new GameObject("Bemar");
		bemarObject.SetActive(false);
		BemarBase bemar = bemarObject.AddComponent<BemarBase>();
		bemarObject.AddComponent<BemarContainsComponent>();
		PizzaWorld.Set(bemarObject.AddComponent<BemarVisualComponent>(), "insidesRendererRoot", bemarObject.transform);
		bemarObject.SetActive(true);
		spot.spawn = bemar;
		return bemar;
	}

	[Fact]
	public void TheCutterSlicesWholePepperonisFromTheShelfIntoItsBemarOverFrames()
	{
		PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		CutterMachine cutter = new GameObject("Cutter").AddComponent<CutterMachine>();
		SpawnPoint spot = PizzaWorld.Part<SpawnPoint>(cutter.transform, "BemarSpot");
		PizzaWorld.Set(cutter, "bemarSpawnPoint", spot);
		PizzaWorld.Set(cutter, "timeText", PizzaWorld.Part<UnityEngine.UI.Text>(cutter.transform, "Time"));
		MeshRenderer button = PizzaWorld.Part<MeshRenderer>(cutter.transform, "Button");
		button.sharedMaterial = new Material((Shader)null);
		PizzaWorld.Set(cutter, "buttonRenderer", button);
		PizzaWorld.Set(cutter, "emptyContentButton", PizzaWorld.Part<PushButton>(cutter.transform, "Empty"));
		PizzaWorld.Set(cutter, "startActionButton", PizzaWorld.Part<PushButton>(cutter.transform, "Start"));
		BemarBase bemar = Bemar(spot);

		cutter.AddProduct(Career2CheckoutTests.Part(PizzaWorld.Pepperoni, Vector3.zero));
		cutter.AddProduct(Career2CheckoutTests.Part(PizzaWorld.Pepperoni, Vector3.zero));
		cutter.Cut();
		Assert.True(cutter.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => !cutter.IsRunning, 1000));

		Assert.Equal(PizzaWorld.Pepperoni, bemar.BemarContains.CurrentContainsID);
		Assert.Equal(PizzaWorld.SlicedPepperoni, bemar.DecorationProductId);
		Assert.Equal(BemarInsidesType.Sliced, bemar.BemarContains.CurrentInsidesType);
		Assert.Equal(500f, bemar.BemarContains.CurrentGramsWeight);
		Assert.Equal(500f, cutter.CurrentProductGramsWeight);
	}

	[Fact]
	public void TheSauceMachineCooksTomatoAndGarlicFromTheShelfIntoGarlicSauceInItsBemar()
	{
		PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		var machineObject = new GameObject("SauceMachine");
		machineObject.SetActive(false);
		PizzaSauceMachine machine = machineObject.AddComponent<PizzaSauceMachine>();
		PizzaMachineBemarSpawnPoint spot = PizzaWorld.Part<PizzaMachineBemarSpawnPoint>(machineObject.transform, "BemarSpot");
		PizzaWorld.Set(machine, "bemarSpawnPoint", spot);
		PizzaWorld.Set(machine, "productsContainer", PizzaWorld.Part<PizzaSauceMachineContainer>(machineObject.transform, "Container"));
		PizzaWorld.Set(machine, "machineVisuals", PizzaWorld.Part<PizzaSauceMachineVisuals>(machineObject.transform, "Visuals"));
		PizzaWorld.Set(machine, "transferProductPartsSpawnPoint", PizzaWorld.Part<SpawnPoint>(machineObject.transform, "Inside"));
		machineObject.SetActive(true);
		BemarBase bemar = Bemar(spot);
		PizzaSauceStats made = null;
		machine.MakeSauceEnd += (sauce, quantity) => made = sauce;

		machine.TransferProductPart(Career2CheckoutTests.Part(PizzaWorld.Tomato, Vector3.zero));
		machine.TransferProductPart(Career2CheckoutTests.Part(PizzaWorld.Garlic, Vector3.zero));
		machine.MakeSauce();
		Assert.True(EngineLoop.StepUntil(() => made != null, 2000));

		Assert.Equal(PizzaWorld.GarlicSauce, made.RecipeID);
		Assert.Equal(PizzaWorld.GarlicSauce, bemar.BemarContains.CurrentContainsID);
		Assert.Equal(BemarInsidesType.Sauce, bemar.BemarContains.CurrentInsidesType);
		Assert.Equal(100f, bemar.BemarContains.CurrentGramsWeight);
		Assert.Equal(1000f, machine.Container.CurrentQuantityUnits, 1);
	}
}
