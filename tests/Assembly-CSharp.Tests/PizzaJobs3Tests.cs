/*
 * Builds kitchen parts in a live engine scene and drives them with simulated mouse and key input.
 * The first test assembles the dough machine, pours salt, water and flour into its bowl from shelf
 * products, pulls the block lever and then the mix lever, and checks the dough portions that come
 * off the belt. The second test saves a pizza with one attached topping, starts a fresh world,
 * loads the save and checks that the topping is attached to the same pizza again. Each test starts
 * its world with PizzaWorld.Start before building anything, and the shared platform manager is
 * reset after every test.
 */
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PizzaJobs3Tests : System.IDisposable
{
	/// <summary>
	/// xUnit creates a new instance of the class for each test and disposes it afterwards, so the
	/// platform manager is reset before the next test in the "Engine" collection runs.
	/// </summary>
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// The position is set locally, so it is an offset from the parent rather than a world
	/// position.
	/// </summary>
	private static T Child<T>(Transform parent, string name, Vector3 localPosition) where T : Component
	{
		T part = PizzaWorld.Part<T>(parent, name);
		part.transform.localPosition = localPosition;
		return part;
	}

	/// <summary>
	/// Each call adds a new part named "Lamp" with a material of its own, so the machine's four
	/// lamp renderers never share a material instance.
	/// </summary>
	private static MeshRenderer Lamp(Transform parent)
	{
		MeshRenderer lamp = PizzaWorld.Part<MeshRenderer>(parent, "Lamp");
		lamp.sharedMaterial = new Material((Shader)null);
		return lamp;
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
		// The hint is the tutorial's prefab, so it is kept inactive, and its three lists are
		// filled with empty lists instead of being left null.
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
		// The machine object stays inactive until every serialized field below is set, so its
		// components do not wake with null references.
		machineObject.SetActive(false);
		Transform m = machineObject.transform;
		m.position = new Vector3(3f, 1.1f, -3f);
		PizzaDoughMachine machine = machineObject.AddComponent<PizzaDoughMachine>();

		var bowlObject = new GameObject("MixerBowl");
		bowlObject.transform.SetParent(m, false);
		BoxCollider body = Child<BoxCollider>(bowlObject.transform, "Body", Vector3.zero);
		body.size = new Vector3(0.62f, 0.05f, 0.62f);
		body.gameObject.AddComponent<MovableBackup>().parent = bowlObject.transform;
		body.gameObject.layer = 9;
		// A kinematic body keeps the bowl still under gravity while its child colliders move with
		// it.
		bowlObject.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider contents = Child<BoxCollider>(bowlObject.transform, "Contents", new Vector3(0f, 0.1f, 0f));
		contents.isTrigger = true;
		contents.size = new Vector3(0.6f, 0.2f, 0.6f);
		contents.gameObject.AddComponent<ContainsTrigger>();
		BoxCollider surface = Child<BoxCollider>(bowlObject.transform, "Water", new Vector3(0f, 0.02f, 0f));
		surface.isTrigger = true;
		surface.size = new Vector3(0.58f, 0.01f, 0.58f);
		MeshRenderer water = surface.gameObject.AddComponent<MeshRenderer>();
		water.sharedMaterial = new Material((Shader)null);
		WaterSurface waterSurface = surface.gameObject.AddComponent<WaterSurface>();
		PizzaWorld.Set(waterSurface, "surfaceRenderer", water);
		PizzaWorld.Set(waterSurface, "wallsRenderer", water);
		bowl = bowlObject.AddComponent<PizzaDoughMachineMixerContainer>();
		bowl.normalBody = body.gameObject;
		bowl.water = waterSurface;
		// There is one spawn point, at the bowl's origin.
		PizzaWorld.Set(bowl, "spawnPoints", new List<SpawnPoint> { Child<SpawnPoint>(bowlObject.transform, "SpawnPoint", Vector3.zero) });
		PizzaWorld.Set(bowl, "fluidsMaxVolume", 2000f);
		ContextObjectData context = bowlObject.AddComponent<ContextObjectData>();
		context.Type = ContextObjectsTypes.PizzaDoughMachine;
		// What is poured is held over the bowl.
		context.StartObjectPosition = Child<Transform>(bowlObject.transform, "PourStart", new Vector3(0f, 0.5f, 0f));

		// The lamps, timer, belt and blocker are separate parts under the machine, and the machine
		// reaches them only through these fields.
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
		// The blocking collider starts inactive.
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
	/// The player pours salt, water and flour from the pantry's shelf into the mixer's bowl, in a
	/// Napoli dough's ratios, each held over the bowl by its click and tipped while the click is
	/// held; the flour bag is opened in the hand first. Each is then put down on a counter.
	/// </summary>
	internal static void FillBowl(PizzaDoughMachineMixerContainer bowl)
	{
		// Water must come before flour, because the flour target is 1.5 times the fluid already in
		// the bowl. For example, if water stops at 104, flour is poured until the parts weigh at
		// least 156; with no fluid, the flour check would pass at once.
		var pours = new (int id, System.Func<bool> enough)[]
		{
			(PizzaWorld.Salt, () => bowl.virtualProductPartStats.Where(s => s.productID == PizzaWorld.Salt).Sum(s => s.quantity) >= 30f),
			(PizzaWorld.Water, () => bowl.FluidsQuantity >= 100f),
			(PizzaWorld.Flour, () => bowl.PartsTotalMass >= 1.5f * bowl.FluidsQuantity),
		};
		// Each product is placed 0.5 further along z than the last. Its counter is 0.8 along x and
		// 0.1 lower.
		Vector3 shelf = bowl.transform.position + new Vector3(2.2f, 0.2f, -1f);
		foreach ((int id, System.Func<bool> enough) in pours)
		{
			shelf.z += 0.5f;
			var product = (InfiniteProduct)PizzaKitchen.Shelf(id, shelf);
			TableSpawnPoint counter = PizzaKitchen.Counter(shelf + new Vector3(0.8f, -0.1f, 0f));
			PlayerInput.ClickOn(product);
			// The product must be in the hand and at rest before the next input, for up to 300
			// frames.
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)product && !product.IsMoving, 300));
			if (id == PizzaWorld.Flour)
			{
				// F is held for exactly one frame to open the bag.
				Input.SetKey(KeyCode.F, true);
				EngineLoop.Step();
				Input.SetKey(KeyCode.F, false);
				Assert.True(EngineLoop.StepUntil(() => product.IsOpened, 300));
			}
			PlayerInput.ClickOn(bowl);
			// Clicking the bowl while holding the product must enter context mode on the same
			// frame.
			Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
			// Holding the click, the player draws the mouse back: it tips to its steepest.
			Input.SetMouseButton(0, true);
			// The click is held for 30 frames before the mouse moves, then the pull lasts 10
			// frames at -10.
			EngineLoop.Step(30);
			Input.SetAxis("Mouse Y", -10f);
			EngineLoop.Step(10);
			Input.SetAxis("Mouse Y", 0f);
			// The pour's own target is checked every frame, for up to 3000 frames, while the click
			// stays held.
			Assert.True(EngineLoop.StepUntil(enough, 3000));
			Input.SetMouseButton(0, false);
			// A right click leaves context mode.
			PlayerInput.Click(1);
			Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
			EngineLoop.Step(60);
			PlayerInput.ClickOn(counter);
			// Each product has to be resting on its counter before the next one is taken from the
			// shelf.
			Assert.True(EngineLoop.StepUntil(() => product.OwnerSpawnPoint == counter && !product.IsMoving, 600));
		}
	}

	[Fact]
	public void SaltWaterAndFlourPouredFromTheShelfIntoTheMixerAreMixedByItsLeversIntoAGradedNapoliDoughTakenFromTheBelt()
	{
		// Errors logged during the test are collected and must be empty at the end.
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaDoughMachine machine = DoughMachine(out PizzaDoughMachineMixerContainer bowl, out Switch block, out Switch mix);
		PizzaKitchen.Lever(block, new Vector3(-0.3f, 0.8f, 0.4f));
		PizzaKitchen.Lever(mix, new Vector3(0.3f, 0.8f, 0.4f));
		var made = new List<PizzaDough>();
		machine.DoughMade += made.Add;
		EngineLoop.Step(5);

		FillBowl(bowl);
		// The total of part and fluid mass is taken before mixing, so it can be compared with the
		// dough produced.
		float mass = bowl.PartsTotalMass + bowl.FluidsMass;

		// The cage closes on the bowl, then the mixer runs.
		PlayerInput.ClickOn(block);
		// The cage has closed once the block lever's LockState turns false.
		Assert.True(EngineLoop.StepUntil(() => !block.LockState, 600));
		PlayerInput.ClickOn(mix);
		// The Mixing flag must already be set on the frame of the click.
		Assert.True(machine.MachineState.HasFlag(PizzaDoughMachineState.Mixing));
		// Waits for at least one dough and for the machine to be back in Idle.
		Assert.True(EngineLoop.StepUntil(() => made.Count > 0 && machine.MachineState.HasFlag(PizzaDoughMachineState.Idle), 6000));
		// The first portion is taken from the belt.
		PlayerInput.ClickOn(made[0]);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)made[0] && !made[0].IsMoving, 300));

		// The mix is portioned by the shipped dough sizes, the largest first, and every portion is a
		// perfect Napoli dough.
		Assert.Equal(2, made[0].VolumeLevel);
		// Together the portions never outweigh the mix, and less than 199 of its mass is left
		// unportioned.
		Assert.InRange(mass - made.Sum(d => d.GetMass), 0f, 199f);
		Assert.All(made, dough => Assert.Equal(PizzaWorld.Napoli, dough.PizzaDoughStats.RecipeID));
		Assert.All(made, dough => Assert.Equal(PizzaDoughState.Perfect, dough.PizzaDoughStats.DoughState));
		// After the run the bowl holds no parts and no fluid.
		Assert.Empty(bowl.Parts);
		Assert.False(bowl.IsAnyFluid);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ToppingsOfASavedPizzaAreLoadedBackAttachedToThatPizza()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		PizzaBase pizza = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 0f);
		pizza.PizzaIngredientsComponent.AddDecorationProduct(service.DecorationProductFactory.CreateProduct(PizzaWorld.SlicedPepperoni, null, pizza.transform.position + new Vector3(0.05f, 0.05f, 0f), Quaternion.identity));
		// The topping is only counted as attached after some frames, for up to 600.
		Assert.True(EngineLoop.StepUntil(() => pizza.PizzaIngredientsComponent.AttachedProducts.Count == 1, 600));
		int pizzaID = pizza.GlobalId;

		// The second Start rebuilds the world, so only the loaded save can bring the pizza back.
		Game.SaveLoadManager.QuickSave();
		PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		Game.SaveLoadManager.Load(System.IO.Path.Combine(Game.Saves.SavePath, "[Pizza] quicksave"), false).ApplyLoad();

		// The loaded scene holds just one pizza, so finding the first PizzaBase is enough.
		PizzaBase loaded = Object.FindObjectOfType<PizzaBase>();
		Assert.Equal(pizzaID, loaded.GlobalId);
		IPizzaDecorationProduct topping = Assert.Single(loaded.PizzaIngredientsComponent.AttachedProducts);
		// The topping has to point back to the pizza's GlobalId as it was saved.
		Assert.Equal(pizzaID, topping.PizzaIDAttachedTo);
		Assert.Empty(errors.All);
	}
}
