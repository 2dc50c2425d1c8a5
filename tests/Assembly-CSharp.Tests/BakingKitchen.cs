using System;
using System.Collections.Generic;
using System.Reflection;
using BC.GamingPlatforms;
using Baking;
using Baking.GUI.PhoneUI;
using Baking.GUI.PhoneUI.CookBay;
using Baking.GUI.PhoneUI.PastryExpress;
using Baking.Interactions;
using CS.GUI;
using CS.InteractableDoor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts the game with the Baking DLC owned by the stand-in's test-only call, puts in place the
/// objects that the menu and the BakingKitchen scene would hold (engine scenes are not shipped),
/// and enters the mode as the menu does, on the shipped data.
/// </summary>
internal static class BakingKitchen
{
	public static BakingService Enter(bool tutorial = false)
	{
		GamingPlatformManager.Reset();
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.BAKING_DLC_NAME, true);
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.KitchenServices.Initialized, Program.MaxFrames));
		Assert.True(Game.Configurations.Baking.Initialized);

		new GameObject("GameManager").AddComponent<GameManager>().gameObject.AddComponent<QualityManager>();
		Inactive("Music", out GameObject music).AddComponent<MusicManager>();
		foreach (string field in new[] { "menuMusic", "RadiouAudio", "RadioLocal" })
		{
			Set(music.GetComponent<MusicManager>(), field, music.AddComponent<AudioSource>());
		}
		music.SetActive(true);
		UnityEngine.Object.DontDestroyOnLoad(music);
		SceneManager.RegisterSceneBuilder("BakingKitchen", Build);

		GameManager.Me.StartBaking("BakingKitchen", tutorial);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 600));
		return Game.CurrentBakingGameService;
	}

	public static void EndDay()
	{
		Game.CurrentGameService.DayFlow.EndDay();
		Assert.True(EngineLoop.StepUntil(() => !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine, 3000));
	}

	/// <summary>
	/// The kitchen's oven: a temperature knob (off, 180 and 220 degrees), a timer (ten minutes a
	/// step) and a door, with its chamber as a trigger; its knobs set it up in the oven's context.
	/// </summary>
	public static BakingOvenController Oven()
	{
		Inactive("Oven", out GameObject oven).AddComponent<BoxCollider>().isTrigger = true;
		oven.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.BakingOven;
		oven.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		var knob = new GameObject("Temperature");
		knob.transform.SetParent(oven.transform);
		var angles = new List<RotationHeatValue>();
		foreach (float degrees in new[] { 0f, 180f, 220f })
		{
			angles.Add(new RotationHeatValue { rotation = Quaternion.identity, value = degrees });
		}
		Set(knob.AddComponent<CS.SwitchSpace.SwitchCustomRotable>(), "_angles", angles);
		var timer = new GameObject("Timer");
		timer.transform.SetParent(oven.transform);
		Set(timer.AddComponent<CS.Timer.SimpleRotableByInput>(), "rotationAngleByInput", new AnimationCurve());
		BakingOvenController controller = oven.AddComponent<BakingOvenController>();
		Set(controller, "temperatureInteractable", knob.AddComponent<BakingOvenTemperatureInteractable>());
		Set(knob.GetComponent<BakingOvenTemperatureInteractable>(), "contextObjectData", oven.GetComponent<ContextObjectData>());
		BakingOvenTimerInteractable timerKnob = timer.AddComponent<BakingOvenTimerInteractable>();
		Set(timerKnob, "objectToRotateOnCounting", timer.transform);
		Set(timerKnob, "maximumValue", 3600f);
		Set(timerKnob, "setStep", 600f);
		Set(timerKnob, "contextObjectData", oven.GetComponent<ContextObjectData>());
		Set(controller, "timerInteractable", timerKnob);
		var door = new GameObject("Door");
		door.transform.SetParent(oven.transform);
		Set(controller, "door", door.AddComponent<Door>());
		Set(controller, "ovenRenderer", oven.GetComponent<MeshRenderer>());
		Set(controller, "hoverSnapPosition", door.transform);
		oven.SetActive(true);
		return controller;
	}

	/// <summary>
	/// A shipped baking form (as the shop's parcel gives it) and its dough slot.
	/// </summary>
	public static BakingFormDoughSlot Form(int formID)
	{
		var form = (ContainerBakingForm)Game.KitchenServices.ObjectsFactory.CreateContainer(formID, Vector3.zero, Vector3.one, Quaternion.identity);
		return form.DoughSlot;
	}

	/// <summary>
	/// The kneading machine stand: the place for its bowl, the place for its attachment and its
	/// on/off switch, mixing for a second.
	/// </summary>
	public static KneadingMachineStand KneadingMachine()
	{
		Inactive("Kneading machine", out GameObject machine);
		var bowlPlace = new GameObject("Bowl").AddComponent<SpawnPoint>();
		var toolPlace = new GameObject("Attachment").AddComponent<SpawnPoint>();
		var toolParent = new GameObject("Head");
		Switch sw = new GameObject("Switch").AddComponent<Switch>();
		foreach (Component part in new Component[] { bowlPlace, toolPlace, toolParent.transform, sw })
		{
			part.transform.SetParent(machine.transform);
		}
		sw.type = SwitchType.VALUE;
		sw.modeCount = 1;
		sw.maxValue = 1f;
		KneadingMachineStand stand = machine.AddComponent<KneadingMachineStand>();
		stand.spawnPoints = new List<SpawnPoint> { bowlPlace };
		stand.builtInTools = new List<Tool>();
		Set(stand, "sw", sw);
		Set(stand, "toolSpawnPoint", toolPlace);
		Set(stand, "toolParent", toolParent);
		Set(stand, "blendingTime", 1f);
		machine.SetActive(true);
		return stand;
	}

	/// <summary>
	/// The machine's bowl, with the place where a kneaded dough lies, the trigger of its contents
	/// that poured ingredients land in, and its surface with its material.
	/// </summary>
	public static KneadingMachineContainer Bowl()
	{
		Inactive("Mixing bowl", out GameObject bowl);
		var place = new GameObject("Dough").AddComponent<SpawnPoint>();
		place.transform.SetParent(bowl.transform);
		var contents = new GameObject("Contents");
		contents.transform.SetParent(bowl.transform);
		contents.AddComponent<BoxCollider>().isTrigger = true;
		contents.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		contents.AddComponent<ContainsTrigger>();
		var surface = new GameObject("Surface");
		surface.transform.SetParent(bowl.transform);
		surface.AddComponent<BoxCollider>().isTrigger = true;
		WaterSurface water = surface.AddComponent<WaterSurface>();
		water.surfaceRenderer = surface.AddComponent<MeshRenderer>();
		water.surfaceRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
		water.wallsRenderer = water.surfaceRenderer;
		water.leakPoints = new List<WaterSurfaceLeakPoint>();
		KneadingMachineContainer container = bowl.AddComponent<KneadingMachineContainer>();
		container.spawnPoints = new List<SpawnPoint> { place };
		container.builtInTools = new List<Tool>();
		container.water = water;
		Set(container, "particle", bowl.AddComponent<ParticleSystem>());
		Set(container, "dustParticles", new List<ParticleSystem>());
		bowl.SetActive(true);
		return container;
	}

	/// <summary>
	/// The dough dispenser (three litres, a tool the player carries) with the mould of the given
	/// form set on it. Its animator stands in each state that its animations end in.
	/// </summary>
	public static BakingDoughDispenser DoughDispenser(int formID)
	{
		Inactive("Dough dispenser", out GameObject dispenser).AddComponent<BoxCollider>();
		dispenser.layer = LayerMask.NameToLayer("Clickable");
		dispenser.AddComponent<Rigidbody>();
		dispenser.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.DoughDispenserTool;
		var parts = new List<Transform>();
		foreach (string name in new[] { "Attachment", "Dough", "Cake", "Pour" })
		{
			var part = new GameObject(name);
			part.transform.SetParent(dispenser.transform);
			parts.Add(part.transform);
		}
		BakingDoughDispenserVisuals visuals = dispenser.AddComponent<BakingDoughDispenserVisuals>();
		Set(visuals, "targetAnimator", dispenser.AddComponent<Animator>());
		Set(visuals, "cakeProduceAnimationName", "Produce");
		Set(visuals, "cakeProduceFinishedAnimationName", "Produce");
		Set(visuals, "detachAttachmentAnimationName", "Detached");
		Set(visuals, "attachAttachmentAnimationName", "Attached");
		BakingDoughDispenser doughDispenser = dispenser.AddComponent<BakingDoughDispenser>();
		Set(doughDispenser, "maximumVolume", 3000f);
		Set(doughDispenser, "attachementSpawnPoint", parts[0].gameObject.AddComponent<SpawnPoint>());
		Set(doughDispenser, "doughSpawnPoint", parts[1].gameObject.AddComponent<SpawnPoint>());
		Set(doughDispenser, "cakeSpawnPosition", parts[2]);
		Set(doughDispenser, "batterPourPosition", parts[3]);
		Set(doughDispenser, "visualsController", visuals);
		Set(doughDispenser, "virtualSphereHitValidColliders", new List<Collider>());
		dispenser.SetActive(true);
		doughDispenser.SetAttachmentImmediate(Mould(formID));
		return doughDispenser;
	}

	/// <summary>
	/// A mould of the dough dispenser, which gives its cakes the given form.
	/// </summary>
	public static BakingDoughDispenserAttachment Mould(int formID)
	{
		Inactive("Mould " + formID, out GameObject mould).AddComponent<BoxCollider>();
		mould.layer = LayerMask.NameToLayer("Clickable");
		mould.AddComponent<Rigidbody>();
		mould.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.DoughDispenserAttachment;
		BakingDoughDispenserAttachment attachment = mould.AddComponent<BakingDoughDispenserAttachment>();
		Set(attachment, "doughFormID", formID);
		Set(attachment, "doughFormType", FormType.Container);
		mould.SetActive(true);
		return attachment;
	}

	/// <summary>
	/// The shop counter (its classes are internal to the game): one level with two places for
	/// cakes, which the clients buy at the day's end.
	/// </summary>
	public static Component Checkout(params Cake[] cakes)
	{
		Inactive("Checkout", out GameObject checkout).AddComponent(Internal("Checkout.BakingCheckoutCamera"));
		var level = new GameObject("Level");
		level.transform.SetParent(checkout.transform);
		var places = new List<SpawnPoint>();
		for (int i = 0; i < 2; i++)
		{
			var place = new GameObject("Place");
			place.transform.SetParent(level.transform);
			places.Add(place.AddComponent<SpawnPoint>());
		}
		Component levelPlaces = level.AddComponent(Internal("Checkout.BakingCheckoutLevel"));
		Set(levelPlaces, "spawnpoints", places);
		checkout.AddComponent(Internal("Checkout.BakingCheckoutProcess"));
		var stand = (Stand)checkout.AddComponent(Internal("Checkout.BakingCheckoutStand"));
		var levels = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(levelPlaces.GetType()));
		levels.Add(levelPlaces);
		Set(stand, "standLevels", levels);
		stand.cameraPoint = level.transform;
		checkout.SetActive(true);
		for (int i = 0; i < cakes.Length; i++)
		{
			places[i].RegisterMovable(cakes[i]);
		}
		return stand;
	}

	/// <summary>
	/// The kitchen's phone (its event system, canvas and animator) with the Pastry Express app and
	/// its orders view, whose tabs (pending, ongoing, archived) stand on the ongoing orders; pending
	/// orders are listed in rows with accept and reject buttons.
	/// </summary>
	public static PhoneController Phone()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Inactive("Phone", out GameObject phone).AddComponent<Canvas>();
		phone.AddComponent<CanvasGroup>();
		phone.AddComponent<GraphicRaycaster>();
		PhoneController controller = phone.AddComponent<PhoneController>();
		Inactive("Templates", out GameObject templates).transform.SetParent(phone.transform);
		MobileAppButton button = UI<MobileAppButton>("App button", templates);
		button.button = button.gameObject.AddComponent<Button>();
		Set(button, "image", button.gameObject.AddComponent<Image>());
		Set(button, "notification", UI<RectTransform>("Badge", button.gameObject).gameObject);
		Set(button, "notificationsValue", UI<Text>("Count", button.gameObject));
		Set(controller, "appButtonPrefab", button);
		Set(controller, "contentParent", UI<RectTransform>("Apps", phone));
		Set(controller, "allAppButtons", new List<MobileAppButton>());
		Set(controller, "phoneAnimator", phone.AddComponent<Animator>());
		Set(controller, "arrowFillMask", UI<Image>("Arrow", phone));
		WorldSpaceVirtualCursor cursor = UI<WorldSpaceVirtualCursor>("Cursor", phone);
		Set(cursor, "cursorImageTransform", UI<Image>("Image", cursor.gameObject).transform);
		Set(controller, "virtualCursor", cursor);

		PastryExpressApp app = UI<PastryExpressApp>("Pastry Express", phone);
		app.gameObject.AddComponent<CanvasGroup>();
		var appData = ScriptableObject.CreateInstance<MobileAppData>();
		appData.nameLocID = "DLC_CC_app_pastry_express";
		Set(app, "appData", appData);
		SpecialOrdersView view = UI<SpecialOrdersView>("Orders", app.gameObject);
		Set(view, "staticContent", UI<RectTransform>("Static", view.gameObject));
		Set(view, "movableContent", UI<RectTransform>("Content", view.gameObject));
		var tabs = new List<GUISelectionAnimatorLocker>();
		foreach (string tab in new[] { "Pending", "Ongoing", "Archived" })
		{
			GUISelectionAnimatorLocker locker = UI<Button>(tab, view.gameObject).gameObject.AddComponent<GUISelectionAnimatorLocker>();
			locker.gameObject.AddComponent<Animator>();
			tabs.Add(locker);
		}
		Inactive("Tabs", out GameObject tabGroup).transform.SetParent(view.transform);
		Set(tabGroup.AddComponent<GUIButtonGroup>(), "buttons", tabs);
		tabGroup.GetComponent<GUIButtonGroup>().DefaultElement = tabs[1].GetComponent<Button>();
		tabGroup.SetActive(true);
		Set(view, "tabs", tabGroup.GetComponent<GUIButtonGroup>());
		Set(view, "spawningParent", UI<RectTransform>("List", view.gameObject));
		SpecialOrderPendingElement row = UI<SpecialOrderPendingElement>("Pending order", templates);
		foreach (string text in new[] { "rewardValue", "timeText", "timeToAcceptText" })
		{
			Set(row, text, UI<TMPro.TextMeshProUGUI>(text, row.gameObject));
		}
		Set(row, "deliveryInfoText", UI<AutoLocalizedTextMeshProUGUI>("Delivery", row.gameObject));
		Set(row, "deliveryInfoWholeText", UI<AutoLocalizedTextMeshProUGUI>("Delivery time", row.gameObject));
		foreach (string click in new[] { "infoButton", "rejectButton", "acceptButton" })
		{
			Set(row, click, UI<Button>(click, row.gameObject));
		}
		Set(row, "newInfo", UI<RectTransform>("New", row.gameObject).gameObject);
		Set(view, "pendingElementPrefab", row);
		Set(view, "ordersPanel", UI<RectTransform>("Orders", view.gameObject).gameObject);
		Set(view, "noOrdersPanel", UI<RectTransform>("No orders", view.gameObject).gameObject);
		Set(app, "defaultAppView", view);
		Set(app, "allAppViews", new List<MobileAppView> { view });
		Set(controller, "apps", new List<MobileApp> { app });
		phone.SetActive(true);
		return controller;
	}

	/// <summary>
	/// The kitchen door with its special order and parcel interactions; the parcel is taken in
	/// while the player stands in the door's trigger, around the player's place.
	/// </summary>
	public static InteractableDoorController Door()
	{
		Inactive("Door", out GameObject door).AddComponent<BoxCollider>();
		door.layer = LayerMask.NameToLayer("Clickable");
		var area = new GameObject("Doorstep");
		area.transform.SetParent(door.transform);
		area.transform.position = Player.Me.transform.position;
		area.AddComponent<BoxCollider>().isTrigger = true;
		BakingDoorParcelInteraction parcels = door.AddComponent<BakingDoorParcelInteraction>();
		Set(parcels, "playerTrigger", area.AddComponent<PlayerTrigger>());
		InteractableDoorController controller = door.AddComponent<InteractableDoorController>();
		Set(controller, "doorInteractions", new List<DoorInteraction> { door.AddComponent<BakingDoorSpecialOrderInteraction>(), parcels });
		Set(controller, "clickableColliders", new List<Collider>());
		door.SetActive(true);
		return controller;
	}

	/// <summary>
	/// Pays for the cart, waits for its parcel at the door and takes the parcel's box in hand.
	/// </summary>
	public static Parcel.ParcelBox TakeParcel(BakingService baking, InteractableDoorController door)
	{
		Assert.True(baking.ShopCart.PayForProductsInCart());
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => door.CurrentAvailableInteraction is BakingDoorParcelInteraction, 60));
		EngineLoop.FrameTime = 1f / 60f;
		door.OnLeftClick();
		return Assert.IsType<Parcel.ParcelBox>(Player.Me.ActiveMovable);
	}

	private static T UI<T>(string name, GameObject parent) where T : Component
	{
		var child = new GameObject(name);
		child.AddComponent<RectTransform>();
		child.transform.SetParent(parent.transform);
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	private static Type Internal(string name)
	{
		return typeof(BakingService).Assembly.GetType("Baking." + name, true);
	}

	/// <summary>
	/// A cake of the shipped round form filled with sponge batter (flour, sugar, egg white and milk)
	/// and the given extra ingredients, baked to the point.
	/// </summary>
	public static Cake BakedSponge(params int[] extra)
	{
		BakingFormDoughSlot form = Form(2100);
		var batter = new Dictionary<int, float> { { 2002, 800f }, { 2003, 400f }, { 2000, 400f }, { 2005, 400f } };
		foreach (int id in extra)
		{
			batter[id] = batter.TryGetValue(id, out float milliliters) ? milliliters + 100f : 100f;
		}
		form.AddIngredients(batter);
		form.CurrentCake.ModifyBakePoints(180f, form.CurrentCake.BakingParameters.PreferredSecondsTime);
		return form.PickCurrentCake();
	}

	private static void Build(Scene scene)
	{
		new GameObject("Context").AddComponent<ContextStrategyController>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		new GameObject("KitchenSceneSetter").AddComponent<KitchenSceneSetter>().mainCam = camera;
		Inactive("FpsCamera", out GameObject fps).AddComponent<FpsCamera>().normalCamera = camera;
		fps.GetComponent<FpsCamera>().PostProcessSettings = fps.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		fps.GetComponent<FpsCamera>().PostProcessSettings.profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		fps.GetComponent<FpsCamera>().uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		fps.GetComponent<FpsCamera>().overlayEffectsCamera = new GameObject("OverlayCamera").AddComponent<Camera>();
		fps.SetActive(true);
		new GameObject("Achievements").AddComponent<AchievementsManager>();
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("RepairCompanies").AddComponent<RepairCompanyList>();
		new GameObject("Repair").AddComponent<RepairMode>();
		new GameObject("Products").AddComponent<BakingProductsManager>();
		new GameObject("Recipes").AddComponent<RecipesManager>();
		new GameObject("Events").AddComponent<EventsManager>();
		new GameObject("Tutorial").AddComponent<BakingSceneTutorialFlow>();
		new GameObject("Actions").AddComponent<ActionsManager>();
		new GameObject("Outlines").AddComponent<CustomOutlineManager>();
		new GameObject("PhotoMode").AddComponent<PhotoModeEffects>();
		var gui = new GameObject("gui kitchen").AddComponent<CS.GUI.GUIKitchen>();
		gui.enabled = false;
		Inactive("Pause", out GameObject pause);
		gui.pauseMenu = pause.AddComponent<CS.GUI.GUIPauseMenu>();
		gui.FadeController = new GameObject("Fade").AddComponent<FadeController>();
		gui.gameObject.AddComponent<RectTransform>();
		gui.photoMode = UI<GUIPhotoModeBase>("PhotoMode", gui.gameObject);
		Inactive("Tutorial", out GameObject hints).AddComponent<RectTransform>().SetParent(gui.transform);
		gui.tutorial = hints.AddComponent<GUITutorial>();
		Inactive("Hint", out GameObject hint).AddComponent<RectTransform>().SetParent(hints.transform);
		var hintTemplate = hint.AddComponent<GUIInputTutorial>();
		Set(hintTemplate, "otherIcons", new List<Image>());
		Set(hintTemplate, "otherCustomIcons", new List<Image>());
		Set(hintTemplate, "otherLabels", new List<Text>());
		Set(gui.tutorial, "inputTutorialPrefab", hintTemplate);
		Set(gui.tutorial, "gridObject", UI<RectTransform>("Grid", hints).gameObject);
		hints.SetActive(true);
		Inactive("HoverWindow", out GameObject hover).AddComponent<RectTransform>().SetParent(gui.transform);
		gui.hoverWindow = hover.AddComponent<GUIHoverWindow>();
		Set(gui.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		var ovenHover = UI<Baking.GUI.Hovers.BakingOvenHover>("Oven", hover);
		Set(ovenHover, "layoutRoot", ovenHover.GetComponent<RectTransform>());
		Set(ovenHover, "temperatureLabel", UI<TMPro.TextMeshProUGUI>("Temperature", ovenHover.gameObject));
		Set(ovenHover, "timeLabel", UI<TMPro.TextMeshProUGUI>("Time", ovenHover.gameObject));
		Set(gui.hoverWindow, "bakingOvenHover", ovenHover);
		hover.SetActive(true);
		new GameObject("Physics").AddComponent<PhysicManager>();
		gui.pouring = (GUIPouringMonitor)CareerScene.Widget(typeof(GUIPouringMonitor), "Pouring", gui.transform);

		Inactive("Skills", out GameObject skills).AddComponent<BakingSkillSystem>();
		skills.AddComponent<QuickSteps>();
		skills.AddComponent<UnbreakablePlates>().ID = 2301;
		skills.AddComponent<UnbreakableBottles>().ID = 2302;
		Set(skills.GetComponent<BakingSkillSystem>(), "perks", new List<BasicPerk>(skills.GetComponents<BasicPerk>()));
		skills.SetActive(true);

		Inactive("Player", out GameObject player).AddComponent<CharacterController>();
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		var hand = new GameObject("Hand");
		var eyes = new GameObject("Eyes");
		eyes.transform.SetParent(player.transform);
		hand.transform.SetParent(player.transform);
		Player stand = player.AddComponent<Player>();
		stand.spawnPoints = new List<SpawnPoint> { hand.AddComponent<PlayerHandSpawnPoint>() };
		stand.m_MouseLook = new MouseLook();
		Set(stand, "cameraPoint", eyes.transform);
		stand.playerDefaultPosition = new GameObject("Door").transform;
		stand.rightHand = hand.transform;
		player.SetActive(true);
	}

	private static GameObject Inactive(string name, out GameObject gameObject)
	{
		gameObject = new GameObject(name);
		gameObject.SetActive(false);
		return gameObject;
	}

	internal static void Set(object target, string name, object value)
	{
		CareerScene.Set(target, name, value);
	}
}
