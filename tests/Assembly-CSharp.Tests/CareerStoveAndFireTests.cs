using System.Collections.Generic;
using System.Linq;
using Recipes.Scoring;
using UnityEngine;
using Xunit;

/// <summary>
/// Heat and fire reach the game's handlers through the engine's trigger messages alone: the test
/// places the objects and steps the engine loop; it sends no message itself.
/// </summary>
[Collection("Engine")]
public class CareerStoveAndFireTests
{
	private const int Salt = 7;

	internal static HeatTrigger Flame(Vector3 position, float radius)
	{
		var flame = new GameObject("Flame");
		flame.transform.position = position;
		var trigger = flame.AddComponent<SphereCollider>();
		trigger.radius = radius;
		trigger.isTrigger = true;
		var heat = flame.AddComponent<HeatTrigger>();
		heat.constHeat = 100f;
		return heat;
	}

	[Fact]
	public void AProductInAPanOnALitBurnerFriesThroughTheHeatTriggersAndStopsWhenThePanIsLifted()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// A lit burner of the stove, under the shipped frying pan; the chicken breast lies in the pan.
		HeatTrigger burner = Flame(Vector3.zero, 0.05f);
		Container pan = Game.KitchenServices.ObjectsFactory.CreateContainer(101, new Vector3(0f, 0.06f, 0f), Vector3.one, Quaternion.identity);
		Product chicken = ProductsManager.Me.CreateProduct(3, new Vector3(2f, 0f, 0f), Vector3.one);
		var part = (ProductPart)chicken.InstantiateTemplate();
		part.transform.position = new Vector3(0f, 0.1f + part.PhysicsController.myContainsTrigger.bounds.extents.y, 0f);
		part.transform.SetParent(pan.transform, true);
		float roomTemperature = part.PhysicsController.Temperature;

