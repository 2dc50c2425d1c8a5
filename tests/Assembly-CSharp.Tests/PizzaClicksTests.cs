using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static PizzaWorld;

/// <summary>
/// The parts of the pizza kitchen scene that the player's clicks reach: a work table, the
/// decoration stand with its spot, rolling pin, ladle and bemar frame, and the shipped bemars.
/// </summary>
internal static class PizzaKitchen
{
	public const int Bemar = 1910;

	public static GameObject Obj(string name, Transform parent, Vector3 position, int layer = 9)
	{
		var obj = new GameObject(name) { layer = layer };
		obj.SetActive(false);
		obj.transform.SetParent(parent, false);
		obj.transform.localPosition = position;
		return obj;
	}

	public static T Body<T>(GameObject obj, Vector3 size) where T : Component
	{
		obj.AddComponent<BoxCollider>().size = size;
		return obj.AddComponent<T>();
	}

	/// <summary>
	/// The pizza kitchen of the checkout tests with what the player's hands reach, the repair
	/// companies, the hover window and the kitchen GUI's virtual cursor of the stands.
	/// </summary>
	public static void Kitchen(Transform kitchen)
	{
		PizzaCheckoutTests.CheckoutKitchen(kitchen);
		PizzaJobs3Tests.HandsKitchen(kitchen);
		Part<RepairCompanyList>(kitchen, "RepairCompanies");
		CS.GUI.GUIKitchen gui = CS.GUI.GUIKitchen.Me;
		// The hover window with the panels of the pizza kitchen's objects.
		var hover = new GameObject("HoverWindow", typeof(RectTransform));
		hover.SetActive(false);
		hover.transform.SetParent(gui.transform);
		gui.hoverWindow = hover.AddComponent<CS.GUI.GUIHoverWindow>();
		Set(gui.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		foreach ((string field, System.Type panel) in new[] { ("toolWindow", typeof(Pizza.GUI.Hovers.ToolHover)), ("tasteWindow", typeof(CS.GUI.GUIHoverTaste)), ("pizzaProductHover", typeof(Pizza.GUI.Hovers.ProductHover)), ("pizzaContainerHover", typeof(Pizza.GUI.Hovers.ContainerHover)), ("pizzaBemarHover", typeof(Pizza.GUI.Hovers.BemarHover)), ("pizzaBemarDrawerHover", typeof(Pizza.GUI.Hovers.BemarDrawerHover)), ("pizzaTermomixHover", typeof(Pizza.GUI.Hovers.TermomixHover)), ("pizzaPizzaHover", typeof(Pizza.GUI.Hovers.PizzaHover)), ("pizzaOvenHover", typeof(Pizza.GUI.Hovers.OvenHover)) })
		{
			Set(gui.hoverWindow, field, CareerScene.Widget(panel, field, hover.transform));
		}
		Set(Get<Pizza.GUI.Hovers.ProductHover>(gui.hoverWindow, "pizzaProductHover"), "propertyIcons", Enumerable.Range(0, 3).Select(i => Part<UnityEngine.UI.Image>(hover.transform, "Property")).ToList());
		Set(Get<Pizza.GUI.Hovers.OvenHover>(gui.hoverWindow, "pizzaOvenHover"), "spotTexts", Enumerable.Range(0, 2).Select(i => Part<AutoLocalizedTextMeshProUGUI>(hover.transform, "Spot")).ToList());
		hover.SetActive(true);
		gui.pizzaDecorateWindow = (Pizza.GUI.PizzaDecorateWindow)CareerScene.Widget(typeof(Pizza.GUI.PizzaDecorateWindow), "DecorateWindow", gui.transform);
		gui.photoMode = (CS.GUI.GUIPhotoModeBase)CareerScene.Widget(typeof(CS.GUI.GUIPhotoModeBase), "PhotoMode", gui.transform);
		gui.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
		var cursor = new GameObject("VirtualCursor", typeof(RectTransform));
		cursor.transform.SetParent(gui.transform);
		Set(cursor.AddComponent<CS.GUI.WorldSpaceVirtualCursor>(), "cursorImageTransform", Part<UnityEngine.UI.Image>(cursor.transform, "CursorImage").transform);
	}

	/// <summary>
	/// A bemar of the kitchen, the shipped prefab, standing in a spot.
	/// </summary>
	public static BemarBase PlaceBemar(SpawnPoint spot)
	{
		var bemar = Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, Bemar.ToString())).GetComponent<BemarBase>();
		bemar.transform.position = spot.transform.position;
		spot.RegisterMovable(bemar, false, false);
		return bemar;
	}

	/// <summary>
	/// A shipped product of the pizza pantry standing on its shelf.
	/// </summary>
	public static Product Shelf(int id, Vector3 position)
	{
		return ProductsManager.Me.CreateProduct(id, position, Vector3.one);
	}

	/// <summary>
	/// The sauce machine of the kitchen: its body, lid animator, ingredients container (a trigger
	/// where the parts fall in), its start button and the shipped bemar in its bemar spot.
	/// </summary>
	public static PizzaSauceMachine SauceMachine(Vector3 position, out BemarBase bemar, out PushButton start)
	{
		GameObject machineObject = Obj("SauceMachine", null, position);
		Transform m = machineObject.transform;
		PizzaSauceMachine machine = Body<PizzaSauceMachine>(machineObject, new Vector3(0.5f, 0.4f, 0.5f));
		machineObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.PizzaSauceMachine;
		GameObject spotObject = Obj("BemarSpot", m, new Vector3(0f, -0.1f, -0.4f));
		PizzaMachineBemarSpawnPoint spot = Body<PizzaMachineBemarSpawnPoint>(spotObject, new Vector3(0.3f, 0.02f, 0.2f));
		GameObject inside = Obj("Inside", m, new Vector3(0f, 0.1f, 0f), 0);
		SpawnPoint insideSpot = inside.AddComponent<SpawnPoint>();
		GameObject containerObject = Obj("Container", m, new Vector3(0f, 0.1f, 0f), 0);
		var trigger = containerObject.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(0.3f, 0.3f, 0.3f);
		containerObject.AddComponent<Rigidbody>().isKinematic = true;
		PizzaSauceMachineContainer container = containerObject.AddComponent<PizzaSauceMachineContainer>();
		Set(container, "virtualSphereHitValidColliders", new List<Collider> { trigger });
		PizzaSauceMachineVisuals visuals = Part<PizzaSauceMachineVisuals>(m, "Visuals");
		// The lid opens at once and closes for a second, then rests closed.
		Animator animator = visuals.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "LidClosed" };
		Set(visuals, "machineAnimator", animator);
		foreach ((string field, string play, string state) in new[] { ("openLidAnimationInfo", "LidOpened", "LidOpened"), ("closeLidAnimationInfo", "CloseLid", "LidClosed") })
		{
			System.Type infoType = typeof(PizzaSauceMachineVisuals).GetNestedType("AnimationInfo", System.Reflection.BindingFlags.NonPublic);
			object info = System.Activator.CreateInstance(infoType);
			Set(info, "key", play);
			Set(info, "value", state);
			Set(visuals, field, info);
		}
		Set(machine, "bemarSpawnPoint", spot);
		Set(machine, "productsContainer", container);
		Set(machine, "machineVisuals", visuals);
		Set(machine, "transferProductPartsSpawnPoint", insideSpot);
		Set(machine, "spawnPoints", new List<SpawnPoint> { insideSpot });
		GameObject buttonObject = Obj("StartButton", m, new Vector3(0.3f, 0f, -0.3f));
		start = Body<PushButton>(buttonObject, new Vector3(0.05f, 0.05f, 0.05f));
		start.OnClick = new UnityEngine.Events.UnityEvent();
		PizzaSauceMachineInputController input = machineObject.AddComponent<PizzaSauceMachineInputController>();
		Set(input, "sauceMachine", machine);
		Set(input, "makeSauceButton", start);
		spotObject.SetActive(true);
		inside.SetActive(true);
		containerObject.SetActive(true);
		buttonObject.SetActive(true);
		machineObject.SetActive(true);
		bemar = PlaceBemar(spot);
		return machine;
	}

	/// <summary>
	/// The pizza peel lying on a table spot: its blade body, hand spot and timed pick-up and
	/// put-down animations.
	/// </summary>
	public static PizzaPeel Peel(SpawnPoint table)
	{
		GameObject peelObject = Obj("PizzaPeel", null, table.transform.position + Vector3.up * 0.05f);
		BoxCollider blade = peelObject.AddComponent<BoxCollider>();
		blade.size = new Vector3(0.4f, 0.02f, 0.6f);
		peelObject.AddComponent<Rigidbody>();
		peelObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.PizzaPeel;
		PizzaPeelAnimation animation = peelObject.AddComponent<PizzaPeelAnimation>();
		Set(animation, "animator", peelObject.AddComponent<Animator>());
		Set(animation, "pickupAnimation", new AnimationClip { name = "PickUp", length = 0.5f });
		Set(animation, "animTimeBeforePickUp", 0.25f);
		Set(animation, "putDownAnimation", new AnimationClip { name = "PutDown", length = 0.5f });
		Set(animation, "animTimeBeforePutDown", 0.25f);
		PizzaPeel peel = peelObject.AddComponent<PizzaPeel>();
		GameObject bladeSpot = Obj("Blade", peelObject.transform, new Vector3(0f, 0.02f, 0.1f), 0);
		peel.spawnPoints = new List<SpawnPoint> { bladeSpot.AddComponent<SpawnPoint>() };
		Set(peel, "pizzaPeelAnimation", animation);
		Set(peel, "peelColliders", new Collider[] { blade });
		Set(peel, "onFloorRotation", peelObject.transform);
		Set(peel, "angleToDropPizza", 60f);
		bladeSpot.SetActive(true);
		peelObject.SetActive(true);
		peel.PhysicsController.SetupPredictingCollisions();
		table.RegisterMovable(peel, false, false);
		return peel;
	}

	/// <summary>
	/// The oven: its stand with two spots in the baking chamber (a heat trigger of the fuelled
	/// oven), the flow of the peel, its hologram and heat bars.
	/// </summary>
	public static PizzaOvenStand Oven(Vector3 position, out PizzaOven oven)
	{
		GameObject standObject = Obj("Oven", null, position);
		Transform o = standObject.transform;
		standObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.6f, 1f);
		PizzaOvenStand stand = standObject.AddComponent<PizzaOvenStand>();
		PizzaOvenFlowManager flow = standObject.AddComponent<PizzaOvenFlowManager>();
		Set(stand, "pizzaOvenFlowManager", flow);
		HeatTrigger chamber = PizzaWorld.Chamber(o, 0f);
		chamber.GetComponent<BoxCollider>().size = new Vector3(1.2f, 0.3f, 0.6f);
		oven = standObject.AddComponent<PizzaOven>();
		Set(oven, "heatCurve", AnimationCurve.Linear(0f, 0f, 1f, 10f));
		Set(oven, "heatTrigger", chamber);
		var spots = new List<PizzaOvenSpot>();
		for (int i = 0; i < 2; i++)
		{
			GameObject spotObject = Obj("OvenSpot" + i, o, new Vector3(-0.3f + 0.6f * i, -0.1f, 0f), 0);
			PizzaOvenSpot spot = spotObject.AddComponent<PizzaOvenSpot>();
			Transform view = Obj("View", spotObject.transform, new Vector3(0f, 0.5f, -0.5f), 0).transform;
			view.localRotation = Quaternion.Euler(45f, 0f, 0f);
			Set(spot, "cameraPosition", view);
			Set(spot, "pizzaPeelStartAnimationPosition", Obj("PeelStart", spotObject.transform, new Vector3(0f, 0.05f, -0.3f), 0).transform);
			Set(spot, "pizzaOvenTrigger", Obj("Trash", spotObject.transform, Vector3.zero, 0).AddComponent<PizzaOvenTrigger>());
			foreach (Transform part in spotObject.transform)
			{
				part.gameObject.SetActive(true);
			}
			spotObject.SetActive(true);
			spots.Add(spot);
		}
		GameObject hologram = Obj("Hologram", o, Vector3.zero, 0);
		GameObject hologramMesh = Obj("HologramMesh", hologram.transform, Vector3.zero, 0);
		hologramMesh.AddComponent<MeshRenderer>();
		Set(hologram.AddComponent<PizzaOvenHologram>(), "hologramObject", hologramMesh);
		GameObject ui = Obj("InOvenUI", o, Vector3.zero, 0);
		PizzaInOvenUI inOvenUI = ui.AddComponent<PizzaInOvenUI>();
		foreach (string side in new[] { "left", "right" })
		{
			var panel = (RectTransform)CareerScene.Widget(typeof(RectTransform), side + "Panel", ui.transform);
			panel.gameObject.AddComponent<CanvasGroup>();
			Set(inOvenUI, side + "Panel", panel.gameObject);
			Set(inOvenUI, side + "PanelRect", panel);
			Set(inOvenUI, side + "PizzaInfo", CareerScene.Widget(typeof(ThermalProductBar), side + "Info", panel));
		}
		Set(inOvenUI, "canvasRect", CareerScene.Widget(typeof(RectTransform), "Canvas", ui.transform));
		Set(flow, "defaultPizzaPeelTransform", Obj("PeelRest", o, new Vector3(0f, 0.2f, -0.8f), 0).transform);
		Set(flow, "pizzaOvenHologram", hologram.GetComponent<PizzaOvenHologram>());
		Set(flow, "pizzaOvenStand", stand);
		Set(flow, "pizzaInOvenUI", inOvenUI);
		Set(flow, "ovenSpots", spots);
		foreach (Transform part in o)
		{
			part.gameObject.SetActive(true);
		}
		standObject.SetActive(true);
		return stand;
	}

	/// <summary>
	/// A plate on a table spot: its body, the spot that holds the pizza, and the context data that
	/// the peel puts the pizza down on.
	/// </summary>
	public static PizzaPlate Plate(SpawnPoint table)
	{
		GameObject plateObject = Obj("PizzaPlate", null, table.transform.position + Vector3.up * 0.05f);
		plateObject.AddComponent<Rigidbody>();
		PizzaPlate plate = plateObject.AddComponent<PizzaPlate>();
		GameObject body = Obj("Body", plateObject.transform, Vector3.zero);
		body.AddComponent<BoxCollider>().size = new Vector3(0.45f, 0.02f, 0.45f);
		body.AddComponent<MovableBackup>().parent = plateObject.transform;
		plate.normalBody = body;
		GameObject contents = Obj("Contents", plateObject.transform, new Vector3(0f, 0.05f, 0f), 0);
		BoxCollider trigger = contents.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(0.45f, 0.1f, 0.45f);
		contents.AddComponent<ContainsTrigger>();
		GameObject spot = Obj("PizzaSpot", plateObject.transform, new Vector3(0f, 0.02f, 0f), 0);
		spot.AddComponent<SpawnPoint>();
		plate.spawnPoints = new List<SpawnPoint> { spot.GetComponent<SpawnPoint>() };
		ContextObjectData peelData = plateObject.AddComponent<ContextObjectData>();
		peelData.Type = ContextObjectsTypes.PizzaPlate;
		Set(plate, "peelContextData", peelData);
		body.SetActive(true);
		contents.SetActive(true);
		spot.SetActive(true);
		plateObject.SetActive(true);
		table.RegisterMovable(plate, false, false);
		return plate;
	}

	/// <summary>
	/// The bell that the player rings for the next order.
	/// </summary>
	public static Bell OrderBell(Vector3 position)
	{
		GameObject bellObject = Obj("Bell", null, position);
		Bell bell = Body<Bell>(bellObject, new Vector3(0.1f, 0.1f, 0.1f));
		Set(bell, "movingPart", Obj("Button", bellObject.transform, Vector3.zero, 0).transform);
		bellObject.SetActive(true);
		return bell;
	}

	/// <summary>
	/// A pizza table spot at the given place.
	/// </summary>
	public static PizzaTableSpawnPoint Table(Vector3 position)
	{
		GameObject table = Obj("Table", null, position);
		PizzaTableSpawnPoint spot = Body<PizzaTableSpawnPoint>(table, new Vector3(0.5f, 0.05f, 0.5f));
		table.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.PizzaSpawnPoint;
		table.SetActive(true);
		return spot;
	}

	/// <summary>
	/// A spot of a plain kitchen counter at the given place.
	/// </summary>
	public static TableSpawnPoint Counter(Vector3 position)
	{
		GameObject counter = Obj("Counter", null, position);
		TableSpawnPoint spot = Body<TableSpawnPoint>(counter, new Vector3(0.6f, 0.05f, 0.6f));
		counter.SetActive(true);
		return spot;
	}

	/// <summary>
	/// The decoration stand: its spot (with the camera's place above it), the pizza view with the
	/// rolling pin, sauce and slice systems, the rolling pin and the ladle, and a bemar frame with
	/// two bemar spots.
	/// </summary>
	public static PizzaDecorationStand DecorationStand(Vector3 position, out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots)
	{
		GameObject standObject = Obj("DecorationStand", null, position);
		Transform s = standObject.transform;
		standObject.AddComponent<BoxCollider>().size = new Vector3(1f, 0.05f, 1f);
		PizzaDecorationStand stand = standObject.AddComponent<PizzaDecorationStand>();
		PizzaDecorationFlowManager flow = standObject.AddComponent<PizzaDecorationFlowManager>();

		GameObject spotObject = Obj("Spot", s, new Vector3(0f, 0.05f, 0f));
		spot = Body<PizzaDecorationSpot>(spotObject, new Vector3(0.5f, 0.02f, 0.5f));
		spotObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.PizzaSpawnPoint;
		Transform cameraPlace = Obj("CameraPlace", spotObject.transform, new Vector3(0f, 0.6f, 0f), 0).transform;
		cameraPlace.localRotation = Quaternion.Euler(90f, 0f, 0f);
		Set(spot, "cameraPosition", cameraPlace);
		spotObject.SetActive(true);
		cameraPlace.gameObject.SetActive(true);

		GameObject viewObject = Obj("PizzaView", s, Vector3.zero, 0);
		PizzaDecorationCameraComponentBase cameraSystem = viewObject.AddComponent<PizzaDecorationCameraComponentBase>();
		Set(cameraSystem, "viewCameraTransform", cameraPlace);
		PizzaDecorationViewController view = viewObject.AddComponent<PizzaDecorationViewController>();
		GameObject pinObject = Obj("RollingPin", s, new Vector3(0.6f, 0.1f, 0f));
		pinObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.05f);
		RollingPin pin = pinObject.AddComponent<RollingPin>();
		Set(pin, "animator", pinObject.AddComponent<Animator>());
		Set(pin, "rollingAnimation", new AnimationClip { name = "Rolling" });
		Set(pin, "registerToSpawnpointAfterRoll", 1f);
		RollingPinClickableComponent pinClick = pinObject.AddComponent<RollingPinClickableComponent>();
		Set(pinClick, "decorationManager", flow);
		Set(view, "rollingPin", pin);
		GameObject rolling = Obj("RollingSystem", viewObject.transform, Vector3.zero, 0);
		Set(rolling.AddComponent<PizzaDecorationRollingPinComponent>(), "inactivePosition", pinObject.transform);
		GameObject sauce = Obj("SauceSystem", viewObject.transform, Vector3.zero, 0);
		sauce.AddComponent<PizzaDecorationSauceComponent>();
		GameObject slices = Obj("SliceSystem", viewObject.transform, Vector3.zero, 0);
		slices.AddComponent<PizzaDecorationHologramComponent>();
		rolling.SetActive(true);
		sauce.SetActive(true);
		slices.SetActive(true);

		GameObject ladleObject = Obj("Ladle", s, new Vector3(-0.6f, 0.2f, 0f), 0);
		PizzaDecorationLadleComponent ladle = ladleObject.AddComponent<PizzaDecorationLadleComponent>();
		GameObject ladleMesh = Obj("LadleMesh", ladleObject.transform, Vector3.zero, 0);
		ladleMesh.SetActive(true);
		Set(ladle, "pizzaSauceLadle", ladleMesh);
		Set(ladle, "pizzaSauceLadleDefaultTransform", ladleObject.transform);
		var states = new PizzaDecorationLadleSauceStatesCollection();
		var fills = new List<PizzaDecorationLadleStatesData>();
		foreach ((PizzaSize size, float grams) in new[] { (PizzaSize.Small, 30f), (PizzaSize.Medium, 50f) })
		{
			var fill = new PizzaDecorationLadleStatesData { FillMeshObject = Obj("Fill" + size, ladleMesh.transform, Vector3.zero, 0) };
			fill.FillMeshObject.AddComponent<MeshRenderer>();
			Set(fill, "volumeCapacity", grams);
			Set(fill, "pizzaSize", size);
			fills.Add(fill);
		}
		Set(states, "maxVolumeCapacity", 50f);
		Set(states, "dataCollection", fills);
		Set(ladle, "ladleStatesDatas", states);

		GameObject frameObject = Obj("BemarFrame", s, new Vector3(0f, 0.05f, 0.6f));
		var drawer = frameObject.AddComponent<BemarsDrawer>();
		var frame = frameObject.AddComponent<BemarsFrame>();
		Set(frame, "drawerMover", drawer);
		bemarSpots = new DrawerSpawnPoint[2];
		for (int i = 0; i < bemarSpots.Length; i++)
		{
			GameObject bemarSpot = Obj("BemarSpot" + i, frameObject.transform, new Vector3(-0.2f + 0.4f * i, 0f, 0f));
			bemarSpots[i] = Body<DrawerSpawnPoint>(bemarSpot, new Vector3(0.3f, 0.02f, 0.2f));
			bemarSpots[i].id = i;
			bemarSpots[i].colliderToDisable = bemarSpot.GetComponent<BoxCollider>();
			bemarSpot.SetActive(true);
		}

		Set(flow, "decorationStand", stand);
		Set(flow, "decorationSpots", new List<PizzaDecorationSpot> { spot });
		Set(flow, "views", new List<PizzaDecorationFlowManager.DecorationViewSettings> { new PizzaDecorationFlowManager.DecorationViewSettings { View = view } });
		pinObject.SetActive(true);
		viewObject.SetActive(true);
		ladleObject.SetActive(true);
		frameObject.SetActive(true);
		standObject.SetActive(true);
		return stand;
	}
}

