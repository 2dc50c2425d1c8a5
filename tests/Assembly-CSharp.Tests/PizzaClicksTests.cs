using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using Xunit;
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
		// The kitchen's skills, with the quick steps of the player's run.
		GameObject skills = Part<Transform>(kitchen, "Skills").gameObject;
		skills.SetActive(false);
		PizzaSkillSystem skillSystem = skills.AddComponent<PizzaSkillSystem>();
		Set(skillSystem, "perks", new List<BasicPerk> { skills.AddComponent<QuickSteps>() });
		Set(skillSystem, "skills", new List<BasicSkill>());
		Set(skillSystem, "perkDataCollection", System.Activator.CreateInstance(typeof(PizzaSkillSystem).GetField("perkDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType));
		skills.SetActive(true);
		// The player walks and looks around, the camera on the player's eyes, with his hand before him.
		Player player = kitchen.GetComponentInChildren<Player>(true);
		player.enabled = true;
		player.normalStandHeight = 1.6f;
		player.cameraPoint.localPosition = new Vector3(0f, 1.6f, 0f);
		player.MainSpawnPoint.transform.localPosition = new Vector3(0f, 1.3f, 0.4f);
		kitchen.GetComponentInChildren<Camera>().transform.SetParent(player.cameraPoint, false);
		CS.GUI.GUIKitchen gui = CS.GUI.GUIKitchen.Me;
		// The hover window with the panels of the pizza kitchen's objects.
		var hover = new GameObject("HoverWindow", typeof(RectTransform));
		hover.SetActive(false);
		hover.transform.SetParent(gui.transform);
		gui.hoverWindow = hover.AddComponent<CS.GUI.GUIHoverWindow>();
		Set(gui.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		foreach ((string field, System.Type panel) in new[] { ("toolWindow", typeof(Pizza.GUI.Hovers.ToolHover)), ("tasteWindow", typeof(CS.GUI.GUIHoverTaste)), ("pizzaProductHover", typeof(Pizza.GUI.Hovers.ProductHover)), ("pizzaContainerHover", typeof(Pizza.GUI.Hovers.ContainerHover)), ("pizzaBemarHover", typeof(Pizza.GUI.Hovers.BemarHover)), ("pizzaBemarDrawerHover", typeof(Pizza.GUI.Hovers.BemarDrawerHover)), ("pizzaTermomixHover", typeof(Pizza.GUI.Hovers.TermomixHover)), ("pizzaPizzaHover", typeof(Pizza.GUI.Hovers.PizzaHover)), ("pizzaOvenHover", typeof(Pizza.GUI.Hovers.OvenHover)), ("pizzaMixerHover", typeof(Pizza.GUI.Hovers.MixerHover)), ("pizzaCutterHover", typeof(Pizza.GUI.Hovers.CutterHover)) })
		{
			// Each panel is hidden until it shows what the player looks at.
			Component widget = CareerScene.Widget(panel, field, hover.transform);
			widget.gameObject.SetActive(false);
			Set(gui.hoverWindow, field, widget);
		}
		var productHover = Get<Pizza.GUI.Hovers.ProductHover>(gui.hoverWindow, "pizzaProductHover");
		Set(productHover, "propertyIcons", Enumerable.Range(0, 3).Select(i => Part<UnityEngine.UI.Image>(hover.transform, "Property")).ToList());
		Set(Get<GUIHoverProductThermalState>(productHover, "thermal"), "temperatureColors", new Color[System.Enum.GetValues(typeof(TemperatureRange)).Length]);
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
	/// A shipped product of the pizza pantry standing on its shelf, as the scene holds it: an
	/// infinite one makes the product that stands in its holder, once the bundles are loaded.
	/// </summary>
	public static Product Shelf(int id, Vector3 position)
	{
		GameObject shelf = Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, id.ToString()));
		shelf.transform.position = position;
		shelf.SetActive(false);
		shelf.AddComponent<ProductGroupSetter>().groupToSet = ProductsManager.Me.GetProductGroup(id);
		shelf.SetActive(true);
		if (!(shelf.GetComponent<Product>() is InfiniteProduct))
		{
			return shelf.GetComponent<Product>();
		}
		Assert.True(EngineLoop.StepUntil(() => shelf == null, 60));
		return (Product)Object.FindObjectsOfType<HolderSpawnPoint>().Single(holder => holder.transform.position == position).spawn;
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
		// The kitchen's stands have ids of their own, the player's stand 0.
		machine.id = 1;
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
	/// The slicing cutter of the kitchen: its body, the product slot under its lid (whose open and
	/// close clips tell the slot that the lid moved), its start button and the shipped bemar in its
	/// bemar spot.
	/// </summary>
	public static CutterMachine Cutter(Vector3 position, out BemarBase bemar, out PushButton start)
	{
		GameObject cutterObject = Obj("Cutter", null, position);
		Transform c = cutterObject.transform;
		CutterMachine cutter = Body<CutterMachine>(cutterObject, new Vector3(0.4f, 0.3f, 0.4f));
		CutterMachineProductSpawnPoint slot = Obj("ProductSlot", c, new Vector3(0f, 0.2f, 0f), 0).AddComponent<CutterMachineProductSpawnPoint>();
		CutterMachineAnimationController lid = Obj("Lid", c, new Vector3(0f, 0.3f, 0f), 0).AddComponent<CutterMachineAnimationController>();
		Animator lidAnimator = SushiJob4Tests.LidAnimator(lid);
		Set(lid, "cutterMachineCapAnimator", lidAnimator);
		Set(slot, "cutterMachine", cutter);
		Set(slot, "cutterMachineAnimationController", lid);
		GameObject spotObject = Obj("BemarSpot", c, new Vector3(0f, -0.1f, -0.4f));
		SpawnPoint spot = Body<SpawnPoint>(spotObject, new Vector3(0.3f, 0.02f, 0.2f));
		GameObject buttonObject = Obj("StartButton", c, new Vector3(0.3f, 0f, -0.3f));
		start = Body<PushButton>(buttonObject, new Vector3(0.05f, 0.05f, 0.05f));
		start.OnClick = new UnityEngine.Events.UnityEvent();
		start.OnClick.AddListener(cutter.Cut);
		MeshRenderer light = buttonObject.AddComponent<MeshRenderer>();
		light.sharedMaterial = new Material((Shader)null);
		Set(cutter, "productCuttingMode", BemarInsidesType.Sliced);
		Set(cutter, "cutterMachineProductSpawnPoint", slot);
		Set(cutter, "bemarSpawnPoint", spot);
		Set(cutter, "timeText", Part<UnityEngine.UI.Text>(c, "Time"));
		Set(cutter, "buttonRenderer", light);
		Set(cutter, "emptyContentButton", Part<PushButton>(c, "Empty"));
		Set(cutter, "startActionButton", start);
		foreach (Transform part in c)
		{
			part.gameObject.SetActive(true);
		}
		cutterObject.SetActive(true);
		bemar = PlaceBemar(spot);
		return cutter;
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
		peel.canDump = true;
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
	/// A switch of a machine with its knob's body at its place on the machine.
	/// </summary>
	public static void Lever(Switch lever, Vector3 localPosition)
	{
		lever.transform.localPosition = localPosition;
		lever.gameObject.layer = 9;
		lever.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
	}

	/// <summary>
	/// The checkout hatch of the kitchen at its place, the plates' spot on its counter.
	/// </summary>
	public static PizzaCheckoutWindow Hatch(Vector3 position)
	{
		PizzaCheckoutWindow window = Object.FindObjectOfType<PizzaCheckoutWindow>();
		window.transform.position = position;
		window.CheckoutSpawnpoint.gameObject.layer = 9;
		window.CheckoutSpawnpoint.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.05f, 0.5f);
		return window;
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
	/// The kitchen's bin.
	/// </summary>
	public static TrashSpawnPoint Bin(Vector3 position)
	{
		GameObject bin = Obj("Bin", null, position);
		TrashSpawnPoint trash = Body<TrashSpawnPoint>(bin, new Vector3(0.4f, 0.6f, 0.4f));
		bin.SetActive(true);
		return trash;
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
		// The topping system sprinkles a grated bemar from its tool over the pizza: the tool's
		// sight, its sensor of the pizza's topping mask and the parent of the sprinkled particles.
		GameObject toppings = Obj("ToppingSystem", viewObject.transform, Vector3.zero, 0);
		GameObject toolObject = Obj("ToppingTool", null, Vector3.zero, 0);
		GameObject sight = Obj("Sight", toolObject.transform, Vector3.zero, 0);
		sight.AddComponent<Projector>().material = new Material((Shader)null);
		GameObject particles = Obj("Particles", toolObject.transform, Vector3.zero, 0);
		PizzaToppingDecorationToolSensor sensor = Obj("Sensor", toolObject.transform, Vector3.zero, 0).AddComponent<PizzaToppingDecorationToolSensor>();
		Set(sensor, "toppingMaskColliderRayLength", 2f);
		Set(sensor, "toppingMaskColliderLayerMask", (LayerMask)LayerMask.GetMask("Ingredient"));
		Set(sensor, "toppingMaskColliderRaycastTransform", particles.transform);
		PizzaToppingDecorationTool tool = toolObject.AddComponent<PizzaToppingDecorationTool>();
		Set(tool, "toolMaximumGramsCapacity", 500f);
		Set(tool, "sightController", sight.AddComponent<SightController>());
		Set(tool, "spawnerRadiusToParticleCount", AnimationCurve.Linear(0f, 2f, 0.3f, 12f));
		Set(tool, "pizzaToppingDecorationToolSensor", sensor);
		Set(tool, "particleToppingParent", particles);
		foreach (Transform part in toolObject.transform)
		{
			part.gameObject.SetActive(true);
		}
		toolObject.SetActive(true);
		toolObject.transform.SetParent(toppings.transform, false);
		toolObject.transform.localPosition = new Vector3(0f, 0.3f, 0f);
		toppings.AddComponent<PizzaDecorationToppingComponent>();
		rolling.SetActive(true);
		sauce.SetActive(true);
		slices.SetActive(true);
		toppings.SetActive(true);

		GameObject bemarsViewObject = Obj("BemarsView", s, Vector3.zero, 0);
		Transform bemarsCamera = Obj("BemarsCameraPlace", s, new Vector3(0f, 0.6f, 0.3f), 0).transform;
		bemarsCamera.localRotation = Quaternion.Euler(60f, 0f, 0f);
		Set(bemarsViewObject.AddComponent<PizzaDecorationCameraComponentBase>(), "viewCameraTransform", bemarsCamera);
		PizzaDecorationBemarsViewController bemarsView = bemarsViewObject.AddComponent<PizzaDecorationBemarsViewController>();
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
		Set(flow, "views", new List<PizzaDecorationFlowManager.DecorationViewSettings> { new PizzaDecorationFlowManager.DecorationViewSettings { View = view }, new PizzaDecorationFlowManager.DecorationViewSettings { View = bemarsView } });
		pinObject.SetActive(true);
		viewObject.SetActive(true);
		bemarsCamera.gameObject.SetActive(true);
		bemarsViewObject.SetActive(true);
		ladleObject.SetActive(true);
		frameObject.SetActive(true);
		standObject.SetActive(true);
		return stand;
	}
}

[Collection("Engine")]
public class PizzaClicksTests : System.IDisposable
{
	public PizzaClicksTests()
	{
		// The player starts with no key or button held, whatever an earlier test left pressed.
		Input.ResetAll();
	}

	public void Dispose()
	{
		Input.ResetAll();
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// The player takes each product's part from its shelf and puts it in the sauce machine, then
	/// presses its start button; the sauce is cooked into the machine's bemar.
	/// </summary>
	private static void MakeSauce(PizzaSauceMachine machine, PushButton start, params Product[] shelves)
	{
		foreach (Product shelf in shelves)
		{
			PlayerInput.ClickOn(shelf);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActivePart != null && !Player.Me.ActivePart.IsMoving, 300));
			PlayerInput.ClickOn(machine);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ContextStrategyController.Me.IsCurrentContextMode, 600));
		}
		PlayerInput.ClickOn(start);
		Assert.True(machine.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => !machine.IsRunning, 2000));
	}

	/// <summary>
	/// The player puts the shelf's product in under the cutter's lid and presses its start button;
	/// the product is cut into the cutter's bemar.
	/// </summary>
	private static void Cut(Product shelf, CutterMachine cutter, PushButton start, BemarBase bemar)
	{
		PlayerInput.ClickOn(shelf);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActivePart != null && !Player.Me.ActivePart.IsMoving, 300));
		PlayerInput.ClickOn(cutter);
		Assert.True(EngineLoop.StepUntil(() => cutter.CurrentProductID == shelf.ID && Player.Me.ActiveMovable == null, 600));
		EngineLoop.Step(30);
		PlayerInput.ClickOn(start);
		Assert.True(EngineLoop.StepUntil(() => !bemar.IsEmpty && !cutter.IsRunning, 2000));
	}

	private static void Take(IMovable movable)
	{
		PlayerInput.ClickOn((Component)movable);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == movable && !movable.IsMoving, 300));
	}

	/// <summary>
	/// The player carries what stands somewhere to the spot.
	/// </summary>
	private static void Carry(IMovable movable, SpawnPoint to)
	{
		Take(movable);
		PlayerInput.ClickOn(to);
		Assert.True(EngineLoop.StepUntil(() => movable.OwnerSpawnPoint == to && !movable.IsMoving, 300));
	}

	/// <summary>
	/// At the decoration stand, the player takes the ladle from the bemar of sauce and spreads it
	/// on the pizza, then leaves the stand.
	/// </summary>
	private static void Ladle(PizzaDecorationStand stand, BemarBase bemar, PizzaBase pizza)
	{
		PlayerInput.ClickOn(bemar);
		Assert.True(EngineLoop.StepUntil(() => stand.FlowManager.CurrentDecorationView != null && !Get<bool>(stand.FlowManager, "viewChanging"), 300));
		Assert.True(PlayerInput.Hold(0, () => pizza.PizzaIngredientsComponent.PizzaSauceStats != null, 300));
		Leave(stand);
	}

	/// <summary>
	/// Once the decoration stand's view is on the pizza, the player lays the topping in hand on it
	/// with a few clicks, then leaves the stand.
	/// </summary>
	private static void Lay(PizzaDecorationStand stand, int clicks)
	{
		Assert.True(EngineLoop.StepUntil(() => stand.FlowManager.CurrentDecorationView != null && !Get<bool>(stand.FlowManager, "viewChanging"), 300));
		for (int i = 0; i < clicks; i++)
		{
			PlayerInput.Click();
			EngineLoop.Step(20);
		}
		Leave(stand);
	}

	private static void Leave(PizzaDecorationStand stand)
	{
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !stand.FlowManager.IsRunning && Stand.LockedStand == Player.Me && !Player.Me.locking, 300));
		EngineLoop.Step(60);
	}

	/// <summary>
	/// The peel takes the pizza to the oven, where it bakes, and back out, then lays it on the
	/// plate; the peel is put aside and the plate is carried to the checkout hatch, where the
	/// phone hands it out for the order.
	/// </summary>
	private static void BakeAndHandOut(PizzaBase pizza, PizzaPeel peel, TableSpawnPoint peelCounter, PizzaOvenStand oven, PizzaPlate plate, PizzaCheckoutWindow window, PizzaOrder order)
	{
		Take(peel);
		PlayerInput.ClickOn(pizza);
		Assert.True(EngineLoop.StepUntil(() => peel.AttachedPizza == pizza && !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PlayerInput.ClickOn(oven);
		Assert.True(EngineLoop.StepUntil(() => Stand.LockedStand == oven && !oven.locking, 300));
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => oven.PizzaOvenFlowManager.AnyPizzaInOven && !oven.PizzaOvenFlowManager.InputBlocked, 300));
		Assert.True(EngineLoop.StepUntil(() => !pizza.PizzaHeatTakerComponent.IsRaw, 3000));
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => peel.AttachedPizza == pizza && !oven.PizzaOvenFlowManager.InputBlocked, 300));
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)peel && Stand.LockedStand == Player.Me && !Player.Me.locking, 300));
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => plate.HasPizza && !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PlayerInput.ClickOn(peelCounter);
		Assert.True(EngineLoop.StepUntil(() => peel.OwnerSpawnPoint == peelCounter && !peel.IsMoving, 300));
		Carry(plate, window.CheckoutSpawnpoint);
		Assert.True(window.IsInCheckoutProcess);
		var delivery = Baking.GUI.PhoneUI.PhoneController.Me.GetView<Pizza.GUI.PhoneUI.OrdersApp, Pizza.GUI.PhoneUI.OrderDeliveryView>();
		delivery.GetComponentsInChildren<Pizza.GUI.PhoneUI.DeliveryOrderElement>().Single(row => row.Order == order).DeliveryButton.onClick.Invoke();
	}

	[Fact]
	public void AWholePizzaIsMadeByThePlayersClicksFromADoughOfTheMachineToAScoredOrder()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaDoughMachine doughMachine = PizzaJobs3Tests.DoughMachine(out PizzaDoughMachineMixerContainer bowl, out Switch block, out Switch mix);
		PizzaKitchen.Lever(block, new Vector3(-0.3f, 0.8f, 0.4f));
		PizzaKitchen.Lever(mix, new Vector3(0.3f, 0.8f, 0.4f));
		PizzaDecorationStand stand = PizzaKitchen.DecorationStand(new Vector3(0f, 0.9f, 3f), out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots);
		PizzaSauceMachine sauceMachine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase bemar, out PushButton start);
		Product tomato = PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f));
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f));
		TableSpawnPoint peelCounter = PizzaKitchen.Counter(new Vector3(2f, 0.9f, 1f));
		PizzaPeel peel = PizzaKitchen.Peel(peelCounter);
		PizzaOvenStand oven = PizzaKitchen.Oven(new Vector3(0f, 1.1f, -4f), out PizzaOven fire);
		fire.SetFuel(200f);
		TableSpawnPoint plateCounter = PizzaKitchen.Counter(new Vector3(-2f, 0.9f, -2f));
		PizzaPlate plate = PizzaKitchen.Plate(plateCounter);
		CutterMachine grater = PizzaKitchen.Cutter(new Vector3(1.6f, 1.1f, 4.2f), out BemarBase cheese, out PushButton grate);
		Set(grater, "productCuttingMode", BemarInsidesType.Grated);
		Product mozzarella = PizzaKitchen.Shelf(1500, new Vector3(3.5f, 1f, 4.2f));
		Bell bell = PizzaKitchen.OrderBell(new Vector3(1.5f, 1.2f, -1.5f));
		PizzaCheckoutWindow window = PizzaKitchen.Hatch(new Vector3(-4f, 0.9f, -3f));
		var doughs = new List<PizzaDough>();
		doughMachine.DoughMade += doughs.Add;
		EngineLoop.Step(5);

		// An order is taken at the bell: with this seed it draws the pepperoni order with cheese,
		// the kitchen's mozzarella.
		UnityEngine.Random.InitState(0);
		PlayerInput.ClickOn(bell);
		PizzaOrder order = Assert.Single(service.OrdersManager.CurrentOrders);

		// The mixer's bowl is filled by hand; the player closes its cage and starts it.
		PizzaJobs3Tests.FillBowl(bowl);
		PlayerInput.ClickOn(block);
		Assert.True(EngineLoop.StepUntil(() => !block.LockState, 600));
		PlayerInput.ClickOn(mix);
		Assert.True(EngineLoop.StepUntil(() => doughs.Count > 0 && doughMachine.MachineState.HasFlag(PizzaDoughMachineState.Idle), 6000));

		// A dough is taken from the belt, laid on the decoration stand and rolled with the pin.
		PizzaDough dough = doughs[0];
		Carry(dough, spot);
		PlayerInput.ClickOn(dough);
		Assert.True(EngineLoop.StepUntil(() => stand.FlowManager.IsRunning && !stand.locking, 300));
		Assert.True(PlayerInput.Hold(0, () => spot.CurrentPizza != null, 600));
		EngineLoop.Step(120);
		Leave(stand);
		PizzaBase pizza = spot.CurrentPizza;

		// Marinara: a tomato and two basil leaves cooked in the sauce machine into its bemar, which
		// is carried to the stand's frame; the ladle spreads it on the pizza.
		MakeSauce(sauceMachine, start, tomato, basil, basil);
		Carry(bemar, bemarSpots[0]);
		Ladle(stand, bemar, pizza);

		// A mozzarella block is grated into the grater's bemar, which goes in the frame beside the
		// sauce; each click sprinkles a pinch of it on the pizza, and every piece that lands on the
		// medium pizza's body, up to its edge, stays on it.
		Cut(mozzarella, grater, grate, cheese);
		Carry(cheese, bemarSpots[1]);
		float grated = cheese.BemarContains.CurrentGramsWeight;
		PlayerInput.ClickOn(cheese);
		Lay(stand, 2);
		Assert.True(EngineLoop.StepUntil(() => pizza.PizzaIngredientsComponent.GroupProductsByID().ContainsKey(Mozzarella), 600));
		EngineLoop.Step(60);
		Assert.Equal(PizzaSize.Medium, pizza.PizzaSize);
		Assert.True(cheese.BemarContains.CurrentGramsWeight < grated);
		Assert.Equal(grated - cheese.BemarContains.CurrentGramsWeight, pizza.PizzaIngredientsComponent.GroupProductsByID()[Mozzarella].Sum(piece => piece.GramsQuantity));

		// Basil leaves from the herbs on the shelf are laid on it.
		PlayerInput.AimAt(basil);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		Lay(stand, 3);

		float cash = WI.PlayerStats.Me.Cash;
		PizzaOrder handedOut = null;
		window.PizzaCheckedOut += (o, p) => handedOut = o;
		BakeAndHandOut(pizza, peel, peelCounter, oven, plate, window, order);
		Assert.True(EngineLoop.StepUntil(() => handedOut != null, 2000));

		Assert.Empty(errors.All);
		Assert.Same(order, handedOut);
		Assert.Equal(Marinara, pizza.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		Assert.Equal(3, pizza.PizzaIngredientsComponent.GroupProductsByID()[Basil].Count);
		Assert.Same(order, Assert.Single(service.OrdersManager.OrdersHistory));
		Assert.Equal(cash + order.Reward, WI.PlayerStats.Me.Cash);
		Assert.NotEqual(OrderSummaryData.ScoreType.None, service.OrdersSummaryManager.GetHistory(1)[0].GetScoreForSource(OrderSummaryData.ScoreSourceType.Dough));
		Assert.Contains(Mozzarella, order.Ingredients);
		Assert.NotEqual(OrderSummaryData.ScoreType.None, service.OrdersSummaryManager.GetHistory(1)[0].GetScoreForSource(OrderSummaryData.ScoreSourceType.Cheese));
	}

	[Fact]
	public void TheMarinaraOrderOfTheBellIsServedAsItAsksWithBasilLeavesAndScoresAboveNoneOnItsIngredients()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaDecorationStand stand = PizzaKitchen.DecorationStand(new Vector3(0f, 0.9f, 3f), out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots);
		PizzaSauceMachine sauceMachine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase bemar, out PushButton start);
		Product tomato = PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f));
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f));
		TableSpawnPoint peelCounter = PizzaKitchen.Counter(new Vector3(2f, 0.9f, 1f));
		PizzaPeel peel = PizzaKitchen.Peel(peelCounter);
		PizzaOvenStand oven = PizzaKitchen.Oven(new Vector3(0f, 1.1f, -4f), out PizzaOven fire);
		fire.SetFuel(200f);
		PizzaPlate plate = PizzaKitchen.Plate(PizzaKitchen.Counter(new Vector3(-2f, 0.9f, -2f)));
		Bell bell = PizzaKitchen.OrderBell(new Vector3(1.5f, 1.2f, -1.5f));
		PizzaCheckoutWindow window = PizzaKitchen.Hatch(new Vector3(-4f, 0.9f, -3f));
		PizzaBase pizza = PizzaWorld.Pizza(NapoliDough(), 2, 0f);
		pizza.transform.position = spot.transform.position + Vector3.up * 0.02f;
		spot.RegisterMovable(pizza, false, false);
		EngineLoop.Step(5);

		// With this seed the bell draws the Marinara order, a medium one.
		UnityEngine.Random.InitState(4);
		PlayerInput.ClickOn(bell);
		PizzaOrder order = Assert.Single(service.OrdersManager.CurrentOrders);

		// The Marinara sauce is ladled on the rolled pizza, and basil leaves from the shelf are laid
		// on it, with no cheese.
		MakeSauce(sauceMachine, start, tomato, basil, basil);
		Carry(bemar, bemarSpots[0]);
		Ladle(stand, bemar, pizza);
		PlayerInput.AimAt(basil);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		Lay(stand, 3);

		BakeAndHandOut(pizza, peel, peelCounter, oven, plate, window, order);
		Assert.True(EngineLoop.StepUntil(() => service.OrdersManager.OrdersHistory.Count == 1, 2000));

		Assert.Empty(errors.All);
		Assert.Equal(1001, order.OrderId);
		Assert.Equal(Marinara, pizza.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		Assert.Equal(new[] { Basil }, pizza.PizzaIngredientsComponent.GroupProductsByID().Keys);
		OrderSummaryData summary = service.OrdersSummaryManager.GetHistory(1)[0];
		Assert.NotEqual(OrderSummaryData.ScoreType.None, summary.GetScoreForSource(OrderSummaryData.ScoreSourceType.Ingredient));
		Assert.NotEqual(OrderSummaryData.ScoreType.None, summary.GetPizzaScore());
		Assert.Equal(new[] { Basil }, order.Ingredients);
	}

	/// <summary>
	/// The kitchen with its decoration stand and sauce machine, which the stands' service knows
	/// from the scene's load.
	/// </summary>
	private static void SauceKitchen(Transform kitchen)
	{
		PizzaKitchen.Kitchen(kitchen);
		PizzaKitchen.DecorationStand(new Vector3(0f, 0.9f, 3f), out _, out _);
		PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out _, out _);
	}

	[Fact]
	public void ASavedKitchenLoadsBackWithItsBemarOfSauceInTheDecorationStandsFrame()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, SauceKitchen);
		PizzaSauceMachine machine = Object.FindObjectOfType<PizzaSauceMachine>();
		BemarBase bemar = machine.CurrentAttachedBemar;
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f));
		MakeSauce(machine, machine.GetComponentInChildren<PushButton>(), PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f)), basil, basil);
		DrawerSpawnPoint frameSpot = Object.FindObjectsOfType<DrawerSpawnPoint>().Single(spot => spot.id == 1);
		Carry(bemar, frameSpot);
		Vector3 place = bemar.transform.position;

		// The kitchen is saved as at the day's end, and loaded into the kitchen of the next game.
		Game.SaveLoadManager.QuickSave();
		CookingSave save = Game.SaveLoadManager.Load(Game.Saves.SavePath + "/[Pizza] quicksave", false);
		PizzaWorld.Start(false, SauceKitchen);
		save.ApplyLoad();
		EngineLoop.Step(5);

		Assert.Empty(errors.All);
		BemarBase loaded = Object.FindObjectsOfType<BemarBase>().Single(b => !b.IsEmpty);
		Assert.Equal(PizzaKitchen.Bemar, loaded.id);
		Assert.True(Vector3.Distance(place, loaded.transform.position) < 0.001f);
		Assert.Equal(Marinara, loaded.BemarContains.PizzaSauceStats.RecipeID);
		Assert.Equal(BemarInsidesType.Sauce, loaded.BemarContains.CurrentInsidesType);
		Assert.Equal(100f, loaded.BemarContains.CurrentGramsWeight);
		Assert.NotNull(loaded.GetComponentInChildren<BemarInsideSauceController>());
		Assert.True(loaded.BemarDarwer.IsAttachedToDrawer);
	}

	[Fact]
	public void ASauceThatMatchesNoRecipeIsLadledFromItsBemarWhichIsTakenBackOutOfTheFrameAndThePizzaBakes()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaDecorationStand stand = PizzaKitchen.DecorationStand(new Vector3(0f, 0.9f, 3f), out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots);
		PizzaSauceMachine machine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase bemar, out PushButton start);
		Product tomato = PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f));
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f));
		// A rolled pizza waits on the decoration stand.
		PizzaBase pizza = PizzaWorld.Pizza(NapoliDough(), 2, 0f);
		pizza.transform.position = spot.transform.position + Vector3.up * 0.02f;
		spot.RegisterMovable(pizza, false, false);

		// Far too much basil for any recipe: the homemade sauce.
		MakeSauce(machine, start, tomato, basil, basil, basil, basil, basil, basil);
		Carry(bemar, bemarSpots[0]);
		Ladle(stand, bemar, pizza);
		// The bemar is taken out of the frame by the pick key and put back in the machine.
		PlayerInput.AimAt(bemar);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bemar && !bemar.IsMoving, 300));
		PlayerInput.ClickOn(machine.BemarSpawnPoint);
		Assert.True(EngineLoop.StepUntil(() => bemar.OwnerSpawnPoint == machine.BemarSpawnPoint && !bemar.IsMoving, 300));
		PizzaWorld.Bake(pizza, 100f);

		Assert.Empty(errors.All);
		Assert.Equal(-1, pizza.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		Assert.NotNull(bemar.GetComponentInChildren<BemarInsideSauceController>());
		Assert.False(pizza.PizzaHeatTakerComponent.IsRaw);
	}

	[Fact]
	public void APotOfTomatoAndBasilIsTippedIntoTheSauceMachineUnderItsLid()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaSauceMachine machine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase bemar, out PushButton start);
		Product tomato = PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f));
		Product basil = PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f));
		TableSpawnPoint counter = PizzaKitchen.Counter(new Vector3(-2.5f, 0.9f, 1.5f));
		var pot = Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.CONTAINERS, "102")).GetComponent<Container>();
		pot.transform.position = counter.transform.position + Vector3.up * 0.05f;
		counter.RegisterMovable(pot, false, false);
		EngineLoop.Step(5);

		// A tomato and two basil leaves are put in the pot, and the pot is held over the machine.
		foreach (Product shelf in new[] { tomato, basil, basil })
		{
			PlayerInput.ClickOn(shelf);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActivePart != null && !Player.Me.ActivePart.IsMoving, 300));
			PlayerInput.ClickOn(pot);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null, 300));
		}
		Assert.True(EngineLoop.StepUntil(() => pot.Parts.Count == 3, 300));
		Take(pot);
		PlayerInput.ClickOn(machine);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		PlayerInput.ClickOn(start);
		Assert.True(EngineLoop.StepUntil(() => !bemar.IsEmpty && !machine.IsRunning, 2000));

		Assert.Empty(errors.All);
		Assert.Empty(pot.Parts);
		Assert.Equal(Marinara, bemar.BemarContains.PizzaSauceStats.RecipeID);
		Assert.Equal(1100f, machine.Container.CurrentQuantityUnits, 1);
	}

	[Fact]
	public void TheBemarInHandTakesTheSauceOfAnotherBemar()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaSauceMachine machine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase full, out PushButton start);
		MakeSauce(machine, start, PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f)), PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f)), PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f)));
		Carry(full, PizzaKitchen.Counter(new Vector3(-2.5f, 0.9f, 2.5f)));
		BemarBase empty = PizzaKitchen.PlaceBemar(PizzaKitchen.Counter(new Vector3(-2.5f, 0.9f, 1.5f)));

		Take(empty);
		PlayerInput.ClickOn(full);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));

		Assert.Empty(errors.All);
		Assert.True(full.IsEmpty);
		Assert.Equal(Marinara, empty.BemarContains.CurrentContainsID);
		Assert.Equal(100f, empty.BemarContains.CurrentGramsWeight);
	}

	[Fact]
	public void TheBinEmptiesTheBemarInHandAndTakesThePizzaFromThePeel()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaSauceMachine machine = PizzaKitchen.SauceMachine(new Vector3(-1.6f, 1.1f, 4.2f), out BemarBase bemar, out PushButton start);
		MakeSauce(machine, start, PizzaKitchen.Shelf(Tomato, new Vector3(-4f, 1f, -1f)), PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f)), PizzaKitchen.Shelf(Basil, new Vector3(-5f, 1f, 1.5f)));
		TrashSpawnPoint bin = PizzaKitchen.Bin(new Vector3(-2.5f, 0.3f, 1.5f));
		PizzaTableSpawnPoint table = PizzaKitchen.Table(new Vector3(0f, 0.9f, 1.5f));
		PizzaBase pizza = PizzaWorld.Pizza(NapoliDough(), 2, 0f);
		pizza.transform.position = table.transform.position + Vector3.up * 0.05f;
		table.RegisterMovable(pizza, false, false);
		PizzaPeel peel = PizzaKitchen.Peel(PizzaKitchen.Counter(new Vector3(1f, 0.9f, 0.5f)));

		// The bemar of sauce is emptied at the bin and stays in the hand.
		Take(bemar);
		PlayerInput.ClickOn(bin);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		Assert.True(bemar.IsEmpty);
		Assert.Same(bemar, Player.Me.ActiveMovable);
		PlayerInput.ClickOn(machine.BemarSpawnPoint);
		Assert.True(EngineLoop.StepUntil(() => bemar.OwnerSpawnPoint == machine.BemarSpawnPoint && !bemar.IsMoving, 300));

		// The peel picks up the pizza and drops it in the bin.
		Take(peel);
		PlayerInput.ClickOn(pizza);
		Assert.True(EngineLoop.StepUntil(() => peel.AttachedPizza == pizza && !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PlayerInput.ClickOn(bin);
		Assert.True(EngineLoop.StepUntil(() => pizza == null || pizza.OwnerSpawnPoint == bin && !pizza.IsMoving, 300));

		Assert.Empty(errors.All);
		Assert.True(peel.AttachedPizza == null);
		Assert.Same(peel, Player.Me.ActiveMovable);
	}

	[Fact]
	public void TheDoughsHoverNamesItAndAHomemadeDoughShowsItsTintedIcon()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaTableSpawnPoint table = PizzaKitchen.Table(new Vector3(0f, 0.9f, 1.5f));
		PizzaTableSpawnPoint other = PizzaKitchen.Table(new Vector3(1.5f, 0.9f, 1.5f));
		PizzaDough napoli = service.PizzaGenerator.GenerateDough(Napoli, 1);
		PizzaDough homemade = service.PizzaGenerator.GenerateDough(new Dictionary<int, float> { { Flour, 52f }, { Water, 48f }, { Salt, 12f } }, 1);
		foreach ((PizzaDough dough, SpawnPoint spot) in new[] { (napoli, (SpawnPoint)table), (homemade, other) })
		{
			dough.transform.position = spot.transform.position + Vector3.up * 0.05f;
			spot.RegisterMovable(dough, false, false);
		}
		var hover = (Pizza.GUI.Hovers.ToolHover)Get<CS.GUI.GUIHoverToolBase>(CS.GUI.GUIKitchen.Me.hoverWindow, "toolWindow");
		object icon = Get<object>(hover, "customDoughIcon");

		PlayerInput.AimAt(napoli);
		Assert.True(EngineLoop.StepUntil(() => hover.gameObject.activeSelf, 120));
		Assert.Equal("Pizza dough", hover.toolName.text);
		Assert.False(Get<GameObject>(icon, "customIcon").activeSelf);
		PlayerInput.AimAt(homemade);
		Assert.True(EngineLoop.StepUntil(() => Get<GameObject>(icon, "customIcon").activeSelf, 120));

		Assert.Empty(errors.All);
		Assert.Equal("Pizza dough", hover.toolName.text);
		Assert.Equal("doughPizzaRecipe_Homemade", Get<UnityEngine.UI.Image>(icon, "targetImage").sprite.name);
	}

	[Fact]
	public void ThePeelsHoverAfterAHomemadeDoughHidesTheDoughsTintedIcon()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaTableSpawnPoint table = PizzaKitchen.Table(new Vector3(0f, 0.9f, 1.5f));
		PizzaDough homemade = service.PizzaGenerator.GenerateDough(new Dictionary<int, float> { { Flour, 52f }, { Water, 48f }, { Salt, 12f } }, 1);
		homemade.transform.position = table.transform.position + Vector3.up * 0.05f;
		table.RegisterMovable(homemade, false, false);
		PizzaPeel peel = PizzaKitchen.Peel(PizzaKitchen.Counter(new Vector3(1.5f, 0.9f, 1.5f)));
		var hover = (Pizza.GUI.Hovers.ToolHover)Get<CS.GUI.GUIHoverToolBase>(CS.GUI.GUIKitchen.Me.hoverWindow, "toolWindow");
		object icon = Get<object>(hover, "customDoughIcon");

		PlayerInput.AimAt(homemade);
		Assert.True(EngineLoop.StepUntil(() => Get<GameObject>(icon, "customIcon").activeSelf, 120));
		PlayerInput.AimAt(peel);
		Assert.True(EngineLoop.StepUntil(() => CS.GUI.GUIKitchen.Me.hoverWindow.CurrentDisplayed == peel && hover.gameObject.activeSelf, 120));

		Assert.Empty(errors.All);
		Assert.False(Get<GameObject>(icon, "customIcon").activeSelf);
	}
	[Fact]
	public void EachProductOnThePantrysShelfShowsItsHoverWhenLookedAt()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		int[] shelf = { Flour, Water, Salt, Tomato, Basil, Garlic, Pepperoni, 1042, 1500 };
		Product[] products = shelf.Select((id, i) => PizzaKitchen.Shelf(id, new Vector3(-8f + 2f * i, 1f, 6f))).ToArray();
		var hover = Get<Pizza.GUI.Hovers.ProductHover>(CS.GUI.GUIKitchen.Me.hoverWindow, "pizzaProductHover");

		foreach (Product product in products)
		{
			PlayerInput.AimAt(product);
			Assert.True(EngineLoop.StepUntil(() => hover.gameObject.activeSelf && hover.HoveredProduct == product, 120), product.name);
		}

		Assert.Empty(errors.All);
	}
	[Fact]
	public void TheCheeseBlocksOnTheShelfShowTheirPricesAndArePaidWhenTaken()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		// Parmesan, picked at a level-up, brings its block to the shelf.
		service.Progress.PickIngredientsToUnlock(new List<int> { 1051 });
		CutterMachine grater = PizzaKitchen.Cutter(new Vector3(-2f, 1.1f, 4f), out _, out _);
		Set(grater, "productCuttingMode", BemarInsidesType.Grated);
		Product[] blocks = { PizzaKitchen.Shelf(1500, new Vector3(-4f, 1f, 1.5f)), PizzaKitchen.Shelf(1501, new Vector3(-4f, 1f, -0.5f)) };
		var hover = Get<Pizza.GUI.Hovers.ProductHover>(CS.GUI.GUIKitchen.Me.hoverWindow, "pizzaProductHover");
		var prices = new List<string>();
		float cash = WI.PlayerStats.Me.Cash;

		// Each block is looked at and taken from the shelf; the mozzarella goes in the grater.
		foreach (Product block in blocks)
		{
			if (Player.Me.ActiveMovable != null)
			{
				PlayerInput.ClickOn(grater);
				Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 600));
			}
			PlayerInput.AimAt(block);
			Assert.True(EngineLoop.StepUntil(() => hover.gameObject.activeSelf && hover.HoveredProduct == block, 120));
			prices.Add(Get<TMPro.TMP_Text>(hover, "priceValue").text);
			PlayerInput.Click();
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActivePart != null && !Player.Me.ActivePart.IsMoving, 300));
		}

		Assert.Empty(errors.All);
		Assert.Equal(new[] { "6", "9" }, prices);
		Assert.Equal(cash - 15f, WI.PlayerStats.Me.Cash);
	}

	[Fact]
	public void PepperoniSlicedByTheCutterIsLaidOnAPizzaSliceBySliceFromItsBemarInTheFrame()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaKitchen.Kitchen);
		PizzaDecorationStand stand = PizzaKitchen.DecorationStand(new Vector3(0f, 0.9f, 3f), out PizzaDecorationSpot spot, out DrawerSpawnPoint[] bemarSpots);
		CutterMachine cutter = PizzaKitchen.Cutter(new Vector3(-2f, 1.1f, 4f), out BemarBase bemar, out PushButton start);
		Product pepperoni = PizzaKitchen.Shelf(Pepperoni, new Vector3(-4f, 1f, 1.5f));
		PizzaBase pizza = PizzaWorld.Pizza(NapoliDough(), 2, 0f);
		pizza.transform.position = spot.transform.position + Vector3.up * 0.02f;
		spot.RegisterMovable(pizza, false, false);

		// A pepperoni goes in under the cutter's lid, and its start button slices it into the bemar.
		Cut(pepperoni, cutter, start, bemar);

		// The bemar goes in the frame, and three slices of it are laid on the pizza, one a click.
		Carry(bemar, bemarSpots[0]);
		PlayerInput.ClickOn(bemar);
		Lay(stand, 3);

		Assert.Empty(errors.All);
		Assert.Equal(3, pizza.PizzaIngredientsComponent.GroupProductsByID()[SlicedPepperoni].Count);
		Assert.Equal(Pepperoni, bemar.BemarContains.CurrentContainsID);
	}
}