		Assert.True(EngineLoop.StepUntil(() => part.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) > 0f, 600));
		Assert.Same(burner, pan.CurrentHeatTrigger);
		Assert.Same(pan.OwnHeatTrigger, part.PhysicsController.CurrentHeatTrigger);
		Assert.True(part.PhysicsController.Temperature > roomTemperature);

		pan.transform.position = new Vector3(0f, 1f, 0f);
		EngineLoop.Step(3);
		float fried = part.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying);
		EngineLoop.Step(180);

		Assert.Null(pan.CurrentHeatTrigger);
		Assert.Empty(burner.Attached);
		Assert.Equal(fried, part.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void APotatoInThePotBoilsAndACarrotOnTheBakingTrayBakesOnALitBurnerAndBurnsWhenLeftOn()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		HeatTrigger burner = Flame(Vector3.zero, 0.05f);
		burner.constHeat = 2000f;
		foreach (var (utensil, product, cooking) in new[] { (102, 2, GoodnesType.ThermalBoiling), (103, 4, GoodnesType.ThermalBaking) })
		{
			Container container = Career2CheckoutTests.Utensil(utensil, new Vector3(0f, 0.06f, 0f));
			ProductPart part = Career2CheckoutTests.Part(product, new Vector3(2f, 0f, 0f));
			Career2CheckoutTests.Put(container, part);

			Assert.True(EngineLoop.StepUntil(() => part.stats.thermalGoodness.GetAverageValue(cooking) >= 100f, 2000));
			Assert.Same(container.OwnHeatTrigger, part.PhysicsController.CurrentHeatTrigger);
			Assert.Equal(0f, part.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying));
			// Left on the burner, it overcooks towards burnt.
			Assert.True(EngineLoop.StepUntil(() => part.stats.thermalGoodness.GetAverageValue(cooking) >= 150f, 2000));

			Object.Destroy(container.gameObject);
			Object.Destroy(part.gameObject);
			EngineLoop.Step(2);
		}
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AChickenBreastClickedIntoOilPouredIntoThePanOnALitBurnerFriesThrough()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The frying pan on a lit burner of the counter, and a free place for the bottle.
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0f, 3f));
		Flame(new Vector3(0f, -0.06f, 3f), 0.05f).constHeat = 2000f;
		ProductPart chicken = FryChickenInOil(pan, CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 3f)));
		Assert.IsType<WaterHeatTrigger>(chicken.PhysicsController.CurrentHeatTrigger);
		Assert.Empty(errors.All);
	}

	// Olive oil poured into the pan by a click and the mouse's tilt, the bottle put down on its place, and a chicken
	// breast from the pantry clicked into the oil, which heats it until it is fried through.
	internal static ProductPart FryChickenInOil(Container pan, SpawnPoint bottlePlace)
	{
		CareerNewKitchenTests.PourOil(pan, 15f, bottlePlace);

		CareerNewKitchenTests.TakeFromThePantry(3);
		var chicken = (ProductPart)Player.Me.ActiveMovable;
		PlayerInput.ClickOn(pan);
		Assert.True(EngineLoop.StepUntil(() => chicken.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) >= 100f, 2000));
		return chicken;
	}

	// The sink: its place under the tap, whose switch runs the career's water (8).
	internal static (SinkSpawnPoint basin, Switch tap) Sink(Vector3 position)
	{
		var sink = new GameObject("Sink");
		sink.SetActive(false);
		sink.transform.position = position;
		SinkSpawnPoint basin = new GameObject("Basin").AddComponent<SinkSpawnPoint>();
		basin.transform.SetParent(sink.transform, false);
		basin.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.3f);
		sink.AddComponent<SinkStand>().spawnPoints = new List<SpawnPoint> { basin };
		var tap = new GameObject("Tap");
		tap.transform.SetParent(sink.transform, false);
		tap.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		SinkTap water = tap.AddComponent<SinkTap>();
		water.quantityPerSphere = 5f;
		CareerScene.Set(water, "fluidProductID", 8);
		water.fluid = new GameObject("Water").AddComponent<VirtualProductTransporter>();
		water.fluid.transform.SetParent(tap.transform, false);
		water.sw1 = new GameObject("Switch").AddComponent<Switch>();
		water.sw1.transform.SetParent(tap.transform, false);
		water.sw1.transform.localPosition = new Vector3(0.3f, 0f, 0f);
		water.sw1.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);
		water.sw1.modeCount = 1;
		foreach (Transform part in sink.GetComponentsInChildren<Transform>(true))
		{
			part.gameObject.layer = LayerMask.NameToLayer("Clickable");
		}
		sink.SetActive(true);
		return (basin, water.sw1);
	}

	// The pot taken in hand and put on the place.
	internal static void PutThePotOn(Container pot, SpawnPoint place)
	{
		PlayerInput.ClickOn(pot);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pot && !pot.IsMoving, 300));
		PlayerInput.ClickOn(place);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
	}

	// The pot taken to the sink, the tap turned on and off by its switch, and the pot put on the burner.
	internal static void FillAtTheTap(Container pot, (SinkSpawnPoint basin, Switch tap) sink, SpawnPoint burner)
	{
		PutThePotOn(pot, sink.basin);
		PlayerInput.ClickOn(sink.tap);
		Assert.True(EngineLoop.StepUntil(() => pot.FluidsQuantity >= 500f, 2000));
		PlayerInput.ClickOn(sink.tap);
		PutThePotOn(pot, burner);
	}

	[Fact]
	public void APotatoInWaterRunIntoThePotFromTheSinksTapBoilsOnALitBurner()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The sink; a lit burner with its place.
		var sink = Sink(new Vector3(-1.5f, 0f, 3f));
		Flame(new Vector3(1.5f, -0.06f, 3f), 0.05f).constHeat = 2000f;
		SpawnPoint burner = CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 3f));
		Container pot = Career2CheckoutTests.Utensil(102, new Vector3(0f, 0f, 3f));
		FillAtTheTap(pot, sink, burner);

		// The potato clicked into the water is heated by the water's heat trigger and boils.
		CareerNewKitchenTests.TakeFromThePantry(2);
		var potato = (ProductPart)Player.Me.ActiveMovable;
		PlayerInput.ClickOn(pot);
		Assert.True(EngineLoop.StepUntil(() => potato.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBoiling) >= 100f, 3000));
		Assert.IsType<WaterHeatTrigger>(potato.PhysicsController.CurrentHeatTrigger);

		// Boiled, the pot is taken off the burner to the counter, lower than the hand, and the potato in it salted with
		// the shaker while the click is held: the recipe's own 3 g. Scored against career recipe 2 it tastes right, its
		// salt on target and the water it boiled in no unwanted taste; unsalted it tasted less.
		PutThePotOn(pot, CareerNewKitchenTests.Place(new Vector3(0f, -0.5f, 3f)));
		DishComponentQualityRequirements boiled = Game.Configurations.Common.Recipes.FindRecipe(2).components.Single(c => c.name == "BoiledPotatoes").qualityRequirements.Single();
		ProductDetailedTasteScore Taste() => potato.stats.GetTasteScore(boiled, potato.stats.GetThermalScore(boiled, out _, out _).Score, null, out _, out _);
		float unsalted = Taste().Score;
		CareerNewKitchenTests.TakeFromThePantry(Salt);
		CareerPourMixCheckoutTests.Shake(potato, 3f);
		EngineLoop.Step(60);
		ProductDetailedTasteScore salted = Taste();
		Assert.Equal(1f, salted.Score);
		Assert.DoesNotContain(salted.Tastes, t => t.ScoreOutcomeType == ProductScoreOutcomeType.Unwanted);
		Assert.True(unsalted < salted.Score);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnAreaSetOnFireByAFlameGoesOutWhenTheExtinguishersSprayReachesIt()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		new GameObject("TickTock").AddComponent<TickTock>();
		CareerScene.Make<FireManager>("Fire", ("_data", Resources.Load<FireData>("FireData/FireData")));
		HeatTrigger flame = Flame(Vector3.zero, 0.3f);
		flame.fire = true;
		flame.CanSetFire = true;
		// A kitchen towel on the burner: a body whose thermal area can catch fire.
		var towel = new GameObject("Towel");
		towel.transform.position = new Vector3(0f, 0.2f, 0f);
		towel.AddComponent<Rigidbody>();
		towel.AddComponent<BoxCollider>().isTrigger = true;
		var area = towel.AddComponent<ThermalAreaChecker>();
		area.Init(new ThermalGoodness().CreateArea(false), null);
		// The extinguisher's spray, off until it is pressed; it is aimed at the towel.
		var extinguisher = new GameObject("Extinguisher");
		extinguisher.transform.position = new Vector3(0f, 0.2f, 0.6f);
		var spray = new GameObject("StopFire");
		spray.transform.SetParent(extinguisher.transform, false);
		var sprayBox = spray.AddComponent<BoxCollider>();
		sprayBox.isTrigger = true;
		sprayBox.size = new Vector3(0.5f, 0.5f, 1f);
		var sprinkler = spray.AddComponent<FireSprinkler>();
		sprinkler.particles = spray.AddComponent<ParticleSystem>();
		sprinkler.DeactivateSprinkler();
		EngineLoop.Step(3);

		Assert.True(area.Active);
		Assert.Same(flame, area.currentHeatTrigger);

		sprinkler.ActivateSprinkler();
		EngineLoop.Step(3);

		Assert.False(area.Active);
		Assert.Null(area.currentHeatTrigger);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASprinklerReleasedAndPressedAgainKeepsSprayingPastTheTimerABigFireStartedItWith()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		FireData data = Resources.Load<FireData>("FireData/FireData");
		CareerScene.Make<FireManager>("Fire", ("_data", data));
		var spray = new GameObject("StopFire");
		spray.AddComponent<BoxCollider>().isTrigger = true;
		var sprinkler = spray.AddComponent<FireSprinkler>();
		sprinkler.particles = spray.AddComponent<ParticleSystem>();
		EngineLoop.Step(3);

		// Started on the fire data's timer as a big fire does, then released and pressed again.
		sprinkler.ActivateSprinkler(data.SprinklersWorkingTime);
		EngineLoop.Step(3);
		sprinkler.DeactivateSprinkler();
		sprinkler.ActivateSprinkler();
		EngineLoop.Step(Mathf.CeilToInt(data.SprinklersWorkingTime / EngineLoop.FrameTime) + 60);

		Assert.True(sprinkler.SprinklerActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASkewerOnTheGrillIsTakenOffWithAnEmptyHandByAClickOnItsPlace()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The grill's skewer place, whose detector feels what lies on it, and a skewer put on it.
		var heater = new GameObject("Grill");
		heater.SetActive(false);
		heater.AddComponent<MeshRenderer>();
		GrillHeater grill = heater.AddComponent<GrillHeater>();
		grill.rend = heater.GetComponent<MeshRenderer>();
		heater.SetActive(true);
		var detector = new GameObject("Detector").AddComponent<GrillSpawnPointCollisionDetector>();
		CareerScene.Set(detector, "collidingObjects", new List<MovablePhysics>());
		detector.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		detector.transform.position = new Vector3(0f, 0f, 2f);
		SkewerSpawnPoint place = CareerScene.Make<SkewerSpawnPoint>("Skewer place", ("collisionDetector", detector), ("ownerGrillHater", grill));
		place.gameObject.layer = LayerMask.NameToLayer("Clickable");
		place.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.05f, 0.6f);
		place.transform.position = detector.transform.position;
		var root = new GameObject("Skewer") { layer = LayerMask.NameToLayer("Clickable") };
		root.SetActive(false);
		root.AddComponent<Rigidbody>();
		root.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.02f);
		root.AddComponent<BoxCollider>().isTrigger = true;
		root.AddComponent<MovablePhysics>();
		root.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.Skewer;
		var skewer = root.AddComponent<GrillSkewer>();
		CareerScene.Set(skewer, "attachPoint", new GameObject("AttachPoint").transform);
		root.transform.position = place.transform.position;
		root.SetActive(true);
		place.RegisterMovable(skewer, false, false);
		Assert.True(EngineLoop.StepUntil(() => detector.CollidingObjects.Count > 0, 10));

		// The click lands on the place beside the skewer.
		PlayerInput.AimAt(place.transform.position + new Vector3(0.25f, 0f, 0f));
		PlayerInput.Click();

		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)skewer && !skewer.IsMoving, 300));
		Assert.Null(place.spawn);
		Assert.Empty(errors.All);
	}
}