[Collection("Engine")]
public class PizzaClicksTests : System.IDisposable
{
	private readonly ITestOutputHelper output;

	public PizzaClicksTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	// Exploration stand-ins for the shared PlayerInput helper.
	private static void Aim(Component target)
	{
		Transform eye = Camera.main.transform;
		eye.SetParent(null);
		eye.position = target.transform.position + new Vector3(0f, 0.8f, -0.8f);
		eye.LookAt(target.transform.position);
		EngineLoop.Step(2);
	}

	private static void Click(int button = 0)
	{
		Input.SetMouseButton(button, true);
		EngineLoop.Step();
		Input.SetMouseButton(button, false);
		EngineLoop.Step();
	}

	private static void ClickOn(Component target, int button = 0)
	{
		Aim(target);
		Click(button);
	}

	private void Dump(LoggedErrors errors)
	{
		foreach (var group in errors.All.GroupBy(e => string.Join("\n", e.Split('\n').Take(4))))
		{
			output.WriteLine(group.Count() + " x " + group.Key);
		}
		errors.All.Clear();
	}

	[Fact]
	public void Explore()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		((KitchenInputService)Game.KitchenServices.KitchenInput).clickableLayer = (1 << 8) | (1 << 9);
		PizzaDecorationStand stand = PizzaKitchen.DecorationStand(new Vector3(0f, 0f, 2f), out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots);
		PizzaTableSpawnPoint table = PizzaKitchen.Table(new Vector3(2f, 0f, 2f));
		foreach (string id in new[] { "1901", "1902", "1903" }) Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, id).layer = 8;
		PizzaDough dough = service.PizzaGenerator.GenerateDough(Napoli, 2);
		dough.gameObject.layer = 8;
		dough.transform.position = table.transform.position + Vector3.up * 0.05f;
		table.RegisterMovable(dough, false, false);
		EngineLoop.Step(5);
		Dump(errors);

		ClickOn(dough);
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null && !dough.IsMoving, 300);
		output.WriteLine($"in hand: {Player.Me.ActiveMovable}");
		ClickOn(spot);
		EngineLoop.StepUntil(() => spot.CurrentPizzaDough != null && !dough.IsMoving, 300);
		output.WriteLine($"on spot: {spot.CurrentPizzaDough}");
		ClickOn(dough);
		EngineLoop.StepUntil(() => stand.FlowManager.IsRunning && !stand.locking, 300);
		output.WriteLine($"flow running: {stand.FlowManager.IsRunning} locked {Stand.LockedStand}");
		EngineLoop.Step(60);
		Input.SetMouseButton(0, true);
		bool rolled = EngineLoop.StepUntil(() => spot.CurrentPizza != null, 600);
		Input.SetMouseButton(0, false);
		output.WriteLine($"rolled: {rolled} {spot.CurrentPizza}");
		EngineLoop.Step(150);
		output.WriteLine($"view {stand.FlowManager.CurrentDecorationView} canexit {stand.FlowManager.CurrentDecorationView?.CanExitView} sys {stand.FlowManager.PizzaDecorationViewController.CurrentInputSystem} pin {stand.FlowManager.PizzaDecorationViewController.RollingPin.CanRoll} locking {stand.locking}");
		Click(1); EngineLoop.Step(60);
		output.WriteLine($"flow running after right click: {stand.FlowManager.IsRunning} locked {Stand.LockedStand}");
		Dump(errors);

		PizzaSauceMachine machine = PizzaKitchen.SauceMachine(new Vector3(-2f, 0.5f, 2f), out BemarBase bemar, out PushButton start);
		Product tomato = PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 0.5f, 0f));
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-6f, 0.5f, 0f));
		tomato.gameObject.layer = 8; basil.gameObject.layer = 8;
		EngineLoop.Step(5);
		foreach (Product product in new[] { tomato, basil, basil })
		{
			ClickOn(product);
			EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null && !Player.Me.ActiveMovable.IsMoving, 300);
			output.WriteLine($"in hand: {Player.Me.ActiveMovable}");
			ClickOn(machine);
			EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ContextStrategyController.Me.IsUseContextControll, 600);
			EngineLoop.Step(30);
			output.WriteLine($"machine holds {machine.Container.CurrentQuantityUnits} hand {Player.Me.ActiveMovable} inside {machine.MainSpawnPoint.spawn} lid {Get<PizzaSauceMachineVisuals>(machine, "machineVisuals").IsAnimatingLid} ctx {ContextStrategyController.Me.IsCurrentContextMode} avail {ContextStrategyController.Me.CanExecuteAvailableContext()} hovered {Game.KitchenServices.KitchenInput.CurrentHovered} cur {ContextStrategyController.Me.CurrentContext} enter {string.Join(",", ContextStrategyController.Me.EnterStrategiesToExecute?.Select(x => x.Strategy.Name + x.Strategy.IsComplete) ?? new string[0])} upd {string.Join(",", ContextStrategyController.Me.StrategiesToExecute?.Select(x => x.Strategy.Name + x.Strategy.IsComplete) ?? new string[0])} exit {string.Join(",", ContextStrategyController.Me.ExitStrategiesToExecute?.Select(x => x.Strategy.Name + x.Strategy.IsComplete) ?? new string[0])}");
			Dump(errors);
		}
		ClickOn(start);
		bool made = EngineLoop.StepUntil(() => !bemar.IsEmpty && !machine.IsRunning, 2000);
		output.WriteLine($"sauce: {made} {bemar.BemarContains.CurrentContainsID} {bemar.BemarContains.CurrentGramsWeight}");
		Dump(errors);
		ClickOn(bemar);
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bemar && !bemar.IsMoving, 300);
		output.WriteLine($"bemar in hand: {Player.Me.ActiveMovable}");
		ClickOn(bemarSpots[0]);
		EngineLoop.StepUntil(() => bemar.OwnerSpawnPoint == bemarSpots[0] && !bemar.IsMoving, 300);
		output.WriteLine($"bemar on stand: {bemar.OwnerSpawnPoint} in stand {bemar.IsInDecorationStand}");
		Dump(errors);
		Aim(bemar);
		foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.transform.position, Camera.main.transform.forward, 3f, (1 << 8) | (1 << 9)))
		{
			output.WriteLine($"hit {hit.collider.name} {hit.distance} trig {hit.collider.isTrigger} en {hit.collider.enabled} layer {hit.collider.gameObject.layer}");
		}
		output.WriteLine($"clickEnabled {((KitchenInputService)Game.KitchenServices.KitchenInput).ClickEnabled} locked {Game.KitchenServices.KitchenInput.ClickLocked} bemar collider {bemar.GetComponent<BoxCollider>().enabled} {bemar.GetComponent<BoxCollider>().isTrigger} {bemar.GetComponent<BoxCollider>().bounds} layer {bemar.gameObject.layer} cols {string.Join(",", bemar.GetComponents<Collider>().Select(c => c.GetType().Name + c.isTrigger + c.enabled))} pos {bemar.transform.position} cam {Camera.main.transform.position}");
		output.WriteLine($"hovered {Game.KitchenServices.KitchenInput.CurrentHovered} empty {bemar.IsEmpty} ready {bemar.IsInDecorationStandReadyToEnterDecoration} pizza {spot.CurrentPizza} hasany {stand.FlowManager.HasAnyPizza}");
		Click();
		EngineLoop.StepUntil(() => stand.FlowManager.IsRunning && !stand.locking, 300);
		EngineLoop.Step(60);
		output.WriteLine($"flow: {stand.FlowManager.IsRunning} provider {stand.FlowManager.CurrentInputProvider} sys {stand.FlowManager.PizzaDecorationViewController.CurrentInputSystem}");
		Input.SetMouseButton(0, true);
		EngineLoop.StepUntil(() => spot.CurrentPizza.PizzaIngredientsComponent.PizzaSauceStats != null, 300);
		EngineLoop.Step(30);
		Input.SetMouseButton(0, false);
		output.WriteLine($"sauce on pizza: {spot.CurrentPizza.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID} bemar {bemar.BemarContains.CurrentGramsWeight}");
		EngineLoop.Step(30);
		Click(1);
		EngineLoop.StepUntil(() => !stand.FlowManager.IsRunning, 300);
		EngineLoop.Step(60);
		output.WriteLine($"flow after exit: {stand.FlowManager.IsRunning} {Stand.LockedStand}");
		Dump(errors);
		Aim(basil);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		EngineLoop.StepUntil(() => stand.FlowManager.IsRunning && !stand.locking, 300);
		EngineLoop.Step(60);
		output.WriteLine($"basil flow: {stand.FlowManager.IsRunning} provider {stand.FlowManager.CurrentInputProvider} sys {stand.FlowManager.PizzaDecorationViewController.CurrentInputSystem}");
		var cur = CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor;
		bool hitCenter = RaycastHelpers.TryHitFromPosition(Camera.main.transform.position, Camera.main.transform.forward, float.MaxValue, LayerMask.GetMask("Ingredient"), null, out PizzaBase pc, out Vector3 hpc, true, true);
		bool hitCursor = RaycastHelpers.TryHitFromScreenPosition(cur.transform.position, float.MaxValue, LayerMask.GetMask("Ingredient"), null, out PizzaBase pcur, out Vector3 hcur, true, true);
		output.WriteLine($"screen {Screen.width}x{Screen.height} cursor {cur.transform.position} active {cur.gameObject.activeInHierarchy} center {hitCenter} {hpc} cursorhit {hitCursor} {hcur} cam {Camera.main.transform.position} {Camera.main.transform.forward} pizza {spot.CurrentPizza.transform.position} layer {spot.CurrentPizza.gameObject.layer} clamp {spot.CurrentPizza.PizzaIngredientsComponent.PizzaSizeClampDistance}");
		var holo = Get<IPizzaDecorationProduct>(stand.FlowManager.PizzaDecorationViewController.GetInputSystem<PizzaDecorationHologramComponent>(), "hologramDecorationProduct");
		var holoSys = stand.FlowManager.PizzaDecorationViewController.GetInputSystem<PizzaDecorationHologramComponent>();
		output.WriteLine($"green {Get<Renderer>(holoSys, "hologramRenderer")?.material == Get<Material>(holoSys, "greenHologram")} canupdate {holoSys.CanUpdate} viewChanging {Get<bool>(stand.FlowManager, "viewChanging")} view {stand.FlowManager.CurrentDecorationView} lockd {Stand.LockedStand} cur {stand.FlowManager.PizzaDecorationViewController.CurrentInputSystem}");
		output.WriteLine($"hologram {holo?.ProductGameObject} at {holo?.ProductGameObject.transform.position} bounds {holo?.MainCollider?.bounds}");
		for (int i = 0; i < 3; i++)
		{
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			output.WriteLine($"down {Game.Input.LeftClick.GetButtonDown()} held {Game.Input.LeftClick.GetButton()} herbs {Object.FindObjectsOfType<PizzaDecorationHerbProduct>().Length} sys {stand.FlowManager.PizzaDecorationViewController.CurrentInputSystem} running {stand.FlowManager.IsRunning}");
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			EngineLoop.Step(20);
		}
		EngineLoop.Step(120);
		output.WriteLine($"herbs in scene {Object.FindObjectsOfType<PizzaDecorationHerbProduct>().Length} attached {spot.CurrentPizza.PizzaIngredientsComponent.AttachedProducts.Count()}");
		output.WriteLine($"toppings: {string.Join(",", spot.CurrentPizza.PizzaIngredientsComponent.GroupProductsByID().Select(p => p.Key + "x" + p.Value.Count))}");
		Click(1);
		EngineLoop.StepUntil(() => !stand.FlowManager.IsRunning, 300);
		EngineLoop.Step(60);
		Dump(errors);

		TableSpawnPoint peelTable = PizzaKitchen.Counter(new Vector3(2f, 0f, 0f));
		PizzaPeel peel = PizzaKitchen.Peel(peelTable);
		PizzaOvenStand ovenStand = PizzaKitchen.Oven(new Vector3(0f, 0.5f, -3f), out PizzaOven oven);
		oven.SetFuel(200f);
		TableSpawnPoint plateTable = PizzaKitchen.Counter(new Vector3(-2f, 0f, -1f));
		PizzaPlate plate = PizzaKitchen.Plate(plateTable);
		EngineLoop.Step(5);
		Dump(errors);
		PizzaBase pizza = spot.CurrentPizza;
		ClickOn(peel);
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)peel && !peel.IsMoving, 300);
		output.WriteLine($"peel in hand: {Player.Me.ActiveMovable}");
		ClickOn(pizza);
		EngineLoop.StepUntil(() => peel.AttachedPizza != null && !ContextStrategyController.Me.IsCurrentContextMode, 300);
		output.WriteLine($"pizza on peel: {peel.AttachedPizza} ctx {ContextStrategyController.Me.IsCurrentContextMode} spot pizza {spot.CurrentPizza}");
		Dump(errors);
		Aim(ovenStand);
		output.WriteLine($"before oven: hovered {Game.KitchenServices.KitchenInput.CurrentHovered} attached {peel.AttachedPizza} angle {Vector3.Angle(peel.MainSpawnPoint.transform.up, Vector3.up)}");
		Click();
		EngineLoop.StepUntil(() => Stand.LockedStand == ovenStand && !ovenStand.locking, 300);
		EngineLoop.Step(10);
		output.WriteLine($"oven locked {Stand.LockedStand} peel {ovenStand.PizzaOvenFlowManager.PizzaPeel}");
		Click();
		EngineLoop.StepUntil(() => ovenStand.PizzaOvenFlowManager.AnyPizzaInOven && !ovenStand.PizzaOvenFlowManager.InputBlocked, 300);
		output.WriteLine($"in oven {ovenStand.PizzaOvenFlowManager.AnyPizzaInOven} heat {pizza.PizzaHeatTakerComponent.TakenHeat}");
		Dump(errors);
		EngineLoop.StepUntil(() => !pizza.PizzaHeatTakerComponent.IsRaw, 3000);
		output.WriteLine($"baked heat {pizza.PizzaHeatTakerComponent.TakenHeat} raw {pizza.PizzaHeatTakerComponent.IsRaw}");
		Click();
		EngineLoop.StepUntil(() => peel.AttachedPizza != null && !ovenStand.PizzaOvenFlowManager.InputBlocked, 300);
		Click(1);
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)peel && Stand.LockedStand == Player.Me, 300);
		EngineLoop.Step(60);
		output.WriteLine($"peel back in hand {Player.Me.ActiveMovable} pizza {peel.AttachedPizza} heat {pizza.PizzaHeatTakerComponent.TakenHeat}");
		Dump(errors);
		Aim(plate);
		output.WriteLine($"before plate: hovered {Game.KitchenServices.KitchenInput.CurrentHovered} peel {peel.transform.position} hand {Player.Me.MainSpawnPoint.transform.position}");
		Click();
		for (int f = 0; f < 12; f++)
		{
			output.WriteLine($" f{f} peel {peel.transform.position} pizza {pizza.transform.position} attached {peel.AttachedPizza} ctx {ContextStrategyController.Me.IsCurrentContextMode} cur {ContextStrategyController.Me.CurrentContext}");
			EngineLoop.Step(5);
		}
		EngineLoop.StepUntil(() => peel.AttachedPizza == null && !ContextStrategyController.Me.IsCurrentContextMode, 300);
		EngineLoop.Step(60);
		output.WriteLine($"plate has pizza {plate.HasPizza} pizza pos {pizza.transform.position} plate {plate.transform.position} parent {pizza.transform.parent} owner {pizza.OwnerSpawnPoint} attached {pizza.AttachedMovable}");
		Dump(errors);
		Bell bell = PizzaKitchen.OrderBell(new Vector3(3f, 1f, -2f));
		EngineLoop.Step(2);
		ClickOn(bell);
		EngineLoop.Step(10);
		PizzaOrder order = service.OrdersManager.CurrentOrders.FirstOrDefault();
		output.WriteLine($"order {order?.ID} enabled {bell.OrderingEnabled}");
		Aim(peelTable);
		output.WriteLine($"before peel down: hovered {Game.KitchenServices.KitchenInput.CurrentHovered} ctx {ContextStrategyController.Me.IsCurrentContextMode} moving {peel.IsMoving} something {ActionsManager.Me.SomethingIsMoving} click {((KitchenInputService)Game.KitchenServices.KitchenInput).ClickEnabled} spot {peelTable.spawn} check {ActionsManager.Me.CheckMove(peel, peelTable, out MoveCode code)} {code} dest {SpawnPoint.CheckDestination(peel, peelTable)}");
		ActionsManager.Me.PredictCollision(peel, peelTable, v => output.WriteLine("predicted " + v));
		Click();
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !peel.IsMoving, 300);
		output.WriteLine($"peel down: {peel.OwnerSpawnPoint} hand {Player.Me.ActiveMovable}");
		ClickOn(plate);
		EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)plate && !plate.IsMoving, 300);
		output.WriteLine($"plate in hand: {Player.Me.ActiveMovable} has pizza {plate.HasPizza} pizza {pizza.transform.position} parent {pizza.transform.parent} plate {plate.transform.position}");
		Dump(errors);
		for (int f = 0; f < 6; f++)
		{
			output.WriteLine($" g{f} movables {plate.MovablesRecursive.Count} pizza {pizza.transform.position} parent {pizza.transform.parent} layer {pizza.gameObject.layer} cols {string.Join(",", pizza.PhysicsController.colliders.Select(c => c.GetType().Name + c.enabled + c.isTrigger + c.bounds.center))} trig {plate.GetComponentInChildren<ContainsTrigger>().GetComponent<Collider>().bounds.center} {plate.GetComponentInChildren<ContainsTrigger>().isActiveAndEnabled}");
			EngineLoop.Step(10);
		}
		PizzaCheckoutWindow window = Object.FindObjectOfType<PizzaCheckoutWindow>();
		window.CheckoutSpawnpoint.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.05f, 0.5f);
		window.CheckoutSpawnpoint.gameObject.layer = 9;
		window.transform.position = new Vector3(-3f, 0.5f, -3f);
		EngineLoop.Step(2);
		PizzaOrder checkedOut = null;
		window.PizzaCheckedOut += (o, p) => checkedOut = o;
		Aim(window.CheckoutSpawnpoint);
		output.WriteLine($"before checkout: hovered {Game.KitchenServices.KitchenInput.CurrentHovered} check {ActionsManager.Me.CheckMove(plate, window.CheckoutSpawnpoint, out MoveCode code2)} {code2} plate moving {plate.IsMoving} orders {service.OrdersManager.CurrentOrders.Count} movables {string.Join(",", plate.MovablesRecursive)} inproc {window.IsInCheckoutProcess} svc {Game.Services.TryGetService<PizzaService>(out var psvc)} {psvc?.OrdersManager?.CurrentOrders?.Count}");
		Click();
		EngineLoop.StepUntil(() => window.IsInCheckoutProcess, 600);
		output.WriteLine($"checkout: {window.IsInCheckoutProcess}");
		Dump(errors);
		var delivery = Baking.GUI.PhoneUI.PhoneController.Me.GetView<Pizza.GUI.PhoneUI.OrdersApp, Pizza.GUI.PhoneUI.OrderDeliveryView>();
		var row = delivery.GetComponentsInChildren<Pizza.GUI.PhoneUI.DeliveryOrderElement>().FirstOrDefault(r => r.Order == order);
		output.WriteLine($"delivery {delivery.Active} row {row}");
		row?.DeliveryButton.onClick.Invoke();
		EngineLoop.StepUntil(() => checkedOut != null, 2000);
		output.WriteLine($"checked out {checkedOut?.ID} reward {order?.Reward} history {service.OrdersManager.OrdersHistory.Count}");
		if (checkedOut != null)
		{
			OrderSummaryData summary = service.OrdersSummaryManager.GetHistory(1)[0];
			output.WriteLine($"dough {summary.GetScoreForSource(OrderSummaryData.ScoreSourceType.Dough)} sauce {summary.GetScoreForSource(OrderSummaryData.ScoreSourceType.Sauce)}");
		}
		Dump(errors);
		Dump(errors);
	}
}
