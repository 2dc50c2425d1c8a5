using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BC.GamingPlatforms;
using LanleTix;
using Sushi;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using M = SushiRiceAndMatTests;

/// <summary>
/// The sushi kitchen's stations played through the player's input on the shipped data: the cutting machine, the
/// nigiri stand, the customers at the counter and a dish paid there, soy sauce, clearing the mat, tempura, tamagoyaki,
/// the wasabi grater, the paper towel of the oil drain tray and the rice from the shelf to the oke.
/// </summary>
[Collection("Engine")]
public class SushiJob4Tests : IDisposable
{
	public void Dispose()
	{
		UnityEngine.Input.ResetAll();
		GamingPlatformManager.Reset();
	}

	internal static void Clickable(GameObject root)
	{
		foreach (Transform part in root.GetComponentsInChildren<Transform>(true))
		{
			part.gameObject.layer = 9;
		}
	}

	// A place on the kitchen's counter to put things down on.
	internal static SpawnPoint Spot(Vector3 position)
	{
		var spot = new GameObject("Spot").AddComponent<SpawnPoint>();
		spot.transform.position = position;
		spot.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.3f);
		spot.gameObject.layer = 9;
		return spot;
	}

	// A product of the shop's on the kitchen's shelf, as the pantry holds it.
	internal static Clickable Shelf(int id, Vector3 position)
	{
		GameObject product = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, id.ToString()));
		product.transform.position = position;
		product.SetActive(false);
		product.AddComponent<ProductGroupSetter>().groupToSet = ProductsManager.Me.GetProductGroup(id);
		product.SetActive(true);
		return product.GetComponent<Clickable>();
	}

	// A stash of the kitchen's, as the scene holds it: the product's dispenser that counts its stock, whose model shows and
	// whose click detector takes clicks while there is stock.
	internal static SushiLimitedProduct Stash(int id, Vector3 position)
	{
		GameObject stash = M.Inactive("Stash", position);
		stash.layer = 9;
		GameObject model = M.Child<Transform>(stash, "Model", Vector3.zero).gameObject;
		BoxCollider clickDetector = stash.AddComponent<BoxCollider>();
		clickDetector.size = new Vector3(0.3f, 0.2f, 0.3f);
		var models = stash.AddComponent<SpawnerModelSwitcher>();
		SushiKitchen.Set(models, "thresholdsInfo", M.Entries(typeof(SpawnerModelSwitcher), "Thresholds",
			M.Entry(typeof(SpawnerModelSwitcher), "Thresholds", ("countThreshold", 1), ("desiredObject", model))));
		SushiKitchen.Set(models, "clickDetector", clickDetector);
		var product = stash.AddComponent<SushiLimitedProduct>();
		stash.AddComponent<ProductGroupSetter>().groupToSet = ProductsManager.Me.GetProductGroup(id);
		stash.SetActive(true);
		return product;
	}

	// A bowl of the kitchen's (M.Bowl), on the clickable layer, its parts known to it as the scene bakes them.
	internal static T Bowl<T>(string name, Vector3 position, ContextObjectsTypes type, bool fluids = false) where T : Container
	{
		GameObject bowlObject = M.Inactive(name, position);
		T bowl = M.Bowl<T>(bowlObject, type);
		if (fluids)
		{
			M.Surface(bowl);
		}
		Clickable(bowlObject);
		return bowl;
	}

	internal static T Ready<T>(T bowl) where T : Container
	{
		bowl.gameObject.SetActive(true);
		MovableBackup.AddBackup(bowl.gameObject);
		return bowl;
	}

	// What a movable of the kitchen foresees its way into the hand with.
	private static void Predicting(GameObject movable, Vector3 size)
	{
		GameObject prediction = M.Child<Transform>(movable, "CollisionPrediction", Vector3.zero).gameObject;
		prediction.layer = 10;
		Rigidbody body = prediction.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		BoxCollider box = prediction.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		prediction.AddComponent<CollisionPredictionController>();
	}

	private static ContextObjects CustomContext(string name)
	{
		var data = (ContextRelationsData)typeof(ContextStrategyController).GetField("_relationsData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ContextStrategyController.Me);
		return data.CustomContextObjects.Single(x => x.name == name);
	}

	internal static void Take(Component movable)
	{
		PlayerInput.ClickOn(movable);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == movable.GetComponent<IMovable>() && !ActionsManager.Me.SomethingIsMoving, 600));
		M.Wait(0.3f);
	}

	// The player clicks a product on the shelf and a piece of it comes to the hand.
	internal static ProductPart TakeFrom(Clickable shelf, int id)
	{
		PlayerInput.ClickOn(shelf);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart part && part.ID == id && !part.IsMoving, 600));
		M.Wait(0.3f);
		return (ProductPart)Player.Me.ActiveMovable;
	}

	internal static void PutDown(SpawnPoint spot)
	{
		PlayerInput.ClickOn(spot);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 600));
		M.Wait(0.3f);
	}

	// The player takes the shelf's bottle, clicks the container with it and holds the click while it pours, until the
	// container holds the quantity; then the bottle is put back.
	internal static void Pour(int bottleId, Container into, float quantity, SpawnPoint shelf)
	{
		// The shelf's bottle stands in its holder once the bundles are loaded.
		var bottle = UnityEngine.Object.FindObjectsOfType<InfiniteFluidProduct>().Single(b => b.ID == bottleId);
		Take(bottle);
		PlayerInput.ClickOn(into);
		Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
		Assert.True(PlayerInput.Hold(0, () => into.FluidsQuantity >= quantity, 6000));
		M.Wait(1f);
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		PutDown(shelf);
	}

	// A cutting machine's lid animator: its open and close clips end with the events that tell the machine the lid moved.
	internal static Animator LidAnimator(CutterMachineAnimationController lid)
	{
		AnimationClip Clip(string name, string endEvent)
		{
			var clip = new AnimationClip { name = name, length = 0.3f };
			clip.AddEvent(new AnimationEvent { functionName = endEvent, time = 0.3f });
			return clip;
		}
		var lidAnimation = new RuntimeAnimatorController { defaultState = "Closed", animationClips = new[] { new AnimationClip { name = "Closed", isLooping = true }, Clip("Open", "OnLiftComplete"), Clip("Close", "OnLowerComplete") } };
		lidAnimation.AddTransition("OpenAnimationTrigger", "Open");
		lidAnimation.AddTransition("CloseAnimationTrigger", "Close");
		Animator lidAnimator = lid.gameObject.AddComponent<Animator>();
		lidAnimator.runtimeAnimatorController = lidAnimation;
		return lidAnimator;
	}

	// The kitchen's cutting machine: the product slot under its lid, the container slot, the start and empty buttons.
	internal static SushiCuttingMachine CuttingMachine(Vector3 position)
	{
		GameObject machineObject = M.Inactive("CuttingMachine", position);
		machineObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.3f);
		SushiCuttingMachine machine = machineObject.AddComponent<SushiCuttingMachine>();
		SushiCuttingMachineProductSpawnPoint productSlot = M.Child<SushiCuttingMachineProductSpawnPoint>(machineObject, "ProductSlot", new Vector3(0f, 0.2f, 0f));
		CutterMachineAnimationController lid = M.Child<CutterMachineAnimationController>(machineObject, "Lid", new Vector3(0f, 0.3f, 0f));
		Animator lidAnimator = LidAnimator(lid);
		SushiKitchen.Set(lid, "cutterMachineCapAnimator", lidAnimator);
		SushiKitchen.Set(productSlot, "cutterMachine", machine);
		SushiKitchen.Set(productSlot, "cutterMachineAnimationController", lid);
		SpawnPoint containerSlot = M.Child<SpawnPoint>(machineObject, "ContainerSlot", new Vector3(0.4f, -0.1f, 0f));
		containerSlot.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.3f);
		PushButton start = M.Child<PushButton>(machineObject, "StartButton", new Vector3(-0.25f, 0.1f, -0.1f));
		start.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.06f, 0.06f);
		start.OnClick = new UnityEvent();
		start.OnClick.AddListener(machine.Cut);
		PushButton empty = M.Child<PushButton>(machineObject, "EmptyButton", new Vector3(-0.25f, -0.05f, -0.1f));
		empty.OnClick = new UnityEvent();
		empty.OnClick.AddListener(machine.EmptyContent);
		SushiCuttingMachineVisuals visuals = machineObject.AddComponent<SushiCuttingMachineVisuals>();
		SushiKitchen.Set(visuals, "owner", machine);
		SushiKitchen.Set(visuals, "timeText", M.Child<UnityEngine.UI.Text>(machineObject, "Time", Vector3.zero));
		MeshRenderer light = start.gameObject.AddComponent<MeshRenderer>();
		light.sharedMaterial = new Material((Shader)null);
		SushiKitchen.Set(visuals, "buttonRenderer", light);
		SushiKitchen.Set(machine, "cutterMachineProductSpawnPoint", productSlot);
		SushiKitchen.Set(machine, "containerSpawnPoint", containerSlot);
		SushiKitchen.Set(machine, "startActionButton", start);
		SushiKitchen.Set(machine, "emptyContentButton", empty);
		SushiKitchen.Set(machine, "visuals", visuals);
		Clickable(machineObject);
		machineObject.SetActive(true);
		return machine;
	}

	[Fact]
	public void TheCuttingMachineCutsAShelfSalmonFilletIntoTheMakiStripsOfTheShippedCellsInAPlateOnItsSlot()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		SushiCuttingMachine machine = CuttingMachine(new Vector3(0f, 0.8f, 1f));
		CutterMachineAnimationController lid = machine.GetComponentInChildren<CutterMachineAnimationController>();
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(1.2f, 0.8f, 1f), ContextObjectsTypes.Plate));
		Clickable fillets = Shelf(3010, new Vector3(-1.2f, 0.5f, -1f));

		// A fillet goes in under the lid, which opens, takes it and closes.
		TakeFrom(fillets, 3010);
		PlayerInput.ClickOn(machine);
		Assert.True(EngineLoop.StepUntil(() => machine.CurrentProductID == 3010 && Player.Me.ActiveMovable == null && !lid.IsOpened, 600));
		M.Wait(0.3f);
		// The plate goes on the container slot, and the start button runs the machine.
		Take(plate);
		PlayerInput.ClickOn(machine);
		Assert.True(EngineLoop.StepUntil(() => machine.AttachedContainer == plate && Player.Me.ActiveMovable == null, 600));
		M.Wait(0.3f);
		PlayerInput.ClickOn(machine.GetComponentsInChildren<PushButton>()[0]);
		Assert.True(machine.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => !machine.IsRunning, 2000));
		EngineLoop.Step(10);

		// A 400 g fillet makes twenty strips of the strip's 20 g.
		Assert.Equal(20, plate.Parts.Count(p => p.ID == 3012));
		Assert.True(machine.IsEmpty);
		Assert.Empty(errors.All);
	}

	// The kitchen's nigiri stand: a slot with its hologram, the cursor that the player works with, the provider of what
	// lies around the stand, and the camera point that looks down at it.
	internal static NigiriCreationStand NigiriStand(Vector3 position)
	{
		GameObject standObject = M.Inactive("NigiriStand", position);
		standObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.3f);
		standObject.layer = 9;
		NigiriCreationStand stand = standObject.AddComponent<NigiriCreationStand>();
		stand.spawnPoints = new List<SpawnPoint>();
		var slots = standObject.AddComponent<Spawnpoints.SlotSpawnPointManager>();
		BoxCollider slotCollider = M.Child<BoxCollider>(standObject, "Slot", new Vector3(0f, 0.03f, 0f));
		slotCollider.size = new Vector3(0.08f, 0.02f, 0.08f);
		var slot = slotCollider.gameObject.AddComponent<Spawnpoints.SlotSpawnPoint>();
		SushiKitchen.Set(slots, "spawnPoints", new List<Spawnpoints.SlotSpawnPoint> { slot });
		var hologram = new NigiriCreationSlotHologramData();
		SushiKitchen.Set(hologram, "slot", slot);
		SushiKitchen.Set(hologram, "hologramObject", M.Child<Clickable>(standObject, "Hologram", new Vector3(0f, 0.03f, 0f)));
		hologram.HologramObject.gameObject.SetActive(false);
		var interaction = standObject.AddComponent<NigiriStandInteractionComponent>();
		SushiKitchen.Set(interaction, "stand", stand);
		RollingMatProductsProvider provider = M.Child<RollingMatProductsProvider>(standObject, "Products", Vector3.zero);
		SushiKitchen.Set(provider, "checkingAreaBounds", new Bounds(Vector3.zero, new Vector3(1f, 0.5f, 1f)));
		SushiKitchen.Set(provider, "checkingLayers", (LayerMask)LayerMask.GetMask("Ingredient"));
		SushiKitchen.Set(stand, "slotSpawnPointManager", slots);
		SushiKitchen.Set(stand, "interactionComponent", interaction);
		SushiKitchen.Set(stand, "areaProductsProvider", provider);
		SushiKitchen.Set(stand, "spawners", new List<Product>());
		SushiKitchen.Set(stand, "slotHolograms", new List<NigiriCreationSlotHologramData> { hologram });
		stand.cameraPoint = M.Child<Transform>(standObject, "CameraPoint", new Vector3(0f, 0.5f, -0.3f));
		stand.cameraPoint.rotation = Quaternion.LookRotation(new Vector3(0f, -0.5f, 0.3f));
		standObject.SetActive(true);
		return stand;
	}

	[Fact]
	public void MovingTwoPiecesIntoAStandsTwoSlotsTellsTheCallerOnceWhenBothHaveLanded()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		GameObject standObject = M.Inactive("Stand", new Vector3(0f, 0.8f, 1f));
		var slots = standObject.AddComponent<Spawnpoints.SlotSpawnPointManager>();
		SushiKitchen.Set(slots, "spawnPoints", new List<Spawnpoints.SlotSpawnPoint>
		{
			M.Child<Spawnpoints.SlotSpawnPoint>(standObject, "Slot 1", new Vector3(-0.1f, 0.03f, 0f)),
			M.Child<Spawnpoints.SlotSpawnPoint>(standObject, "Slot 2", new Vector3(0.1f, 0.03f, 0f))
		});
		standObject.SetActive(true);
		var pieces = new List<IMovable>();
		for (int i = 0; i < 2; i++)
		{
			ProductPart piece = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1")).GetComponent<ProductPart>();
			piece.stats = Game.Configurations.Common.Products.GetProductByID(1).stats.CloneToPartStats(1, ProductType.Regular, 100f);
			pieces.Add(piece);
		}
		EngineLoop.Step(3);
		int told = 0;

		Assert.True(slots.TryMoveMovablesToSlots(pieces, null, () => told++));

		Assert.True(EngineLoop.StepUntil(() => told > 0 && !ActionsManager.Me.SomethingIsMoving, 600));
		EngineLoop.Step(3);
		Assert.Equal(1, told);
		Assert.Equal(2, slots.GetNumFilledSlots());
		Assert.Empty(errors.All);
	}

	// At the stand, the player makes a nigiri of the seasoned rice that lies beside it, shapes it, lays the salmon slice
	// that lies beside it on it, and takes it to the plate.
	private static Nigiri MakeNigiri(NigiriCreationStand stand, Container plate)
	{
		BlobProductPart rice = null;
		BlobProductHelpers.TryCreateBlob(Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId, 100f, stand.transform.position + new Vector3(0.3f, 0f, -0.1f), Quaternion.identity, blob => rice = blob);
		ProductPart slice = Career2CheckoutTests.Part(3011, stand.transform.position + new Vector3(-0.3f, 0f, 0.1f));
		Assert.True(EngineLoop.StepUntil(() => rice != null, 300));
		M.Wait(0.3f);

		// With empty hands the player clicks the stand and presses the key that makes a nigiri of the rice in its slot.
		PlayerInput.ClickOn(stand);
		Assert.True(EngineLoop.StepUntil(() => stand.InteractionStateMachine != null, 300));
		M.Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => stand.InteractionComponent.GetSelectedNigiri() != null, 300));
		Nigiri nigiri = stand.InteractionComponent.GetSelectedNigiri();
		// The key held shapes it.
		M.Hold(KeyCode.F, true);
		Assert.True(EngineLoop.StepUntil(() => nigiri.HasProperShape, 600));
		M.Hold(KeyCode.F, false);
		// Pointing at the slice, the player lays it on the nigiri, and leaves the stand.
		M.PointAndClick(stand.InteractionComponent, slice);
		M.Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => nigiri.AttachedProducts.Count == 1, 300));
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => stand.InteractionStateMachine == null && Stand.LockedStand == Player.Me, 600));
		M.Wait(1f);

		Take(nigiri);
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Contains(nigiri) && !nigiri.IsMoving, 600));
		M.Wait(0.3f);
		return nigiri;
	}

	[Fact]
	public void AtTheNigiriStandThePlayerShapesANigiriOfSeasonedRiceLaysASalmonSliceOnItAndTakesItToAPlate()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(1.2f, 0.8f, 1f), ContextObjectsTypes.Plate));

		Nigiri nigiri = MakeNigiri(NigiriStand(new Vector3(0f, 0.8f, 1f)), plate);

		Assert.Equal(3011, nigiri.AttachedProducts[0].ProductPartStats.productID);
		Assert.IsType<Sushi.DishEvaluation.DishNigiri>(Sushi.DishEvaluation.DishEvaluationMethods.GetDishData(plate).DishElements.Single());
		Assert.Empty(errors.All);
	}

	// A sushi plate of the kitchen's, which goes to the counter; its body is seen (what lies on it is stacked by its bounds).
	internal static SushiPlateContainer SushiPlate(Vector3 position)
	{
		SushiPlateContainer plate = Bowl<SushiPlateContainer>("SushiPlate", position, ContextObjectsTypes.Plate);
		plate.normalBody.AddComponent<MeshRenderer>();
		SushiKitchen.Set(plate, "movableDestinations", new List<MovableDestination> { MovableDestination.SushiMainPlate });
		return Ready(plate);
	}

	// The counter's first slot for regular customers; its first place takes clicks.
	internal static SushiCheckoutSlot CounterSlot()
	{
		SushiCheckoutSlot slot = UnityEngine.Object.FindObjectOfType<SushiCheckoutStand>().RegularCheckoutSlots[0];
		slot.SlotSpawnPoints[0].gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.4f);
		slot.SlotSpawnPoints[0].gameObject.layer = 9;
		return slot;
	}

	// The player lays the plate in hand at the counter's place and, looking at its rim on the player's side (the look
	// comes to it before it passes over anything that lies on the plate), locks it with the special action key.
	internal static void Serve(SushiCheckoutSpawnPoint place)
	{
		PlayerInput.ClickOn(place);
		Assert.True(EngineLoop.StepUntil(() => place.GetMainPlate() != null && Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 600));
		M.Wait(0.3f);
		Vector3 plate = place.GetMainPlate().transform.position;
		Vector3 towardPlayer = Camera.main.transform.position - plate;
		towardPlayer.y = 0f;
		PlayerInput.AimAt(plate + towardPlayer.normalized * 0.13f);
		M.Press(KeyCode.F);
		Assert.True(place.IsDishLocked);
	}

	[Fact]
	public void AnEmptyPlateLaidAndLockedAtTheCounterIsRefusedAndTheNigiriThePlayerMadeOnItIsTakenByARegularWhoLikesSalmonAndPaid()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		M.KitchenAids();
		SushiKitchen.SkipPhase();
		SushiCheckoutSlot slot = CounterSlot();
		SushiCheckoutSpawnPoint place = slot.SlotSpawnPoints[0];
		SushiPlateContainer plate = SushiPlate(new Vector3(1.2f, 0.8f, 1f));
		NigiriCreationStand stand = NigiriStand(new Vector3(0f, 0.8f, 1f));
		RegularDishServeResult served = null;
		sushi.DishServe.RegularDishServed += result => served = result;
		float cash = WI.PlayerStats.Me.Cash;

		// An empty plate: the regular customer who comes to it buys nothing, and it stays.
		Take(plate);
		Serve(place);
		Assert.True(EngineLoop.StepUntil(() => slot.IsOccupied, 20000));
		Assert.True(EngineLoop.StepUntil(() => !slot.IsOccupied, 20000));
		Assert.Same(plate, place.GetMainPlate());
		Assert.Null(served);
		// The player unlocks it and takes it back, puts a nigiri on it and lays it there again.
		PlayerInput.AimAt(place);
		M.Press(KeyCode.F);
		Assert.False(place.IsDishLocked);
		Take(plate);
		PutDown(Spot(new Vector3(1.2f, 0.8f, 1f)));
		MakeNigiri(stand, plate);
		Take(plate);
		Serve(place);

		// A regular customer who likes salmon (the slice's or the strip's, as each customer's taste is drawn) takes it and pays.
		Assert.True(EngineLoop.StepUntil(() => served != null, 100000));
		Assert.Null(place.GetMainPlate());
		Assert.True(served.DishEvaluationData.Score > 0f);
		Assert.Equal(cash + served.MoneyReward, WI.PlayerStats.Me.Cash, 3);
		Assert.Equal(served.ExpReward, sushi.PlayerStats.TotalExp);
		Assert.Empty(errors.All);
	}

	private static List<SpecialCustomerBehaviourData> SpecialCustomers()
	{
		SushiCustomersController controller = TemporalSingleton<SushiNPCManager>.Me.CustomersControllers[1];
		var customers = (System.Collections.IDictionary)controller.GetType().BaseType
			.GetField("spawnedCustomersData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
		return customers.Values.Cast<object>().Select(record => (SpecialCustomerBehaviourData)record.GetType().GetField("data").GetValue(record)).ToList();
	}

	[Fact]
	public void AtTheCounterAClickOnASeatedCustomerAcceptsTheOrderAndTheDeclineKeySendsTheOtherAway()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		M.KitchenAids();
		SushiKitchen.SkipPhase();
		Assert.True(EngineLoop.StepUntil(() => SpecialCustomers().Count == 2 && SpecialCustomers().All(x => x.currentState == SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance), 8000));
		List<SpecialCustomerBehaviourData> orders = SpecialCustomers();
		SushiCustomer[] customers = UnityEngine.Object.FindObjectsOfType<SushiCustomer>();
		SushiCustomer Seated(SpecialCustomerBehaviourData order) => customers.Single(c => Vector3.Distance(c.transform.position.With(y: 0f), order.targetCheckoutSlot.NavMeshAgentTarget.position.With(y: 0f)) < 0.5f);

		PlayerInput.ClickOn(Seated(orders[0]).SushiCustomerClickable);
		PlayerInput.AimAt(Seated(orders[1]).SushiCustomerClickable);
		M.Press(KeyCode.LeftBracket);
		EngineLoop.Step(300);

		Assert.True(sushi.Orders.TryGetOrderState(orders[0].assignedOrderUniqueId, out SushiOrderState accepted));
		Assert.Equal(SushiOrderState.Active, accepted);
		Assert.Equal(SpecialCustomerBehaviourData.State.WaitingForOrder, orders[0].currentState);
		Assert.True(sushi.Orders.TryGetOrderState(orders[1].assignedOrderUniqueId, out SushiOrderState declined));
		Assert.Equal(SushiOrderState.Declined, declined);
		// The declined customer stands up and walks off.
		Assert.Equal(SpecialCustomerBehaviourData.State.HeadingToFinalDestination, orders[1].currentState);
		Assert.Empty(errors.All);
	}

	private static SpecialCustomerBehaviourData AimAtTheFirstSeatedSpecialCustomer()
	{
		SushiKitchen.Start();
		M.KitchenAids();
		SushiKitchen.SkipPhase();
		Assert.True(EngineLoop.StepUntil(() => SpecialCustomers().Count == 2 && SpecialCustomers().All(x => x.currentState == SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance), 8000));
		SpecialCustomerBehaviourData order = SpecialCustomers()[0];
		SushiCustomer customer = UnityEngine.Object.FindObjectsOfType<SushiCustomer>().Single(c => Vector3.Distance(c.transform.position.With(y: 0f), order.targetCheckoutSlot.NavMeshAgentTarget.position.With(y: 0f)) < 0.5f);
		PlayerInput.AimAt(customer.SushiCustomerClickable);
		return order;
	}

	[Fact]
	public void AtClosingTimeACustomerAlreadyWalkingOffIsNotSentBackToStandUp()
	{
		using var errors = new LoggedErrors();
		SpecialCustomerBehaviourData order = AimAtTheFirstSeatedSpecialCustomer();
		M.Press(KeyCode.LeftBracket);
		Assert.True(EngineLoop.StepUntil(() => order.currentState == SpecialCustomerBehaviourData.State.HeadingToFinalDestination, 300));

		// The kitchen closes while the declined customer walks off.
		SushiKitchen.SkipPhase();
		Assert.Equal(SushiDayPhase.Cleanup, Game.CurrentSushiGameService.SushiTime.CurrentPhase);
		EngineLoop.Step(3);

		Assert.NotEqual(SpecialCustomerBehaviourData.State.Leaving, order.currentState);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AGameSavedWhileADeclinedCustomerStandsUpLoadsBackAndTheCustomerWalksOff()
	{
		using var errors = new LoggedErrors();
		SpecialCustomerBehaviourData order = AimAtTheFirstSeatedSpecialCustomer();
		// The game is saved while the customer stands up, and loaded back.
		M.Press(KeyCode.LeftBracket, () =>
		{
			Assert.Equal(SpecialCustomerBehaviourData.State.Leaving, order.currentState);
			Game.SaveLoadManager.QuickSave();
		});
		bool loaded = false;
		GameManager.Me.SaveLoaded += () => loaded = true;
		GameManager.Me.LoadGame(Game.SaveLoadManager.GetLastSave().path, false);
		Assert.True(EngineLoop.StepUntil(() => loaded && GameManager.DuringGame, 2000));
		Assert.True(EngineLoop.StepUntil(() => SpecialCustomers().Any(x => x.currentState == SpecialCustomerBehaviourData.State.HeadingToFinalDestination), 600));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void SoySauceFromTheShelfPoursIntoTheAdditionsBowlToTheBowlsMeasure()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		Container bowl = Bowl<Container>("SoyBowl", new Vector3(1f, 0.8f, 1f), ContextObjectsTypes.SushiAdditionsBowl, true);
		SushiKitchen.Set(bowl.gameObject.AddComponent<SushiPourStrategyContainerData>(), "quantityToKeepInContainer", 20f);
		Ready(bowl);
		Shelf(3032, new Vector3(-1.2f, 0.5f, -1f));
		EngineLoop.Step(3);
		var bottle = UnityEngine.Object.FindObjectsOfType<InfiniteFluidProduct>().Single(b => b.ID == 3032);

		Take(bottle);
		PlayerInput.ClickOn(bowl);
		Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 3000));
		EngineLoop.Step(60);

		Assert.Equal(3032, bowl.GetContainerFluidState());
		Assert.InRange(bowl.FluidsQuantity, 20f, 25f);
		Assert.Same(bottle, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ARowOfThePouringHoverOverAFilletShowsTheFilletsIcon()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		var row = (Sushi.GUI.Hovers.GUISushiPouringAutoHoverElement)CareerScene.Widget(typeof(Sushi.GUI.Hovers.GUISushiPouringAutoHoverElement), "Row", null);
		var icon = SpecialModeScene.Get<UnityEngine.UI.Image>(row, "targetProductIcon");
		// The row last showed another product, whose icon it still holds.
		icon.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);

		row.SetData(Career2CheckoutTests.Part(3010, new Vector3(1f, 0f, 2f)), 3032);

		Assert.Same(ProductsManager.Me.GetProductGroup(3010).icon, icon.sprite);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ClearingAMatWithRiceOnTheNoriHandsThePlayerTheShippedSquashedMaki()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		RollingMat mat = M.Mat(new Vector3(0f, 0.8f, 1f));
		Clickable(mat.gameObject);
		RollingMatContent content = mat.GetComponentInChildren<RollingMatContent>();
		Clickable nori = Shelf(6002, new Vector3(-1.2f, 0.5f, -1f));
		BlobProductPart rice = null;
		BlobProductHelpers.TryCreateBlob(Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId, 100f, new Vector3(0.4f, 0.8f, 1f), Quaternion.identity, blob => rice = blob);
		Assert.True(EngineLoop.StepUntil(() => rice != null, 300));

		// Nori on the mat and a portion of rice on it (the mat's cursor points at the rice), then off the mat.
		TakeFrom(nori, 6002);
		PlayerInput.ClickOn(mat);
		Assert.True(EngineLoop.StepUntil(() => content.HasNoriSet && Player.Me.ActiveMovable == null, 300));
		M.Wait(0.3f);
		PlayerInput.ClickOn(mat);
		Assert.True(EngineLoop.StepUntil(() => mat.IsRunning, 300));
		M.PointAndClick(mat.RunningLogic, rice);
		M.Press(KeyCode.F);
		Assert.True(content.RiceHolder.HasAnyRice);
		PlayerInput.Click(1);
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !mat.IsRunning, 300));
		M.Wait(1f);

		PlayerInput.AimAt(mat);
		M.Press(KeyCode.F);

		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is SquashedMaki squashed && !squashed.IsMoving, 300));
		Assert.Equal(6803, ((DummyMovable)Player.Me.ActiveMovable).id);
		Assert.False(content.HasNoriSet);
		Assert.Empty(errors.All);
	}

	// A bowl of the kitchen's for flour or tempura batter, in which a product is rolled or dipped.
	private static TempuraContainer TempuraBowl(Vector3 position)
	{
		TempuraContainer bowl = Bowl<TempuraContainer>("TempuraBowl", position, ContextObjectsTypes.TempuraContainer, true);
		LooseObjectsHolder loose = bowl.gameObject.AddComponent<LooseObjectsHolder>();
		SushiKitchen.Set(bowl, "rollInFlourContext", CustomContext("TempuraRollInFlour"));
		SushiKitchen.Set(bowl, "dipInTempuraContext", CustomContext("TempuraDipInTempura"));
		SushiRollInFlourContextAnimator roll = M.Child<SushiRollInFlourContextAnimator>(bowl.gameObject, "Roll", new Vector3(0f, 0.05f, 0f));
		SushiKitchen.Set(roll, "looseObjectsHolder", loose);
		SushiKitchen.Set(roll, "movableHolderTransform", roll.transform);
		SushiKitchen.Set(roll, "movableParentTransform", M.Child<Transform>(roll.gameObject, "Holder", Vector3.zero));
		SushiKitchen.Set(roll, "animator", roll.gameObject.AddComponent<Animator>());
		SushiKitchen.Set(roll, "defaultStateName", "Idle");
		SushiKitchen.Set(roll, "rollTriggerName", "roll");
		SushiDipInTempuraContextAnimator dip = M.Child<SushiDipInTempuraContextAnimator>(bowl.gameObject, "Dip", new Vector3(0f, 0.05f, 0f));
		SushiKitchen.Set(dip, "container", bowl);
		SushiKitchen.Set(dip, "movableParentTransform", M.Child<Transform>(dip.gameObject, "Holder", Vector3.zero));
		return Ready(bowl);
	}

	// The kitchen GUI's window of the input sequence minigames.
	private static void MinigameWindow()
	{
		Component window = CareerScene.Widget(typeof(Sushi.GUI.GUIInputSequenceMinigame), "Minigame", CS.GUI.GUIKitchen.Me.transform);
		foreach (Sushi.GUI.GUITimedInputTutorial timed in window.GetComponentsInChildren<Sushi.GUI.GUITimedInputTutorial>(true))
		{
			var ring = new Sushi.GUI.RingAnimation();
			SushiKitchen.Set(ring, "ringImage", timed.gameObject.AddComponent<UnityEngine.UI.Image>());
			SushiKitchen.Set(ring, "ringTransform", timed.GetComponent<RectTransform>());
			SushiKitchen.Set(timed, "ringAnimation", ring);
		}
		foreach (Sushi.GUI.GUIInputSequenceMinigameElement element in window.GetComponentsInChildren<Sushi.GUI.GUIInputSequenceMinigameElement>(true))
		{
			element.gameObject.SetActive(false);
		}
		window.gameObject.SetActive(false);
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.sushi, "inputSequenceMinigame", window);
	}

	// The shipped sequences ask for the minigame's two axes a second apart, the first a second after the product is
	// in place: the player presses each key on its time.
	private static void PlaySequence(KeyCode first, KeyCode second)
	{
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.IsCurrentContextMode, 60));
		float start = Time.time;
		M.Wait(1.3f - (Time.time - start));
		M.Press(first);
		M.Wait(2.3f - (Time.time - start));
		M.Press(second);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		M.Wait(0.3f);
	}

	[Fact]
	public void AShrimpRolledInFlourAndDippedInColdBatterIsAPerfectTempuraThatScoresOnAPlate()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		M.KitchenAids();
		MinigameWindow();
		Clickable flour = Shelf(6201, new Vector3(-1.2f, 0.5f, -1f));
		Clickable shrimps = Shelf(3040, new Vector3(-2.4f, 0.5f, -1f));
		Shelf(6111, new Vector3(-3.6f, 0.5f, -1f));
		TempuraContainer flourBowl = TempuraBowl(new Vector3(0f, 0.8f, 1f));
		TempuraContainer batterBowl = TempuraBowl(new Vector3(1.2f, 0.8f, 1f));
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(2.4f, 0.8f, 1f), ContextObjectsTypes.Plate));
		SpawnPoint shelf = Spot(new Vector3(-3.6f, 0.8f, 1f));
		EngineLoop.Step(3);

		// Flour in one bowl, cold batter poured in the other.
		TakeFrom(flour, 6201);
		PlayerInput.ClickOn(flourBowl);
		Assert.True(EngineLoop.StepUntil(() => flourBowl.Parts.Any(p => p.ID == 6201), 600));
		M.Wait(0.3f);
		Pour(6111, batterBowl, 25f, shelf);
		Assert.Equal(6111, batterBowl.GetContainerFluidState());
		// The shrimp, rolled in the flour and dipped in the batter.
		ProductPart shrimp = TakeFrom(shrimps, 3040);
		var tempura = shrimp.GetComponent<SushiProductTempura>();
		PlayerInput.ClickOn(flourBowl);
		PlaySequence(KeyCode.D, KeyCode.W);
		Assert.True(tempura.HasFlour);
		PlayerInput.ClickOn(batterBowl);
		PlaySequence(KeyCode.W, KeyCode.D);
		Assert.True(tempura.HasTempura && tempura.IsPerfect);
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Contains(shrimp), 600));

		// A regular customer who likes shrimp takes it from the counter: a tempura scored as its recipe asks.
		Assert.True(sushi.DishServe.TryServeRegularDish(3040, plate, out RegularDishServeResult served));
		Assert.Equal(80f, served.DishEvaluationData.Score, 3);
		Assert.True(served.MoneyReward > 0);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ABatterDipStartedRightAfterTheFlourRollShowsItsOwnKeysOnTheMinigameWindow()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		MinigameWindow();
		Clickable flour = Shelf(6201, new Vector3(-1.2f, 0.5f, -1f));
		Clickable shrimps = Shelf(3040, new Vector3(-2.4f, 0.5f, -1f));
		Shelf(6111, new Vector3(-3.6f, 0.5f, -1f));
		TempuraContainer flourBowl = TempuraBowl(new Vector3(0f, 0.8f, 1f));
		TempuraContainer batterBowl = TempuraBowl(new Vector3(1.2f, 0.8f, 1f));
		SpawnPoint shelf = Spot(new Vector3(-3.6f, 0.8f, 1f));
		EngineLoop.Step(3);
		TakeFrom(flour, 6201);
		PlayerInput.ClickOn(flourBowl);
		Assert.True(EngineLoop.StepUntil(() => flourBowl.Parts.Any(p => p.ID == 6201), 600));
		M.Wait(0.3f);
		Pour(6111, batterBowl, 25f, shelf);
		TakeFrom(shrimps, 3040);
		PlayerInput.ClickOn(flourBowl);
		PlaySequence(KeyCode.D, KeyCode.W);

		// The batter bowl clicked while the flour's window is still closing: it shows the dip's keys.
		PlayerInput.ClickOn(batterBowl);
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.IsCurrentContextMode, 60));
		Sushi.GUI.GUIInputSequenceMinigame window = CS.GUI.GUIKitchen.Me.sushi.InputSequenceMinigame;
		var dip = (Sushi.Minigames.InputSequenceMinigame)typeof(Sushi.GUI.GUIInputSequenceMinigame)
			.GetField("minigame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
		Func<List<Sushi.GUI.GUIInputSequenceMinigameElement>> shown = () => window.GetComponentsInChildren<Sushi.GUI.GUIInputSequenceMinigameElement>()
			.Where(e => e.TargetData != null).ToList();
		Assert.True(EngineLoop.StepUntil(() => shown().Count > 0 && shown().All(e => dip.Sequence.Contains(e.TargetData)), 120));
		Assert.Empty(errors.All);
	}

	// The kitchen's tamagoyaki pan on a lit burner: its own heat trigger, the oil's (which heats while the pan holds
	// oil), the omelette's frying with its visuals, and where the rolled omelette lands.
	private static TamagoyakiPan Pan(Vector3 position)
	{
		// The burner turned up high.
		CareerStoveAndFireTests.Flame(position, 0.05f).constHeat = 300f;
		TamagoyakiPan pan = Bowl<TamagoyakiPan>("TamagoyakiPan", position + new Vector3(0f, 0.06f, 0f), ContextObjectsTypes.TamagoyakiPan, true);
		GameObject panObject = pan.gameObject;
		panObject.AddComponent<MovablePhysics>();
		WaterHeatTrigger oilHeat = M.Child<WaterHeatTrigger>(panObject, "OilHeatTrigger", new Vector3(0f, 0.025f, 0f));
		oilHeat.waterSurface = pan.water;
		foreach (ContainerHeatTrigger heat in new[] { M.Child<ContainerHeatTrigger>(panObject, "HeatTrigger", new Vector3(0f, 0.025f, 0f)), oilHeat })
		{
			BoxCollider box = heat.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.28f, 0.1f, 0.28f);
			SushiKitchen.Set(heat, "thermalGoodnesType", GoodnesType.ThermalFrying);
			SushiKitchen.Set(heat, "containerAttached", pan);
		}
		TamagoyakiFryingLogic logic = M.Child<TamagoyakiFryingLogic>(panObject, "Frying", Vector3.zero);
		TamagoyakiFryingVisuals visuals = M.Child<TamagoyakiFryingVisuals>(logic.gameObject, "Visuals", Vector3.zero);
		SushiKitchen.Set(visuals, "rollAnimator", visuals.gameObject.AddComponent<Animator>());
		SushiKitchen.Set(visuals, "rollAnimationStates", new List<string> { "Roll1", "Roll2", "Roll3" });
		SushiKitchen.Set(visuals, "liquidAnimator", M.Child<Animator>(visuals.gameObject, "Liquid", Vector3.zero));
		SushiKitchen.Set(visuals, "liquidAnimationStates", new List<string> { "Liquid1", "Liquid2", "Liquid3" });
		SushiKitchen.Set(visuals, "defaultLiquidAnimationState", "Liquid");
		foreach (string mesh in new[] { "liquidSkinnedMeshRenderer", "rollSkinnedMeshRenderer" })
		{
			SkinnedMeshRenderer renderer = M.Child<SkinnedMeshRenderer>(visuals.gameObject, mesh, Vector3.zero);
			renderer.sharedMesh = new Mesh();
			SushiKitchen.Set(visuals, mesh, renderer);
		}
		SushiKitchen.Set(logic, "visuals", visuals);
		SushiKitchen.Set(pan, "fryingLogic", logic);
		SushiKitchen.Set(pan, "omeletteSpawnPoint", M.Child<SpawnPoint>(panObject, "Omelette", new Vector3(0f, 0.03f, 0f)));
		SushiKitchen.Set(pan, "addOilCustomContext", CustomContext("TamagoyakiAddOil"));
		Clickable(panObject);
		return Ready(pan);
	}

	// The kitchen's spatula, whose roll of the omelette plays at once.
	private static SpatulaController Spatula(Vector3 position)
	{
		GameObject spatulaObject = M.Inactive("Spatula", position);
		spatulaObject.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.02f, 0.25f);
		spatulaObject.AddComponent<Rigidbody>();
		spatulaObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.Spatula;
		SpatulaController spatula = spatulaObject.AddComponent<SpatulaController>();
		spatula.TTrigger = M.Child<ToolTrigger>(spatulaObject, "Blade", Vector3.zero);
		BoxCollider blade = spatula.TTrigger.gameObject.AddComponent<BoxCollider>();
		blade.isTrigger = true;
		blade.size = new Vector3(0.08f, 0.02f, 0.08f);
		GameObject colliders = M.Child<BoxCollider>(spatulaObject, "Colliders", Vector3.zero).gameObject;
		colliders.AddComponent<MovableBackup>();
		SushiKitchen.Set(spatula, "_collidersToClone", colliders);
		SushiSpatulaAnimator animator = spatulaObject.AddComponent<SushiSpatulaAnimator>();
		SushiKitchen.Set(animator, "animator", spatulaObject.AddComponent<Animator>());
		SushiKitchen.Set(animator, "rollOmeletteTriggerNames", new List<string> { "roll" });
		SushiKitchen.Set(animator, "rollOmeletteFinishedStateName", "");
		Clickable(spatulaObject);
		Predicting(spatulaObject, new Vector3(0.08f, 0.02f, 0.25f));
		spatulaObject.SetActive(true);
		return spatula;
	}

	[Fact]
	public void TamagoyakiMixFromALadleFriesInTheOiledPanAndThreeRollsOfTheSpatulaMakeATamagoyakiThatScores()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		M.KitchenAids();
		Shelf(3033, new Vector3(-1.2f, 0.5f, -1f));
		Shelf(6116, new Vector3(-2.4f, 0.5f, -1f));
		TamagoyakiPan pan = Pan(new Vector3(0f, 0.8f, 1f));
		Container ladle = Bowl<Container>("Ladle", new Vector3(1.2f, 0.8f, 1f), ContextObjectsTypes.LadleContainer, true);
		Predicting(ladle.gameObject, new Vector3(0.3f, 0.05f, 0.3f));
		Ready(ladle);
		SpatulaController spatula = Spatula(new Vector3(2.4f, 0.8f, 1f));
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(3.6f, 0.8f, 1f), ContextObjectsTypes.Plate));
		SpawnPoint shelf = Spot(new Vector3(-3.6f, 0.8f, 1f));
		SpawnPoint ladleRest = Spot(new Vector3(1.2f, 0.8f, 2.2f));
		SpawnPoint spatulaRest = Spot(new Vector3(2.4f, 0.8f, 2.2f));
		EngineLoop.Step(3);

		// Oil in the pan (the allowed liquid, 25 ml, within the proper range), the mix in the ladle.
		Pour(3033, pan, 25f, shelf);
		Pour(6116, ladle, 100f, Spot(new Vector3(-3.6f, 0.8f, 2.2f)));
		for (int roll = 1; roll <= 3; roll++)
		{
			// A pour of mix from the ladle, which fries until it can be rolled, and a roll of the spatula.
			Take(ladle);
			PlayerInput.ClickOn(pan);
			Assert.True(EngineLoop.StepUntil(() => pan.FryingLogic.HasLiquid, 60));
			PutDown(ladleRest);
			Assert.True(EngineLoop.StepUntil(() => pan.CanRoll(), 20000));
			Take(spatula);
			PlayerInput.ClickOn(pan);
			Assert.True(EngineLoop.StepUntil(() => pan.FryingLogic.CurrentRollIndex == roll % 3 && !ContextStrategyController.Me.IsCurrentContextMode, 600));
			PutDown(spatulaRest);
		}
		Assert.Equal(10f, ladle.FluidsQuantity, 3);
		Assert.True(EngineLoop.StepUntil(() => UnityEngine.Object.FindObjectsOfType<ProductPart>().Any(p => p.ID == 6033), 120));
		ProductPart tamagoyaki = UnityEngine.Object.FindObjectsOfType<ProductPart>().Single(p => p.ID == 6033);
		Assert.Equal(90f, tamagoyaki.Quantity, 3);
		Assert.False(pan.FryingLogic.IsActive);

		// Too hot for the hand: the player takes it from the pan with the plate.
		Take(plate);
		PlayerInput.ClickOn(tamagoyaki);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Contains(tamagoyaki), 600));
		// A regular customer takes it from the counter: a dish without a recipe, scored on its base.
		Assert.True(sushi.DishServe.TryServeRegularDish(3010, plate, out RegularDishServeResult served));
		Assert.Equal(80f, served.DishEvaluationData.Score, 3);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASpatulaCarryingThreePiecesTippedIntoTheTrashEmptiesAllBeforeItsContextCloses()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		SpatulaController spatula = Spatula(new Vector3(2.4f, 0.8f, 1f));
		var trash = new GameObject("Trash").AddComponent<TrashSpawnPoint>();
		EngineLoop.Step(3);
		ProductPart[] pieces = new ProductPart[3];
		for (int i = 0; i < 3; i++)
		{
			pieces[i] = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1")).GetComponent<ProductPart>();
			pieces[i].stats = Game.Configurations.Common.Products.GetProductByID(1).stats.CloneToPartStats(1, ProductType.Regular, 100f);
			spatula.TTrigger.Movables.Add(pieces[i]);
		}
		var context = ScriptableObject.CreateInstance<ContextObjects>();
		context.AddNewUpdateStrategy();
		context.UpdateStrategies[0].Name = nameof(TrashSpatulaStrategies);

		ContextStrategyController.Me.Execute(trash.ContextObjectData, spatula.GetComponent<ContextObjectData>(), context);

		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && !ActionsManager.Me.SomethingIsMoving, 600));
		// Every piece went into the trash, which throws them away.
		Assert.DoesNotContain(pieces, p => p != null);
		Assert.Empty(errors.All);
	}

	// The kitchen's wasabi grater: the grating area, its handle and brush, and where the root lies while grated; and
	// the grating window of the kitchen's GUI.
	private static WasabiGrater Grater(Vector3 position)
	{
		GameObject graterObject = M.Inactive("WasabiGrater", position);
		graterObject.AddComponent<BoxCollider>().size = new Vector3(0.12f, 0.03f, 0.2f);
		graterObject.AddComponent<Rigidbody>().isKinematic = true;
		graterObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.WasabiGrater;
		WasabiGrater grater = graterObject.AddComponent<WasabiGrater>();
		WasabiGraterVisuals visuals = M.Child<WasabiGraterVisuals>(graterObject, "Visuals", Vector3.zero);
		SushiKitchen.Set(visuals, "maskRenderTextureSize", 16);
		SushiKitchen.Set(visuals, "paintedMeshObject", M.Child<MeshRenderer>(visuals.gameObject, "Painted", Vector3.zero).gameObject);
		SushiKitchen.Set(visuals, "resultMeshObject", M.Child<MeshRenderer>(visuals.gameObject, "Result", Vector3.zero).gameObject);
		PaintData paint = M.Child<PaintData>(visuals.gameObject, "Surface", Vector3.zero);
		paint.gameObject.AddComponent<MeshCollider>();
		paint.gameObject.AddComponent<MeshRenderer>();
		SushiKitchen.Set(visuals, "paintData", paint);
		WasabiGraterContextController controller = M.Child<WasabiGraterContextController>(graterObject, "Context", Vector3.zero);
		WasabiGraterBrush brush = M.Child<WasabiGraterBrush>(controller.gameObject, "Brush", Vector3.zero);
		// The kitchen's paint manager, which stamps the brush marks on the grater.
		new GameObject("Paint").AddComponent<PaintManager>();
		SushiKitchen.Set(brush, "brushMeshObject", M.Child<Transform>(brush.gameObject, "BrushMesh", Vector3.zero).gameObject);
		var brushData = ScriptableObject.CreateInstance<BrushData>();
		brushData.MaskTexture = new Texture2D(8, 8);
		brushData.MaskNormal = new Texture2D(8, 8);
		SushiKitchen.Set(brush, "brushData", brushData);
		SushiKitchen.Set(brush, "distanceBetweenPaints", 0.01f);
		SushiKitchen.Set(brush, "visuals", visuals);
		WasabiGraterHandle handle = M.Child<WasabiGraterHandle>(controller.gameObject, "Handle", Vector3.zero);
		WasabiGraterProductVisuals root = M.Child<WasabiGraterProductVisuals>(handle.gameObject, "Root", Vector3.zero);
		MeshRenderer rootMesh = M.Child<MeshRenderer>(root.gameObject, "Mesh", Vector3.zero);
		SushiKitchen.Set(root, "visualsRoot", rootMesh.gameObject);
		SushiKitchen.Set(root, "offsetToApplyRenderer", rootMesh);
		SushiKitchen.Set(root, "offsetToApplyTextureName", "_MainTex");
		SushiKitchen.Set(root, "animator", root.gameObject.AddComponent<Animator>());
		SushiKitchen.Set(root, "gratingProgressPropertyName", "progress");
		SushiKitchen.Set(handle, "productVisuals", root);
		SushiKitchen.Set(handle, "localEndPosition", new Vector3(0f, -0.03f, 0f));
		SushiKitchen.Set(controller, "brush", brush);
		SushiKitchen.Set(controller, "visuals", visuals);
		SushiKitchen.Set(controller, "graterHandle", handle);
		SushiKitchen.Set(controller, "productMoveSpawnPoint", M.Child<SpawnPoint>(controller.gameObject, "RootPlace", new Vector3(0f, 0.05f, 0f)));
		SushiKitchen.Set(controller, "gratingAreaRect", new Rect(-0.04f, -0.08f, 0.08f, 0.16f));
		SushiKitchen.Set(controller, "progressMultiplier", 2f);
		SushiKitchen.Set(grater, "contextController", controller);
		SushiKitchen.Set(grater, "visuals", visuals);
		foreach (MeshRenderer mesh in graterObject.GetComponentsInChildren<MeshRenderer>(true))
		{
			mesh.sharedMaterial = new Material((Shader)null);
		}
		paint.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("StandardWithMask"));
		graterObject.layer = 9;
		graterObject.SetActive(true);
		Component window = CareerScene.Widget(typeof(Sushi.GUI.GUISushiGrating), "Grating", CS.GUI.GUIKitchen.Me.transform);
		window.gameObject.SetActive(false);
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.sushi, "sushiGrating", window);
		return grater;
	}

	[Fact]
	public void AWasabiRootGratedOnTheGraterByMovingItsHandleIsCollectedOntoAPlateAsTheWasabiAddon()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		Clickable roots = Shelf(6026, new Vector3(-1.2f, 0.5f, -1f));
		WasabiGrater grater = Grater(new Vector3(0f, 0.8f, 1f));
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(1.2f, 0.8f, 1f), ContextObjectsTypes.Plate));

		// The root is put on the grater, and the player moves the handle up and down (W and S) until it is grated.
		ProductPart root = TakeFrom(roots, 6026);
		PlayerInput.ClickOn(grater);
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.IsCurrentContextMode, 60));
		EngineLoop.Step(60);
		for (int stroke = 0; stroke < 20 && !grater.ContainsGratedWasabi; stroke++)
		{
			KeyCode key = stroke % 2 == 0 ? KeyCode.W : KeyCode.S;
			UnityEngine.Input.SetKey(key, true);
			EngineLoop.Step(10);
			UnityEngine.Input.SetKey(key, false);
		}
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		Assert.True(grater.ContainsGratedWasabi);
		Assert.True(root == null);
		M.Wait(0.5f);
		// Holding the plate, the player collects the grated wasabi onto it.
		Take(plate);
		PlayerInput.ClickOn(grater);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Any(p => p.ID == 6039), 600));

		Assert.Equal(10f, plate.Parts.Single(p => p.ID == 6039).Quantity, 3);
		Assert.False(grater.ContainsGratedWasabi);
		Assert.Equal(SushiAddonType.Wasabi, Game.Configurations.Sushi.Recipes.GetAddonType(6039));
		Assert.IsType<Sushi.DishEvaluation.DishAddon>(Sushi.DishEvaluation.DishEvaluationMethods.GetDishData(plate).DishElements.Single());
		Assert.Empty(errors.All);
	}

	[Fact]
	public void APaperTowelLaidOnTheOilDrainTrayIsTakenOffByTheSpecialActionAsTheUsedTowel6801()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		// The kitchen's roll of paper towel, and the oil drain tray.
		GameObject towelObject = M.Inactive("PaperTowel", new Vector3(-1.2f, 0.8f, 1f));
		towelObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.1f);
		towelObject.AddComponent<Rigidbody>();
		towelObject.AddComponent<MovableBackup>().LayerBackup = 9;
		MeshFilter towelMesh = towelObject.AddComponent<MeshFilter>();
		towelObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiPaperTowel;
		SushiPaperTowel towel = towelObject.AddComponent<SushiPaperTowel>();
		SushiKitchen.Set(towel, "initialSheetCount", 6);
		SushiKitchen.Set(towel, "meshFilter", towelMesh);
		SushiKitchen.Set(towel, "meshCollidersToUpdate", new List<MeshCollider>());
		SushiKitchen.Set(towel, "setupRecords", M.Entries(typeof(SushiPaperTowel), "SetupRecord", M.Entry(typeof(SushiPaperTowel), "SetupRecord", ("minimumSheetCount", 0), ("mesh", new Mesh()))));
		Clickable(towelObject);
		Predicting(towelObject, new Vector3(0.1f, 0.2f, 0.1f));
		towelObject.SetActive(true);
		SushiOilDrainContainer tray = Bowl<SushiOilDrainContainer>("OilDrainTray", new Vector3(0f, 0.8f, 1f), ContextObjectsTypes.SushiOilDrainTray);
		SushiKitchen.Set(tray, "maximumNumberOfSheets", 2);
		SushiKitchen.Set(tray, "singleSheetUseCount", 2);
		MeshRenderer sheet = M.Child<MeshRenderer>(tray.gameObject, "Sheet", new Vector3(0f, 0.01f, 0f));
		sheet.gameObject.SetActive(false);
		SushiKitchen.Set(tray, "paperTowelVisualization", sheet);
		SushiKitchen.Set(tray, "paperTowelMaterials", new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) });
		Ready(tray);
		SpawnPoint towelRest = Spot(new Vector3(-1.2f, 0.8f, 2.2f));

		Take(towel);
		PlayerInput.ClickOn(tray);
		Assert.True(EngineLoop.StepUntil(() => tray.HasPaperTowel && !ContextStrategyController.Me.IsCurrentContextMode, 600));
		Assert.Equal(4, towel.CurrentSheetCount);
		PutDown(towelRest);
		PlayerInput.AimAt(tray);
		M.Press(KeyCode.F);

		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is DummyMovable used && !used.IsMoving, 600));
		Assert.Equal(6801, ((DummyMovable)Player.Me.ActiveMovable).id);
		Assert.False(tray.HasPaperTowel);
		Assert.Empty(errors.All);
	}

	// The kitchen's rice cooker: its pot (where what is put in the cooker lands) with the water's surface, its visuals and
	// the cook button.
	internal static RiceCooker RiceCooker(Vector3 position)
	{
		GameObject cookerObject = M.Inactive("RiceCooker", position);
		cookerObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		RiceCookerContainer pot = M.Bowl<RiceCookerContainer>(M.Inactive("Pot", position), ContextObjectsTypes.SushiRiceCooker);
		M.Surface(pot);
		pot.transform.SetParent(cookerObject.transform, true);
		RiceCookerVisuals visuals = cookerObject.AddComponent<RiceCookerVisuals>();
		SushiKitchen.Set(visuals, "cookedRiceVisualizationParent", cookerObject.transform);
		RiceCooker cooker = cookerObject.AddComponent<RiceCooker>();
		SushiKitchen.Set(cooker, "container", pot);
		SushiKitchen.Set(cooker, "machineVisuals", visuals);
		SushiKitchen.Set(cooker, "cookerRenderer", cookerObject.AddComponent<MeshRenderer>());
		cooker.spawnPoints = new List<SpawnPoint> { pot.GetComponentInChildren<SpawnPoint>(true) };
		cookerObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiRiceCooker;
		PushButton cookButton = M.Child<PushButton>(cookerObject, "CookButton", new Vector3(0.2f, 0f, -0.2f));
		cookButton.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.06f, 0.06f);
		cookButton.OnClick = new UnityEvent();
		RiceCookerInputController input = cookerObject.AddComponent<RiceCookerInputController>();
		SushiKitchen.Set(input, "owner", cooker);
		SushiKitchen.Set(input, "cookRiceButton", cookButton);
		Clickable(cookerObject);
		cookerObject.SetActive(true);
		pot.gameObject.SetActive(true);
		return cooker;
	}

	[Fact]
	public void ShelfRiceIsRinsedInTheColanderCookedInTheRiceCookerAndSeasonedInTheOkeIntoTheRiceTheRecipesUse()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		M.KitchenAids();
		SushiRiceConfiguration riceConfig = Game.Configurations.Sushi.Rice;
		RiceCooker cooker = RiceCooker(new Vector3(0f, 0.8f, 1f));
		// The oke with its mixing animator, and the mixing spoon beside it.
		GameObject okeObject = M.Inactive("Oke", new Vector3(1.2f, 0.8f, 1f));
		RiceMixingAnimator mixing = okeObject.AddComponent<RiceMixingAnimator>();
		Shelter.SimpleAnimator spoonAnimator = M.Child<Shelter.SimpleAnimator>(okeObject, "SpoonAnimator", Vector3.up);
		SushiKitchen.Set(mixing, "spoonAnimator", spoonAnimator);
		SushiKitchen.Set(mixing, "spoonAnimationClip", new AnimationClip { name = "SpoonMix" });
		SushiKitchen.Set(mixing, "mixingToolParent", spoonAnimator.transform);
		SushiKitchen.Set(mixing, "scaledSpoonParent", spoonAnimator.transform);
		SushiKitchen.Set(mixing, "spoonAnimationScaleForBlobSetups", new List<float> { 1f, 1.5f });
		SushiKitchen.Set(mixing, "ricePosition", M.Child<Transform>(okeObject, "RicePosition", new Vector3(0f, 0.05f, 0f)));
		SushiKitchen.Set(mixing, "moveSpeed", 1f);
		SushiKitchen.Set(mixing, "rotateSpeed", 360f);
		SushiOke oke = M.Bowl<SushiOke>(okeObject, ContextObjectsTypes.SushiOke);
		M.Surface(oke);
		SushiKitchen.Set(oke, "riceMixingAnimator", mixing);
		Clickable(okeObject);
		Ready(oke);
		GameObject spoonObject = M.Inactive("MixingSpoon", new Vector3(2.4f, 0.8f, 1f));
		spoonObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.25f);
		spoonObject.AddComponent<Rigidbody>();
		spoonObject.AddComponent<SushiMixingSpoon>();
		spoonObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiMixingSpoon;
		Clickable(spoonObject);
		spoonObject.SetActive(true);
		// The sink, whose tap's switch runs the water, and the colander beside it.
		GameObject sinkObject = M.Inactive("Sink", new Vector3(-1.2f, 0.8f, 1f));
		sinkObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
		sinkObject.AddComponent<WorkStand>().spawnPoints = new List<SpawnPoint>();
		sinkObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.Sink;
		SinkTap tap = M.Child<SinkTap>(sinkObject, "Tap", Vector3.up);
		tap.sw1 = M.Child<Switch>(tap.gameObject, "Switch", Vector3.zero);
		tap.fluid = M.Child<VirtualProductTransporter>(tap.gameObject, "Water", new Vector3(0f, -0.5f, 0f));
		SushiKitchen.Set(tap, "fluidProductID", 3007);
		Clickable(sinkObject);
		sinkObject.SetActive(true);
		Container colander = Ready(Bowl<Container>("Colander", new Vector3(-2.4f, 0.8f, 1f), ContextObjectsTypes.SushiRiceColander));
		Clickable rices = Shelf(riceConfig.BaseRiceId, new Vector3(-1.2f, 0.5f, -1f));
		Shelf(3007, new Vector3(-2.4f, 0.5f, -1f));
		Shelf(3008, new Vector3(-3.6f, 0.5f, -1f));
		SpawnPoint shelf = Spot(new Vector3(-3.6f, 0.8f, 1f));
		SpawnPoint counter = Spot(new Vector3(3.6f, 0.8f, 1f));
		SpawnPoint rack = Spot(new Vector3(-4.8f, 0.8f, 1f));
		SpawnPoint side = Spot(new Vector3(4.8f, 0.8f, 1f));
		EngineLoop.Step(3);

		// Rice from the shelf goes into the colander, which is rinsed under the sink's tap and put down.
		ProductPart rice = TakeFrom(rices, riceConfig.BaseRiceId);
		float quantity = rice.stats.quantity;
		PlayerInput.ClickOn(colander);
		Assert.True(EngineLoop.StepUntil(() => colander.Parts.Contains(rice) && !rice.IsMoving, 600));
		M.Wait(0.3f);
		Take(colander);
		PlayerInput.ClickOn(sinkObject.GetComponent<WorkStand>());
		Assert.True(EngineLoop.StepUntil(() => rice.ID == riceConfig.RinsedRiceId && !ContextStrategyController.Me.IsCurrentContextMode, 1200));
		PutDown(rack);
		// The colander clicked on the cooker is tipped over it by the keys (in the game the rice falls out and is led
		// into the cooker; the stand-in has no gravity, so it stays) and put back; the rice goes in by hand. As much
		// water follows, and the cook button starts it.
		PlayerInput.AimAt(colander.transform.position + new Vector3(0f, 0f, -0.14f));
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == colander && !ActionsManager.Me.SomethingIsMoving, 600));
		PlayerInput.ClickOn(cooker);
		Input.SetKey(KeyCode.Keypad8, true);
		EngineLoop.Step(50);
		Input.SetKey(KeyCode.Keypad8, false);
		Assert.True(Vector3.Angle(colander.transform.up, Vector3.up) > 80f);
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PutDown(rack);
		Take(rice);
		PlayerInput.ClickOn(cooker);
		RiceCookerContainer pot = cooker.GetComponentInChildren<RiceCookerContainer>();
		Assert.True(EngineLoop.StepUntil(() => pot.Parts.Contains(rice) && Player.Me.ActiveMovable == null, 600));
		M.Wait(0.3f);
		Pour(3007, pot, quantity, shelf);
		PushButton cookButton = cooker.GetComponentInChildren<PushButton>();
		PlayerInput.ClickOn(cookButton);
		Assert.True(cooker.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => cooker.HasCookedRice, 2000));
		Assert.Equal(riceConfig.CookedRinsedRiceId, cooker.CurrentCookedRiceId);
		Assert.Equal(2 * quantity, cooker.CurrentCookedRiceQuantity, 3);

		// Holding the oke, the player clicks the cooker: a blob of the cooked rice lands in the oke.
		Take(oke);
		PlayerInput.ClickOn(cooker);
		Assert.True(EngineLoop.StepUntil(() => oke.parts.Count == 1, 300));
		Assert.Equal(riceConfig.CookedRinsedRiceId, oke.parts[0].ID);
		PutDown(counter);
		// A pour of rice vinegar on it, and the spoon mixes it into the seasoned rice that the recipes are made of.
		Pour(3008, oke, 25f, side);
		Take(spoonObject.GetComponent<SushiMixingSpoon>());
		// The player clicks the oke's rim, beside the rice.
		PlayerInput.AimAt(oke.transform.position + new Vector3(0f, 0f, -0.14f));
		Assert.Same(oke, Game.KitchenServices.KitchenInput.CurrentHovered);
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => oke.parts.Count == 1 && oke.parts[0].ID == riceConfig.SeasonedCookedRinsedRiceId && !ContextStrategyController.Me.IsCurrentContextMode, 1000));
		Assert.Equal(riceConfig.SeasonedCookedRinsedRiceId, riceConfig.ProperRiceRecipe.BaseProductId);
		Assert.Empty(errors.All);
	}

	// What the sushi tutorial's triggers watch beside the kitchen's mat, nigiri stand and counter: the rice cooker,
	// the cutting machine, the door and the phone.
	internal static void TutorialStations()
	{
		RiceCooker(new Vector3(-2f, 0.8f, 2f));
		CuttingMachine(new Vector3(2f, 0.8f, 2f));
		GameObject door = M.Inactive("Door", new Vector3(0f, 1f, -4f));
		door.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
		var doorController = door.AddComponent<CS.InteractableDoor.InteractableDoorController>();
		SushiKitchen.Set(doorController, "doorInteractions", new List<CS.InteractableDoor.DoorInteraction>());
		SushiKitchen.Set(doorController, "clickableColliders", new List<Collider>());
		Clickable(door);
		door.SetActive(true);
		SushiKitchen.Phone();
		// The kitchen's mat, nigiri stand and checkout places take clicks.
		RollingMat mat = UnityEngine.Object.FindObjectOfType<RollingMat>();
		SushiKitchen.Set(mat, "rollingMatContents", new List<RollingMatContent>());
		mat.transform.position = new Vector3(0f, 0.8f, 2f);
		mat.enabled = true;
		NigiriCreationStand stand = UnityEngine.Object.FindObjectOfType<NigiriCreationStand>();
		stand.transform.position = new Vector3(-1f, 0.8f, 3f);
		var slots = stand.gameObject.AddComponent<Spawnpoints.SlotSpawnPointManager>();
		BoxCollider slot = M.Child<BoxCollider>(stand.gameObject, "Slot", new Vector3(0f, 0.05f, 0f));
		slot.size = new Vector3(0.08f, 0.02f, 0.08f);
		SushiKitchen.Set(slots, "spawnPoints", new List<Spawnpoints.SlotSpawnPoint> { slot.gameObject.AddComponent<Spawnpoints.SlotSpawnPoint>() });
		SushiKitchen.Set(stand, "slotSpawnPointManager", slots);
		stand.enabled = true;
		SushiCheckoutSpawnPoint[] checkouts = UnityEngine.Object.FindObjectsOfType<SushiCheckoutSpawnPoint>();
		for (int i = 0; i < checkouts.Length; i++)
		{
			checkouts[i].transform.position = new Vector3(i - 1.5f, 0.8f, 100f);
		}
		foreach (Component station in new Component[] { mat, stand }.Concat(checkouts))
		{
			station.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.4f);
			station.gameObject.layer = 9;
		}
	}

	[Fact]
	public void TheTutorialPlaysEachStepsVideoWithItsSubtitleOnThePhoneAsThePlayerFirstUsesEachPartOfTheKitchen()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start(tutorial: true);
		M.KitchenAids();
		Container plate = Ready(Bowl<Container>("Plate", new Vector3(1.2f, 0.8f, -1f), ContextObjectsTypes.Plate));
		SpawnPoint counter = Spot(new Vector3(2.4f, 0.8f, -1f));
		var checkouts = UnityEngine.Object.FindObjectsOfType<SushiCheckoutSpawnPoint>();
		var subtitles = Baking.GUI.PhoneUI.PhoneController.Me.GetComponentInChildren<Shelter.GUI.GUISubtitles>(true);
		// Each part of the kitchen that a step watches, with the step's tutorial; the mat and the nigiri stand are
		// clicked with a plate in hand, so that the player does not sit down to work at them.
		var steps = new List<(Component station, bool withPlate, int tutorial)>
		{
			(UnityEngine.Object.FindObjectOfType<CS.InteractableDoor.InteractableDoorController>(), false, 6),
			(UnityEngine.Object.FindObjectOfType<RiceCooker>(), false, 1),
			(UnityEngine.Object.FindObjectOfType<RollingMat>(), true, 2),
			(UnityEngine.Object.FindObjectOfType<SushiCuttingMachine>(), false, 4),
			(UnityEngine.Object.FindObjectOfType<NigiriCreationStand>(), true, 5),
			(checkouts.First(c => c.id == SushiConsts.REGULAR_CHECKOUTS_IDS[0]), false, 3),
			(checkouts.First(c => c.id == SushiConsts.SPECIAL_CHECKOUTS_IDS[0]), false, 7),
		};
		Assert.Empty(sushi.Tutorial.UnlockedTutorials);

		foreach ((Component station, bool withPlate, int tutorial) in steps)
		{
			if (withPlate)
			{
				Take(plate);
			}
			PlayerInput.ClickOn(station);
			// The step's video plays on the phone, with its subtitle.
			Assert.True(sushi.Tutorial.IsUnlocked(tutorial));
			Assert.True(EngineLoop.StepUntil(() => subtitles.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>(true).text == Localization.Get("sushi_tutorial_" + tutorial + "_subtitle"), 120));
			// The player goes back from the video and puts the phone away.
			Assert.True(EngineLoop.StepUntil(() =>
			{
				PlayerInput.Click(1);
				return !GameManager.Paused && Baking.GUI.PhoneUI.PhoneController.Me.State != Baking.GUI.PhoneUI.PhoneController.PhoneState.FullView;
			}, 20));
			M.Wait(0.5f);
			if (withPlate)
			{
				PutDown(counter);
			}
		}

		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, sushi.Tutorial.UnlockedTutorials.OrderBy(x => x));
		Assert.Empty(errors.All);
	}
}
