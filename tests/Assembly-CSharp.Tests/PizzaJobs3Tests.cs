using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PizzaJobs3Tests : System.IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	private static T Child<T>(Transform parent, string name, Vector3 localPosition) where T : Component
	{
		T part = PizzaWorld.Part<T>(parent, name);
		part.transform.localPosition = localPosition;
		return part;
	}

	private static MeshRenderer Lamp(Transform parent)
	{
		MeshRenderer lamp = PizzaWorld.Part<MeshRenderer>(parent, "Lamp");
		lamp.sharedMaterial = new Material((Shader)null);
		return lamp;
	}

	/// <summary>
	/// The kitchen of the day-end tests with what pouring needs: the menu's quality settings (the pour
	/// effects), the kitchen's gravity state and the GUI's pouring monitor.
	/// </summary>
	private static void PouringKitchen(Transform kitchen)
	{
		PizzaDayEndTests.DayEndKitchen(kitchen);
		HandsKitchen(kitchen);
	}

	/// <summary>
	/// What the player's hands reach in the kitchen: the quality settings, gravity state, outlines,
	/// hints, repair mode, the panel of control hints and the pouring monitor.
	/// </summary>
	internal static void HandsKitchen(Transform kitchen)
	{
		PizzaWorld.Part<QualityManager>(kitchen, "Quality");
		PizzaWorld.Part<PhysicManager>(kitchen, "Physics");
		PizzaWorld.Part<CustomOutlineManager>(kitchen, "Outlines");
		PizzaWorld.Part<Hintorial>(kitchen, "Hintorial");
		PizzaWorld.Part<RepairCompanyList>(kitchen, "RepairCompanies");
		PizzaWorld.Part<RepairMode>(kitchen, "RepairMode");
		// The panel of control hints.
		var hints = new GameObject("Tutorial", typeof(RectTransform));
		hints.SetActive(false);
		var tutorial = hints.AddComponent<CS.GUI.GUITutorial>();
		var hint = PizzaWorld.Part<CS.GUI.GUIInputTutorial>(hints.transform, "Hint");
		hint.gameObject.SetActive(false);
		PizzaWorld.Set(hint, "otherIcons", new List<UnityEngine.UI.Image>());
		PizzaWorld.Set(hint, "otherCustomIcons", new List<UnityEngine.UI.Image>());
		PizzaWorld.Set(hint, "otherLabels", new List<UnityEngine.UI.Text>());
		PizzaWorld.Set(tutorial, "inputTutorialPrefab", hint);
		PizzaWorld.Set(tutorial, "gridObject", PizzaWorld.Part<RectTransform>(hints.transform, "Grid").gameObject);
		hints.SetActive(true);
		CS.GUI.GUIKitchen.Me.tutorial = tutorial;
		CS.GUI.GUIKitchen.Me.gameObject.AddComponent<RectTransform>();
		CS.GUI.GUIKitchen.Me.photoMode = (CS.GUI.GUIPhotoModeBase)CareerScene.Widget(typeof(CS.GUI.GUIPhotoModeBase), "PhotoMode", CS.GUI.GUIKitchen.Me.transform);
		CS.GUI.GUIKitchen.Me.pouring = (CS.GUI.GUIPouringMonitor)CareerScene.Widget(typeof(CS.GUI.GUIPouringMonitor), "Pouring", CS.GUI.GUIKitchen.Me.transform);
	}

	/// <summary>
	/// The dough machine of the kitchen scene: its mixer bowl (a contents trigger and a water surface),
	/// its three switches, the lamps, the timer and the conveyor belt that carries the portions away.
	/// </summary>
	internal static PizzaDoughMachine DoughMachine(out PizzaDoughMachineMixerContainer bowl, out Switch block, out Switch mix)
	{
		var machineObject = new GameObject("DoughMachine");
		machineObject.SetActive(false);
		Transform m = machineObject.transform;
		m.position = new Vector3(3f, 0f, -3f);
		PizzaDoughMachine machine = machineObject.AddComponent<PizzaDoughMachine>();

		var bowlObject = new GameObject("MixerBowl");
		bowlObject.transform.SetParent(m, false);
		BoxCollider body = Child<BoxCollider>(bowlObject.transform, "Body", Vector3.zero);
		body.size = new Vector3(0.4f, 0.05f, 0.4f);
		body.gameObject.AddComponent<MovableBackup>();
		bowlObject.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider contents = Child<BoxCollider>(bowlObject.transform, "Contents", new Vector3(0f, 0.1f, 0f));
		contents.isTrigger = true;
		contents.size = new Vector3(0.38f, 0.2f, 0.38f);
		contents.gameObject.AddComponent<ContainsTrigger>();
		BoxCollider surface = Child<BoxCollider>(bowlObject.transform, "Water", new Vector3(0f, 0.02f, 0f));
		surface.isTrigger = true;
		surface.size = new Vector3(0.36f, 0.01f, 0.36f);
		MeshRenderer water = surface.gameObject.AddComponent<MeshRenderer>();
		water.sharedMaterial = new Material((Shader)null);
		WaterSurface waterSurface = surface.gameObject.AddComponent<WaterSurface>();
		PizzaWorld.Set(waterSurface, "surfaceRenderer", water);
		PizzaWorld.Set(waterSurface, "wallsRenderer", water);
		bowl = bowlObject.AddComponent<PizzaDoughMachineMixerContainer>();
		bowl.normalBody = body.gameObject;
		bowl.water = waterSurface;
		PizzaWorld.Set(bowl, "spawnPoints", new List<SpawnPoint> { Child<SpawnPoint>(bowlObject.transform, "SpawnPoint", Vector3.zero) });
		PizzaWorld.Set(bowl, "fluidsMaxVolume", 2000f);
		bowlObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.PizzaDoughMachine;

		PizzaWorld.Set(machine, "mixerContainer", bowl);
		PizzaWorld.Set(machine, "conveyorBelt", Child<PizzaDoughMachineConveyorBelt>(m, "Belt", new Vector3(1f, 0f, 0f)));
		PizzaWorld.Set(machine, "doughStartTransform", Child<Transform>(m, "DoughStart", new Vector3(1f, 0.1f, 0f)));
		PizzaWorld.Set(machine, "cageTransform", Child<Transform>(m, "Cage", Vector3.up));
		PizzaWorld.Set(machine, "mainButtonControlLampRenderer", Lamp(m));
		PizzaWorld.Set(machine, "mixingControlLampRenderer", Lamp(m));
		PizzaWorld.Set(machine, "cleaningControlLampRenderer", Lamp(m));
		PizzaWorld.Set(machine, "dividingControlLampRenderer", Lamp(m));
		PizzaWorld.Set(machine, "timerText", PizzaWorld.Part<TMPro.TextMeshProUGUI>(m, "Timer"));
		GameObject blocker = PizzaWorld.Part<BoxCollider>(m, "Blocker").gameObject;
		blocker.SetActive(false);
		PizzaWorld.Set(machine, "containerBlockingCollider", blocker);
		PizzaDoughMachineSwitches switches = machineObject.AddComponent<PizzaDoughMachineSwitches>();
		PizzaWorld.Set(switches, "clearMixerContainerSwitch", PizzaWorld.Part<Switch>(m, "Clear"));
		block = PizzaWorld.Part<Switch>(m, "Block");
		PizzaWorld.Set(block, "modeCount", 1);
		mix = PizzaWorld.Part<Switch>(m, "Mix");
		PizzaWorld.Set(switches, "blockDoughMachineSwitch", block);
		PizzaWorld.Set(switches, "beginMixProcessSwitch", mix);
		machineObject.SetActive(true);
		return machine;
	}

	/// <summary>
	/// A product of the pizza pantry taken into the hand, held over the bowl.
	/// </summary>
	private static InfiniteProduct Take(int id, Container over, float height = 0.5f)
	{
		var product = (InfiniteProduct)ProductsManager.Me.CreateProduct(id, Player.Me.MainSpawnPoint, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)product && !product.IsMoving, 300));
		product.transform.position = over.transform.position + new Vector3(0f, height, 0f);
		return product;
	}

	/// <summary>
	/// Turned over the bowl until it holds the amount, then set upright again.
	/// </summary>
	private static void Pour(InfiniteProduct product, System.Func<bool> enough)
	{
		product.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		var bowlDbg = Object.FindObjectOfType<PizzaDoughMachineMixerContainer>();
		Assert.True(EngineLoop.StepUntil(enough, 600));
		product.transform.rotation = Quaternion.identity;
		EngineLoop.Step(30);
		product.transform.position = new Vector3(5f, 0f, 5f);
	}

	/// <summary>
	/// Salt, water and flour of the pantry put in the mixer's bowl by hand, in a Napoli dough's
	/// ratios.
	/// </summary>
	internal static void FillBowl(PizzaDoughMachineMixerContainer bowl)
	{
		// Six spoons of salt, shaken from the shaker.
		var salt = (InfiniteSpiceProduct)Take(PizzaWorld.Salt, bowl);
		salt.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		for (int i = 0; i < 6; i++)
		{
			salt.StartAddAmount(salt.quantityPerSphere);
			Assert.True(EngineLoop.StepUntil(() => !salt.AddingStart || bowl.virtualProductPartStats.Sum(s => s.quantity) >= 5f * (i + 1), 300));
			EngineLoop.Step(20);
		}
		salt.transform.position = new Vector3(5f, 0f, 5f);
		// The water jug, then the opened flour bag, turned over the bowl.
		InfiniteProduct water = Take(PizzaWorld.Water, bowl);
		Pour(water, () => bowl.FluidsQuantity >= 100f);
		// The bag's mouth is held down in the bowl: thrown flour is not carried by the engine here.
		InfiniteProduct flour = Take(PizzaWorld.Flour, bowl, 0.3f);
		((InfiniteFluidProduct)flour).OpenCloseBottle();
		Pour(flour, () => bowl.PartsTotalMass >= 1.5f * bowl.FluidsQuantity);
	}

	[Fact]
	public void SaltWaterAndFlourPutInTheMixerByHandAreMixedIntoAGradedNapoliDoughOnTheBelt()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PouringKitchen);
		PizzaDoughMachine machine = DoughMachine(out PizzaDoughMachineMixerContainer bowl, out Switch block, out Switch mix);
		var made = new List<PizzaDough>();
		machine.DoughMade += made.Add;
		EngineLoop.Step(5);

		FillBowl(bowl);
		float mass = bowl.PartsTotalMass + bowl.FluidsMass;

		// The cage closes on the bowl, then the mixer runs.
		block.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => !block.LockState, 600));
		Assert.True(machine.CanMix());
		mix.OnLeftClick();
		Assert.True(machine.MachineState.HasFlag(PizzaDoughMachineState.Mixing));
		Assert.True(EngineLoop.StepUntil(() => made.Count > 0 && machine.MachineState.HasFlag(PizzaDoughMachineState.Idle), 6000));

		// The mix is portioned by the shipped dough sizes, the largest first, and every portion is a
		// perfect Napoli dough.
		Assert.Equal(2, made[0].VolumeLevel);
		Assert.InRange(mass - made.Sum(d => d.GetMass), 0f, 199f);
		Assert.All(made, dough => Assert.Equal(PizzaWorld.Napoli, dough.PizzaDoughStats.RecipeID));
		Assert.All(made, dough => Assert.Equal(PizzaDoughState.Perfect, dough.PizzaDoughStats.DoughState));
		Assert.Empty(bowl.Parts);
		Assert.False(bowl.IsAnyFluid);
		Assert.Empty(errors.All);
	}
}
