/*
 * Builds a playable baking kitchen for the tests without engine scenes. Enter resets the static
 * game state, runs Program.Main and steps the engine loop until the kitchen services and baking
 * configuration are initialized. It then registers Build as the builder of the "BakingKitchen"
 * scene and starts baking through GameManager, so every other helper must be called after it. Each
 * fixture is assembled on inactive GameObjects, its private serialized fields are filled by name
 * through Set, and it is activated only when its wiring is complete, so its components start with
 * all references present. Panel and Parts fill the remaining serialized fields of GUI widgets
 * recursively, down to a limited depth.
 */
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
	/// <summary>
	/// Must come first in every test. It leaves the platform, the engine loop and the static flags
	/// as a fresh process would, starts the game, and returns only once the baking mode runs. The
	/// tutorial flag is passed unchanged to StartBaking.
	/// </summary>
	public static BakingService Enter(bool tutorial = false)
	{
		GamingPlatformManager.Reset();
		// Set after the reset, so the ownership is in force for this run.
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.BAKING_DLC_NAME, true);
		EngineLoop.Reset();
		// A new process starts unpaused, whatever window the last test's kitchen left open.
		typeof(GameManager).GetField("paused", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		// The Initialized property's setter is not public. Invoking it with false lets this run's
		// Program.Main initialize the game again after an earlier test.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
		// Program.MaxFrames bounds the wait; the assertion fails if StepUntil reports that the
		// condition did not hold in time.
		Assert.True(EngineLoop.StepUntil(() => Game.KitchenServices.Initialized, Program.MaxFrames));
		// Fixtures and tests read Game.Configurations.Baking, so the baking data must be loaded
		// before continuing.
		Assert.True(Game.Configurations.Baking.Initialized);

		new GameObject("GameManager").AddComponent<GameManager>().gameObject.AddComponent<QualityManager>();
		// Built inactive, so the MusicManager receives its three audio sources, one for each named
		// field, before it is enabled.
		Inactive("Music", out GameObject music).AddComponent<MusicManager>();
		foreach (string field in new[] { "menuMusic", "RadiouAudio", "RadioLocal" })
		{
			Set(music.GetComponent<MusicManager>(), field, music.AddComponent<AudioSource>());
		}
		music.SetActive(true);
		// Unity keeps this object across the scene load that baking mode starts.
		UnityEngine.Object.DontDestroyOnLoad(music);
		// Registered before StartBaking is given the same scene name.
		SceneManager.RegisterSceneBuilder("BakingKitchen", Build);

		GameManager.Me.StartBaking("BakingKitchen", tutorial);
		// Allows up to 600 frames, about ten seconds at 1/60 s per frame.
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 600));
		return Game.CurrentBakingGameService;
	}

	/// <summary>
	/// Ends the current day and plays the player's part until the next day has begun. It must be
	/// called after Enter, because it needs the day summary view that Build creates.
	/// </summary>
	public static void EndDay()
	{
		Game.CurrentGameService.DayFlow.EndDay();
		// The player closes the day summary with its forward button.
		var summary = Game.KitchenServices.ObjectContainer.GetObject<Baking.GUI.DaySummary.BakingDaySummaryView>();
		// Waits up to 3000 frames for the summary view to appear. The view is fetched from the
		// object container before it shows, so the same instance is clicked afterwards.
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 3000));
		((TMPButton)typeof(MultiScreenView).GetField("forwardBtn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(summary)).onClick.Invoke();
		// Returns only once the next-day coroutine has finished, so day-end results such as
		// rewards can be asserted right after.
		Assert.True(EngineLoop.StepUntil(() => !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine, 3000));
	}

	/// <summary>
	/// The kitchen's oven: a temperature knob (off, 180 and 220 degrees), a timer (ten minutes a
	/// step) and a door, with its chamber as a trigger; its knobs set it up in the oven's context.
	/// </summary>
	public static BakingOvenController Oven()
	{
		// The oven body's trigger collider serves as its chamber; the oven stays inactive until
		// every reference below is set.
		Inactive("Oven", out GameObject oven).AddComponent<BoxCollider>().isTrigger = true;
		oven.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.BakingOven;
		oven.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		var knob = new GameObject("Temperature");
		knob.transform.SetParent(oven.transform);
		var angles = new List<RotationHeatValue>();
		foreach (float degrees in new[] { 0f, 180f, 220f })
		{
			// All positions share the identity rotation, so the three differ only in their heat
			// value: 0, 180 or 220.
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
		// 3600 s with 600 s steps allows six steps, up to one hour.
		Set(timerKnob, "maximumValue", 3600f);
		Set(timerKnob, "setStep", 600f);
		Set(timerKnob, "contextObjectData", oven.GetComponent<ContextObjectData>());
		Set(controller, "timerInteractable", timerKnob);
		var door = new GameObject("Door");
		door.transform.SetParent(oven.transform);
		// The door's transform also serves as the hover snap position set below.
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
		// Created through the kitchen's object factory at the origin with unit scale. The cast
		// throws if the id makes a container that is not a ContainerBakingForm.
		var form = (ContainerBakingForm)Game.KitchenServices.ObjectsFactory.CreateContainer(formID, Vector3.zero, Vector3.one, Quaternion.identity);
		return form.DoughSlot;
	}

	/// <summary>
	/// The kneading machine stand: the place for its bowl, the place for its attachment and its
	/// on/off switch, mixing for a second.
	/// </summary>
	public static KneadingMachineStand KneadingMachine()
	{
		// Every part hangs under the inactive machine, so none of them starts before the stand's
		// fields are set.
		Inactive("Kneading machine", out GameObject machine);
		var bowlPlace = new GameObject("Bowl").AddComponent<SpawnPoint>();
		var toolPlace = new GameObject("Attachment").AddComponent<SpawnPoint>();
		var toolParent = new GameObject("Head");
		Switch sw = new GameObject("Switch").AddComponent<Switch>();
		foreach (Component part in new Component[] { bowlPlace, toolPlace, toolParent.transform, sw })
		{
			part.transform.SetParent(machine.transform);
		}
		// The player puts the bowl and the attachment on their places and turns the switch.
		float height = 0f;
		foreach (Component part in new Component[] { bowlPlace, toolPlace, sw })
		{
			part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.05f, 0.15f);
			part.gameObject.layer = LayerMask.NameToLayer("Clickable");
			// height grows by 0.2 for each part: the bowl place sits at 0.2, the attachment place
			// at 0.4 and the switch at 0.6. After the shifts below, the attachment place sits at
			// (0.3, 0.4, 0) and the switch at (-0.3, 0.6, 0).
			part.transform.localPosition = new Vector3(0f, height += 0.2f, 0f);
		}
		toolPlace.transform.localPosition += new Vector3(0.3f, 0f, 0f);
		sw.transform.localPosition += new Vector3(-0.3f, 0f, 0f);
		// Both places accept any movable, which is how the test can register the bowl and the hook
		// on them directly.
		bowlPlace.movableDestinations = new List<MovableDestination> { MovableDestination.Any };
		toolPlace.movableDestinations = new List<MovableDestination> { MovableDestination.Any };
		sw.type = SwitchType.VALUE;
		sw.modeCount = 1;
		sw.maxValue = 1f;
		KneadingMachineStand stand = machine.AddComponent<KneadingMachineStand>();
		// Only the bowl place is a spawn point of the stand; the attachment place is wired
		// separately as its tool spawn point.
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
	/// The machine's bowl (four litres), with the place where a kneaded dough lies, the trigger of
	/// its contents that poured ingredients land in, and its surface with its material; the four
	/// points of its rim that its fluid leaks over when it is tipped, and the spout that pours it.
	/// </summary>
	public static KneadingMachineContainer Bowl()
	{
		// The bowl's body collider is 0.3 × 0.1 × 0.3 and sits on the Clickable layer, so clicks
		// and placements can hit it.
		Inactive("Mixing bowl", out GameObject bowl).AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		bowl.layer = LayerMask.NameToLayer("Clickable");
		var place = new GameObject("Dough").AddComponent<SpawnPoint>();
		place.transform.SetParent(bowl.transform);
		var contents = new GameObject("Contents");
		contents.transform.SetParent(bowl.transform);
		// The contents trigger has the same size as the bowl's body and carries the
		// ContainsTrigger.
		contents.AddComponent<BoxCollider>().isTrigger = true;
		contents.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		contents.AddComponent<ContainsTrigger>();
		var surface = new GameObject("Surface");
		surface.transform.SetParent(bowl.transform);
		// The surface lies 0.04 below the bowl's origin as a thin 0.4 × 0.001 × 0.4 trigger. One
		// renderer with a Standard material serves as both its surface and its walls.
		surface.transform.localPosition = new Vector3(0f, -0.04f, 0f);
		surface.AddComponent<BoxCollider>().isTrigger = true;
		surface.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.001f, 0.4f);
		WaterSurface water = surface.AddComponent<WaterSurface>();
		water.surfaceRenderer = surface.AddComponent<MeshRenderer>();
		water.surfaceRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
		water.wallsRenderer = water.surfaceRenderer;
		water.leakPoints = new List<WaterSurfaceLeakPoint>();
		foreach (Vector3 rim in new[] { Vector3.right, Vector3.forward, Vector3.left, Vector3.back })
		{
			var point = new GameObject("Rim").AddComponent<WaterSurfaceLeakPoint>();
			point.transform.SetParent(bowl.transform);
			// Each rim point lies 0.16 out along its direction and 0.06 up; for example,
			// Vector3.right gives (0.16, 0.06, 0).
			point.transform.localPosition = rim * 0.16f + new Vector3(0f, 0.06f, 0f);
			water.leakPoints.Add(point);
		}
		for (int i = 0; i < 4; i++)
		{
			// Each rim point's neighbours are the next and the previous point in the ring right,
			// forward, left, back. For i = 0 (right) they are index 1 (forward) and index 3
			// (back).
			water.leakPoints[i].NeighnourLeakPoints = new[] { water.leakPoints[(i + 1) % 4], water.leakPoints[(i + 3) % 4] };
		}
		// The rim's height over the empty surface is the height of a full bowl.
		var middle = new GameObject("Rim middle");
		middle.transform.SetParent(bowl.transform);
		middle.transform.localPosition = new Vector3(0f, 0.06f, 0f);
		Set(water, "middleLeakPoint", middle);
		var spout = new GameObject("Spout");
		spout.transform.SetParent(bowl.transform);
		// The spout's leak controller gets no particle type.
		Set(spout.AddComponent<WaterSurfaceLeakController>(), "customParticleType", VFXType.None);
		var body = new GameObject("Body");
		body.transform.SetParent(bowl.transform);
		body.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		body.AddComponent<MovableBackup>();
		// On the bowl's layer: what it pours does not land on its own body.
		body.layer = LayerMask.NameToLayer("Clickable");
		bowl.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.KneadingMachineContainer;
		KneadingMachineContainer container = bowl.AddComponent<KneadingMachineContainer>();
		// The same body object is the normal body and, through its collider, also the bottom
		// collider.
		container.normalBody = body;
		container.spawnPoints = new List<SpawnPoint> { place };
		container.builtInTools = new List<Tool>();
		container.water = water;
		container.BottomCollider = body.GetComponent<BoxCollider>();
		Set(container, "fluidsMaxVolume", 4000f);
		Set(container, "particle", bowl.AddComponent<ParticleSystem>());
		// The dust particle list is empty; the one ParticleSystem goes on the bowl itself.
		Set(container, "dustParticles", new List<ParticleSystem>());
		bowl.SetActive(true);
		return container;
	}

	/// <summary>
	/// The dough dispenser (three litres, a tool the player carries) with the mould of the given
	/// form set on it, and its funnel that batter is poured into from above. Its animator stands in
	/// each state that its animations end in.
	/// </summary>
	public static BakingDoughDispenser DoughDispenser(int formID)
	{
		// It stands on its nozzle.
		Inactive("Dough dispenser", out GameObject dispenser).AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.3f, 0.15f);
		// A centre 0.15 up with a height of 0.3 makes the box span from the origin, the nozzle, to
		// 0.3.
		dispenser.GetComponent<BoxCollider>().center = new Vector3(0f, 0.15f, 0f);
		dispenser.layer = LayerMask.NameToLayer("Clickable");
		dispenser.AddComponent<Rigidbody>();
		dispenser.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.DoughDispenserTool;
		var parts = new List<Transform>();
		// The order matters, because the indices below read 0 as Attachment, 1 as Dough, 2 as
		// Cake, 3 as Pour and 4 as Funnel.
		foreach (string name in new[] { "Attachment", "Dough", "Cake", "Pour", "Funnel" })
		{
			var part = new GameObject(name);
			part.transform.SetParent(dispenser.transform);
			parts.Add(part.transform);
		}
		// Batter is poured in from above, into its funnel.
		parts[3].localPosition = new Vector3(0f, 0.45f, 0f);
		// The funnel at 0.32 sits just above the body's top at 0.3; its 0.04-thick trigger spans
		// 0.30 to 0.34, below the pour point at 0.45.
		parts[4].localPosition = new Vector3(0f, 0.32f, 0f);
		BoxCollider funnel = parts[4].gameObject.AddComponent<BoxCollider>();
		funnel.size = new Vector3(0.15f, 0.04f, 0.15f);
		funnel.isTrigger = true;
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
		// The funnel's collider is the only one listed as a valid hit for the virtual sphere.
		Set(doughDispenser, "virtualSphereHitValidColliders", new List<Collider> { funnel });
		dispenser.SetActive(true);
		// The mould is attached immediately but only after activation, so the dispenser already
		// holds it when it is returned.
		doughDispenser.SetAttachmentImmediate(Mould(formID));
		return doughDispenser;
	}

	/// <summary>
	/// A mould of the dough dispenser, which gives its cakes the given form.
	/// </summary>
	public static BakingDoughDispenserAttachment Mould(int formID)
	{
		// Named after its form id and kept inactive until the form id and form type below are set.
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
	/// cakes side by side, which the player puts cakes on and the clients buy at the day's end.
	/// </summary>
	public static Component Checkout(params Cake[] cakes)
	{
		// The camera component goes on the root first; the level, process and stand components
		// follow, all resolved by name through Internal.
		Inactive("Checkout", out GameObject checkout).AddComponent(Internal("Checkout.BakingCheckoutCamera"));
		var level = new GameObject("Level");
		level.transform.SetParent(checkout.transform);
		var places = new List<SpawnPoint>();
		for (int i = 0; i < 2; i++)
		{
			var place = new GameObject("Place");
			place.transform.SetParent(level.transform);
			// The places sit at x = 0 and x = 0.3 and are each 0.25 wide, which leaves a 0.05 gap
			// between them.
			place.transform.localPosition = new Vector3(0.3f * i, 0f, 0f);
			place.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.02f, 0.25f);
			place.layer = LayerMask.NameToLayer("Clickable");
			places.Add(place.AddComponent<SpawnPoint>());
			places[i].movableDestinations = new List<MovableDestination> { MovableDestination.Any };
		}
		Component levelPlaces = level.AddComponent(Internal("Checkout.BakingCheckoutLevel"));
		Set(levelPlaces, "spawnpoints", places);
		checkout.AddComponent(Internal("Checkout.BakingCheckoutProcess"));
		var stand = (Stand)checkout.AddComponent(Internal("Checkout.BakingCheckoutStand"));
		// The list's element type is internal, so a List<T> is built for the level's runtime type
		// and filled through IList.
		var levels = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(levelPlaces.GetType()));
		levels.Add(levelPlaces);
		Set(stand, "standLevels", levels);
		stand.cameraPoint = level.transform;
		checkout.SetActive(true);
		// Cakes are placed after activation, one per place. More than two cakes would index past
		// the two places and throw.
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
		// Unity UI buttons receive pointer input only when an EventSystem exists in the scene.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Inactive("Phone", out GameObject phone).AddComponent<Canvas>();
		phone.AddComponent<CanvasGroup>();
		phone.AddComponent<GraphicRaycaster>();
		PhoneController controller = phone.AddComponent<PhoneController>();
		// The templates hang under an inactive object, so the button and row templates stay
		// inactive themselves.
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
		// Each name is a private field of the row, filled by reflection with a child of the same
		// name.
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
		// The doorstep trigger is centred on the player's current position, so the player already
		// stands inside it.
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
		// With one-second frames, the 60-frame wait covers a minute of game time for the parcel to
		// arrive; the usual 1/60 s is restored right after.
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => door.CurrentAvailableInteraction is BakingDoorParcelInteraction, 60));
		EngineLoop.FrameTime = 1f / 60f;
		// The click acts on the door's current interaction, which the wait has made the parcel
		// interaction. The box ends up as the player's active movable, and Assert.IsType returns
		// it typed.
		door.OnLeftClick();
		return Assert.IsType<Parcel.ParcelBox>(Player.Me.ActiveMovable);
	}

	/// <summary>
	/// A place on the kitchen's counter, which takes anything put down on it.
	/// </summary>
	public static SpawnPoint Counter(Vector3 position)
	{
		Inactive("Counter", out GameObject counter).AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.3f);
		counter.layer = LayerMask.NameToLayer("Clickable");
		counter.transform.position = position;
		SpawnPoint place = counter.AddComponent<SpawnPoint>();
		place.movableDestinations = new List<MovableDestination> { MovableDestination.Any };
		counter.SetActive(true);
		return place;
	}

	/// <summary>
	/// A covering dispenser of the decoration side, filled with the given shipped covering.
	/// </summary>
	public static CakeCoveringDispenser CoveringDispenser(string covering, Vector3 position)
	{
		Inactive("Covering dispenser", out GameObject dispenser).AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
		dispenser.layer = LayerMask.NameToLayer("Clickable");
		dispenser.transform.position = position;
		dispenser.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.CakeCoveringDispenser;
		CakeCoveringDispenser component = dispenser.AddComponent<CakeCoveringDispenser>();
		Set(component, "setDefaultCakeCovering", true);
		Set(component, "defaultCakeCoveringName", covering);
		Set(component, "particleSystem", dispenser.AddComponent<ParticleSystem>());
		dispenser.SetActive(true);
		return component;
	}

	/// <summary>
	/// A loose products dispenser of the decoration side, filled with the given shipped product.
	/// </summary>
	public static LooseProductsDispenser ToppingDispenser(int productID, Vector3 position)
	{
		Inactive("Topping dispenser", out GameObject dispenser).AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
		dispenser.layer = LayerMask.NameToLayer("Clickable");
		dispenser.transform.position = position;
		dispenser.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.ToppingDispenser;
		LooseProductsDispenser component = dispenser.AddComponent<LooseProductsDispenser>();
		LooseProductsDispenserVisuals visuals = dispenser.AddComponent<LooseProductsDispenserVisuals>();
		Set(visuals, "ownerDispenser", component);
		// Virtual particles and spawned products both start from the dispenser's own transform.
		Set(visuals, "virtualParticleSpawnPosition", dispenser.transform);
		Set(component, "dispenserType", LooseProductsDispenserType.DecorationSide);
		Set(component, "setDefaultProductID", true);
		Set(component, "defaultLooseProductID", productID);
		Set(component, "allowDecorationProducts", true);
		Set(component, "dispenserVisuals", visuals);
		Set(component, "productSpawnPosition", dispenser.transform);
		dispenser.SetActive(true);
		return component;
	}

	/// <summary>
	/// The deep fryer: its oil fill button and switch, which lowers its basket into the oil (a
	/// thermal area) and heats it; the basket, up and open, has two slots with their sensors. Its
	/// clicks are reported as the fryer's use.
	/// </summary>
	public static BakingDeepFryerBasket DeepFryer(Vector3 position)
	{
		Inactive("Deep fryer", out GameObject fryer).transform.position = position;
		fryer.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		// Part makes a child at a local position. A zero size adds no collider; triggers go on the
		// Default layer and solid boxes on Clickable, so only the solid ones take clicks.
		GameObject Part(string name, Transform parent, Vector3 local, Vector3 size, bool trigger = false)
		{
			var part = new GameObject(name);
			part.transform.SetParent(parent);
			part.transform.localPosition = local;
			if (size != Vector3.zero)
			{
				BoxCollider box = part.AddComponent<BoxCollider>();
				box.size = size;
				box.isTrigger = trigger;
				part.layer = LayerMask.NameToLayer(trigger ? "Default" : "Clickable");
			}
			return part;
		}
		// The switch sits at (0.35, 0.1, 0) and the fill button above it at (0.35, 0.25, 0); both
		// are 0.08 cubes.
		Switch sw = Part("Switch", fryer.transform, new Vector3(0.35f, 0.1f, 0f), new Vector3(0.08f, 0.08f, 0.08f)).AddComponent<Switch>();
		sw.type = SwitchType.VALUE;
		sw.modeCount = 1;
		sw.maxValue = 1f;
		// The heater has no spawn points or tools of its own; the basket below holds the slots.
		FrierHeater heater = fryer.AddComponent<FrierHeater>();
		heater.spawnPoints = new List<SpawnPoint>();
		heater.builtInTools = new List<Tool>();
		heater.sw = sw;
		heater.frierRenderer = fryer.GetComponent<MeshRenderer>();
		heater.lightIndicator = Part("Light", fryer.transform, Vector3.zero, Vector3.zero).AddComponent<MeshRenderer>();
		heater.lightIndicator.sharedMaterial = new Material(Shader.Find("Standard"));
		heater.Oil = Part("Oil", fryer.transform, Vector3.zero, Vector3.zero);
		heater.OilHeat = Part("Oil heat", fryer.transform, Vector3.zero, Vector3.zero);
		heater.BakingHeat = Part("Baking heat", fryer.transform, Vector3.zero, Vector3.zero);
		// The oil moves between 0.2 below the fryer's origin (empty) and the origin (full), over
		// 0.5 s along a linear curve.
		Set(heater, "oilEmptyPositionTransform", Part("Oil empty", fryer.transform, new Vector3(0f, -0.2f, 0f), Vector3.zero).transform);
		Set(heater, "oilFillPositionTransform", Part("Oil full", fryer.transform, Vector3.zero, Vector3.zero).transform);
		Set(heater, "oilFillTime", 0.5f);
		Set(heater, "fillPositionAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		heater.ProductsInOil = new List<GameObject>();
		Set(Part("Fill", fryer.transform, new Vector3(0.35f, 0.25f, 0f), new Vector3(0.08f, 0.08f, 0.08f)).AddComponent<FrierButton>(), "thisFrier", heater);
		// The oil area trigger is centred 0.3 below the origin, the same height as
		// basketBottomPosition, so a lowered basket sits inside it.
		Set(Part("Oil area", fryer.transform, new Vector3(0f, -0.3f, 0f), new Vector3(0.4f, 0.2f, 0.3f), true).AddComponent<BakingDeepFryerThermalArea>(), "ownerFrierHeater", heater);

		GameObject basket = Part("Basket", fryer.transform, Vector3.zero, new Vector3(0.4f, 0.05f, 0.3f));
		basket.AddComponent<Rigidbody>().isKinematic = true;
		basket.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.DeepFryerBasket;
		// The camera view sits 0.6 up and 0.5 behind, tilted 45° down, and serves as the basket's
		// default camera settings.
		Transform view = Part("View", fryer.transform, new Vector3(0f, 0.6f, -0.5f), Vector3.zero).transform;
		view.rotation = Quaternion.Euler(45f, 0f, 0f);
		basket.GetComponent<ContextObjectData>().DefaultCameraSettings = view;
		// DoughSlotRecord is a private nested type, so its list and its entries are created by
		// reflection, the entries through their non-public constructor.
		Type record = typeof(BakingDeepFryerBasket).GetNestedType("DoughSlotRecord", BindingFlags.NonPublic);
		var records = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(record));
		// Creates two slots at x = −0.1 and x = 0.1 on the basket. Each has a cake position, a 0.1
		// thermal sensor trigger, an input component that points back to it, and a 0.08 × 0.04 ×
		// 0.08 check trigger.
		foreach (float x in new[] { -0.1f, 0.1f })
		{
			GameObject slot = Part("Slot", basket.transform, new Vector3(x, 0.03f, 0f), Vector3.zero);
			BakingFormDoughSlot doughSlot = slot.AddComponent<BakingFormDoughSlot>();
			Set(doughSlot, "cakeSpawnPosition", Part("Cake", slot.transform, Vector3.zero, Vector3.zero).transform);
			Set(doughSlot, "thermalBakingSensor", Part("Sensor", slot.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f), true).AddComponent<BakingThermalSensor>());
			Set(doughSlot, "inputComponent", slot.AddComponent<BakingFormDoughSlotInputComponent>());
			Set(doughSlot.GetComponent<BakingFormDoughSlotInputComponent>(), "ownerSlot", doughSlot);
			GameObject check = Part("Check", slot.transform, new Vector3(0f, 0.05f, 0f), new Vector3(0.08f, 0.04f, 0.08f), true);
			BakingDeepFryerBasketSlotTrigger trigger = check.AddComponent<BakingDeepFryerBasketSlotTrigger>();
			Set(trigger, "triggerBoxCollider", check.GetComponent<BoxCollider>());
			Set(trigger, "commonParentToIgnoreCollisions", basket.transform);
			// The check trigger tests only the Ingredient and Clickable layers, every 0.1 s, and
			// ignores colliders under the basket.
			Set(trigger, "layersToCheckCollision", (LayerMask)LayerMask.GetMask("Ingredient", "Clickable"));
			Set(trigger, "triggerCheckSecondsIntervals", 0.1f);
			object entry = Activator.CreateInstance(record, true);
			Set(entry, "doughSlot", doughSlot);
			Set(entry, "doughSlotTrigger", trigger);
			records.Add(entry);
		}
		GameObject cover = Part("Cover", basket.transform, new Vector3(0f, 0.1f, 0f), Vector3.zero);
		cover.AddComponent<Rigidbody>().isKinematic = true;
		BakingDeepFryerBasketCollisionChecker checker = basket.AddComponent<BakingDeepFryerBasketCollisionChecker>();
		// A 0.01 cube trigger sits at the cover's height, and colliders under the fryer are
		// ignored.
		Set(checker, "coverMovementCollisionCheckBoxCollider", Part("Cover check", basket.transform, new Vector3(0f, 0.1f, 0f), new Vector3(0.01f, 0.01f, 0.01f), true).GetComponent<BoxCollider>());
		Set(checker, "commonParentToIgnoreCollisions", fryer.transform);
		Set(checker, "coverCloseCollidersToIgnore", new List<Collider>());
		BakingDeepFryerBasketVisuals visuals = basket.AddComponent<BakingDeepFryerBasketVisuals>();
		Set(visuals, "coverRigidbody", cover.GetComponent<Rigidbody>());
		Set(visuals, "basketTransform", basket.transform);
		Set(visuals, "collisionChecker", checker);
		Set(visuals, "coverOpenedTransformSetup", Part("Cover opened", fryer.transform, Vector3.zero, Vector3.zero).transform);
		Set(visuals, "coverClosedTransformSetup", Part("Cover closed", fryer.transform, Vector3.zero, Vector3.zero).transform);
		Set(visuals, "basketTopPosition", Part("Top", fryer.transform, Vector3.zero, Vector3.zero).transform);
		Set(visuals, "basketBottomPosition", Part("Bottom", fryer.transform, new Vector3(0f, -0.3f, 0f), Vector3.zero).transform);
		Set(visuals, "movementAnimationSeconds", 0.5f);
		// The checker gets the same opened and closed cover transforms as the visuals, read back
		// from the visuals' private fields.
		Set(checker, "coverOpenedTransformSetup", visuals.GetType().GetField("coverOpenedTransformSetup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(visuals));
		Set(checker, "coverClosedTransformSetup", visuals.GetType().GetField("coverClosedTransformSetup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(visuals));
		BakingDeepFryerBasket component = basket.AddComponent<BakingDeepFryerBasket>();
		Set(component, "visualsController", visuals);
		Set(component, "ownerFrierHeater", heater);
		Set(component, "activationSwitch", sw);
		Set(component, "doughSlotCollection", records);
		BakingDeepFryerEventsController events = fryer.AddComponent<BakingDeepFryerEventsController>();
		Set(events, "allSwitches", new List<Switch> { sw });
		Set(events, "allBaskets", new List<BakingDeepFryerBasket> { component });
		// includeInactive true is needed because the fryer is still inactive here; without it the
		// fill button would not be found.
		Set(events, "allFrierButtons", new List<FrierButton> { fryer.GetComponentInChildren<FrierButton>(true) });
		fryer.SetActive(true);
		return component;
	}

	/// <summary>
	/// The figurines drawer of the decoration side, with two slots, filled with the given shipped
	/// bundle as the kitchen's save leaves it.
	/// </summary>
	public static FigurinesDrawer FigurinesDrawer(int bundleID, Vector3 position)
	{
		Inactive("Figurines drawer", out GameObject drawer).AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.3f);
		drawer.layer = LayerMask.NameToLayer("Clickable");
		drawer.transform.position = position;
		drawer.AddComponent<Rigidbody>().isKinematic = true;
		drawer.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.DecorationSpawner;
		var slots = new List<Transform>();
		// Creates one row of two slots at x = −0.1 and x = 0.1, 0.08 above the drawer.
		foreach (float x in new[] { -0.1f, 0.1f })
		{
			var slot = new GameObject("Slot");
			slot.transform.SetParent(drawer.transform);
			slot.transform.localPosition = new Vector3(x, 0.08f, 0f);
			slots.Add(slot.transform);
		}
		var block = new GameObject("Block");
		block.transform.SetParent(drawer.transform);
		FigurinesDrawer component = drawer.AddComponent<FigurinesDrawer>();
		Set(component, "figurinesDrawerSpawnData", new FigurinesDrawerSpawnData { FigurinesDrawerColumns = new List<FigurinesDrawerRow> { new FigurinesDrawerRow { FigurinesSlots = slots } } });
		Set(component, "_playerBlockCollider", block);
		Set(component, "_doors", new List<Door>());
		drawer.SetActive(true);
		// The bundle is set only after activation.
		component.SetBundletID(bundleID);
		return component;
	}

	/// <summary>
	/// The kitchen's cake thermometer, its pointer at rest; the pointer turns up to three quarters.
	/// </summary>
	public static MovableTool CakeThermometer(Vector3 position)
	{
		Inactive("Cake thermometer", out GameObject thermometer).AddComponent<BoxCollider>().size = new Vector3(0.02f, 0.15f, 0.02f);
		thermometer.layer = LayerMask.NameToLayer("Clickable");
		thermometer.transform.position = position;
		thermometer.AddComponent<Rigidbody>();
		thermometer.AddComponent<MovablePhysics>();
		thermometer.AddComponent<MovableBackup>();
		thermometer.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.CakeThermometer;
		var pointer = new GameObject("Pointer");
		pointer.transform.SetParent(thermometer.transform);
		// The thermometer's type is internal, so it is added by name and used through MovableTool.
		var component = (MovableTool)thermometer.AddComponent(Internal("CakeThermometer"));
		Set(component, "pointerTransform", pointer.transform);
		Set(component, "maxRotation", Quaternion.Euler(0f, 0f, 270f));
		Set(component, "collidersToDeactivateWhenInCake", new Collider[0]);
		thermometer.SetActive(true);
		return component;
	}

	/// <summary>
	/// Creates a named UI child with a RectTransform under parent and returns its T. When T is
	/// RectTransform, the one just added is returned rather than a second one.
	/// </summary>
	private static T UI<T>(string name, GameObject parent) where T : Component
	{
		var child = new GameObject(name);
		child.AddComponent<RectTransform>();
		child.transform.SetParent(parent.transform);
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	/// <summary>
	/// Looks up Baking.&lt;name&gt; in the game assembly. Because throwOnError is true, a wrong
	/// name throws TypeLoadException instead of returning null.
	/// </summary>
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
		// The base batter is 800 + 400 + 400 + 400 = 2000 ml.
		var batter = new Dictionary<int, float> { { 2002, 800f }, { 2003, 400f }, { 2000, 400f }, { 2005, 400f } };
		foreach (int id in extra)
		{
			// Each extra id adds 100 ml, repeats included. BakedSponge(2006) adds product 2006 at
			// 100 ml, and BakedSponge(2002, 2002) raises product 2002 from 800 to 1000.
			batter[id] = batter.TryGetValue(id, out float milliliters) ? milliliters + 100f : 100f;
		}
		form.AddIngredients(batter);
		// Bake points for 180 degrees over the cake's preferred time are applied at once, with no
		// oven and no waiting.
		form.CurrentCake.ModifyBakePoints(180f, form.CurrentCake.BakingParameters.PreferredSecondsTime);
		return form.PickCurrentCake();
	}

	/// <summary>
	/// Scene builder for "BakingKitchen". It creates the objects that the kitchen's systems look
	/// for, ending with the player, whose eyes carry the main camera made first.
	/// </summary>
	private static void Build(Scene scene)
	{
		new GameObject("Context").AddComponent<ContextStrategyController>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		// Tagged MainCamera so that Camera.main finds it.
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		new GameObject("KitchenSceneSetter").AddComponent<KitchenSceneSetter>().mainCam = camera;
		// Stays inactive until its post-processing, UI and overlay cameras are set.
		Inactive("FpsCamera", out GameObject fps).AddComponent<FpsCamera>().normalCamera = camera;
		fps.GetComponent<FpsCamera>().PostProcessSettings = fps.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		fps.GetComponent<FpsCamera>().PostProcessSettings.profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		fps.GetComponent<FpsCamera>().uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		fps.GetComponent<FpsCamera>().overlayEffectsCamera = new GameObject("OverlayCamera").AddComponent<Camera>();
		fps.GetComponent<FpsCamera>().overlayEffectsCamera.gameObject.AddComponent<UnityStandardAssets.CinematicEffects.DepthOfField>();
		fps.SetActive(true);
		new GameObject("Achievements").AddComponent<AchievementsManager>();
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("RepairCompanies").AddComponent<RepairCompanyList>();
		new GameObject("Repair").AddComponent<RepairMode>();
		new GameObject("Products").AddComponent<BakingProductsManager>();
		new GameObject("Statistics").AddComponent<BakingStatisticCounter>();
		new GameObject("Recipes").AddComponent<RecipesManager>();
		new GameObject("Events").AddComponent<EventsManager>();
		// The tutorial's scene flow walks through no steps here.
		Inactive("Tutorial", out GameObject flow).AddComponent<BakingSceneTutorialFlow>();
		Set(flow.GetComponent<BakingSceneTutorialFlow>(), "flowSteps", new List<BaseBakingSceneTutorialFlowStep>());
		Set(flow.GetComponent<BakingSceneTutorialFlow>(), "flowGameObject", new GameObject("Flow"));
		flow.SetActive(true);
		new GameObject("Actions").AddComponent<ActionsManager>();
		new GameObject("Outlines").AddComponent<CustomOutlineManager>();
		new GameObject("PhotoMode").AddComponent<PhotoModeEffects>();
		var gui = new GameObject("gui kitchen").AddComponent<CS.GUI.GUIKitchen>();
		// The kitchen GUI is disabled before its windows are assigned below.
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
		// Each name is a private field of GUIHoverWindow; its declared type, found by reflection,
		// decides which panel is created.
		foreach (string panel in new[] { "bakingCakeHover", "bakingProductHover", "cakeCoveringDispenserWindow", "cakeCoveringToolWindow", "looseProductsDispenserHover", "figurineHover", "bakingContainerHover", "tasteWindow", "doughDispenserWindow", "bakingDoughHover", "cookiesFormHover" })
		{
			Set(gui.hoverWindow, panel, Panel(typeof(GUIHoverWindow).GetField(panel, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, panel, hover.transform));
		}
		Set(gui.hoverWindow, "toolWindow", Panel(typeof(Baking.GUI.Hovers.ToolHover), "Tool", hover.transform));
		hover.SetActive(true);
		new GameObject("Physics").AddComponent<PhysicManager>();
		// The day summary with one screen (its figures are not built here) and its back and forward buttons.
		Component summary = Panel(typeof(Baking.GUI.DaySummary.BakingDaySummaryView), "Day summary", gui.transform);
		Set(summary, "windowsInAppearingOrder", new List<ConditionalAppearanceWindow> { UI<ConditionalAppearanceWindow>("Screen", summary.gameObject) });
		foreach (string button in new[] { "backBtn", "forwardBtn" })
		{
			// Each button gets an auto-localized text child as its target text and is stored in
			// the summary's field of the same name, which EndDay later reads by reflection.
			TMPButton part = UI<TMPButton>(button, summary.gameObject);
			Set(part, "targetText", UI<AutoLocalizedTextMeshProUGUI>("Text", part.gameObject));
			Set(summary, button, part);
		}
		TutorialViews(gui);
		// The pouring monitor is a plain widget, without the field filling that Panel adds.
		gui.pouring = (GUIPouringMonitor)CareerScene.Widget(typeof(GUIPouringMonitor), "Pouring", gui.transform);

		Inactive("Skills", out GameObject skills).AddComponent<BakingSkillSystem>();
		skills.AddComponent<QuickSteps>();
		// The perk list is read from the object after these three components are added, so it
		// holds those that are BasicPerk components.
		skills.AddComponent<UnbreakablePlates>().ID = 2301;
		skills.AddComponent<UnbreakableBottles>().ID = 2302;
		Set(skills.GetComponent<BakingSkillSystem>(), "perks", new List<BasicPerk>(skills.GetComponents<BasicPerk>()));
		skills.SetActive(true);

		// The player is built inactive with a CharacterController, tagged Player and put on the
		// Player layer, and is activated only after its Player component is complete.
		Inactive("Player", out GameObject player).AddComponent<CharacterController>();
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		var hand = new GameObject("Hand");
		var eyes = new GameObject("Eyes");
		eyes.transform.SetParent(player.transform);
		hand.transform.SetParent(player.transform);
		// The player stands on the floor and looks from his eyes, with his hand before him.
		eyes.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		hand.transform.localPosition = new Vector3(0f, 1.3f, 0.4f);
		// worldPositionStays false places the camera at the eyes, 1.6 above the player's origin.
		camera.transform.SetParent(eyes.transform, false);
		Player stand = player.AddComponent<Player>();
		stand.spawnPoints = new List<SpawnPoint> { hand.AddComponent<PlayerHandSpawnPoint>() };
		stand.m_MouseLook = new MouseLook();
		// The stand height is taken from the eyes, 1.6.
		stand.normalStandHeight = eyes.transform.localPosition.y;
		Set(stand, "cameraPoint", eyes.transform);
		// The default position is a new object at the world origin.
		stand.playerDefaultPosition = new GameObject("Door").transform;
		stand.rightHand = hand.transform;
		player.SetActive(true);
	}

	/// <summary>
	/// The baking tutorial's views: the hint (offered, then shown with its description; its
	/// animations end in the states they play), the intro (a screen, a slide show of two slides,
	/// a screen) and the tutorials window; and the trackers that offer the shipped hints.
	/// </summary>
	private static void TutorialViews(CS.GUI.GUIKitchen gui)
	{
		var tutorials = (UIBakingTutorials)Panel(typeof(UIBakingTutorials), "Tutorials", gui.transform);
		Set(new GameObject("BakingUI").AddComponent<BakingUI>(), "bakingTutorials", tutorials);
		UIBakingTutorialNormalView hint = tutorials.TutorialView;
		Set(hint, "viewAnimator", hint.gameObject.AddComponent<Animator>());
		foreach (string animation in new[] { "showTutorialAvailableAnimation", "showTutorialFromAvailableAnimation", "hideTutorialAvailableAnimation", "showTutorialImmediateAnimation", "hideTutorialAnimation" })
		{
			// Each animation field holds a pair type created through its non-public constructor,
			// and both its key and value are set to the field's own name.
			object pair = Activator.CreateInstance(typeof(UIBakingTutorialNormalView).GetField(animation, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true);
			Set(pair, "key", animation);
			Set(pair, "value", animation);
			Set(hint, animation, pair);
		}
		Set(hint, "tutorialAvailableMessageUpKey", "DLC_CC_tutorial_available");
		Set(hint, "tutorialAvailableMessageUpFormat", "{0}");
		Set(hint, "tutorialAvailableMessageBottomFormat", "{0}");
		hint.gameObject.SetActive(false);
		var intro = PizzaWorld.Get<UIBakingTutorialInitialView>(tutorials, "tutorialInitialView");
		Set(intro, "hintLabelsToUpdateWithSprites", new List<AutoLocalizedTextMeshProUGUI>());
		var slides = PizzaWorld.Get<GUISlideShow>(intro, "introductionSlideShow");
		Set(slides, "slides", new List<GameObject> { UI<RectTransform>("Slide", slides.gameObject).gameObject, UI<RectTransform>("Slide", slides.gameObject).gameObject });
		Set(slides, "pageCounter", null);
		foreach (GameObject part in new[] { slides.gameObject, PizzaWorld.Get<GameObject>(intro, "beforeSlideShowScreen"), PizzaWorld.Get<GameObject>(intro, "afterSlideShowScreen") })
		{
			part.SetActive(false);
		}
		gui.bakingTutorialsWindow = (GUIBakingTutorialsWindow)Panel(typeof(GUIBakingTutorialsWindow), "Tutorials window", gui.transform);
		gui.bakingTutorialsWindow.gameObject.SetActive(false);

		// The trackers stay inactive until every trigger field is filled.
		Inactive("Tutorial trackers", out GameObject trackers);
		// Hint reuses the tracker component if it is already present. It gives each named trigger
		// field its own trigger data, pointing at the shipped tutorial with that name.
		void Hint(Type tracker, string tutorial, params string[] triggers)
		{
			Component component = trackers.GetComponent(tracker) ?? trackers.AddComponent(tracker);
			foreach (string trigger in triggers)
			{
				var data = new BakingTutorialTriggerData();
				Set(data, "tutorialConfigurationData", Game.Configurations.Baking.Tutorial.FindTutorialData(tutorial));
				Set(component, trigger, data);
			}
		}
		Hint(typeof(KneadingMachineBakingTutorialTracker), "kneading", "firstTimeTurnOnKneadingMachineWithoutAttachmentTrigger", "kneadingMachineToolBrokenTrigger");
		Hint(typeof(BakingFormsTutorialTracker), "forms", "formingDoughOrBatterTrigger", "bakingFormsAndTimesTrigger");
		Hint(typeof(BakingOthersTutorialTracker), "oven", "ovenUsageTrigger");
		Hint(typeof(BakingFryingToolsTutorialTracker), "deep_fryer", "deepFryerUsageTrigger");
		Hint(typeof(DispensersBakingTutorialTracker), "dispensers", "setupLooseProductsDispenserTrigger", "setupToppingDustingDispenserTrigger", "setupCoveringDispenserTrigger", "cakeCoveringDispenserCustomizableTrigger", "setupFigurineDispenserTrigger", "setupProductSpawnerTrigger");
		Hint(typeof(BakingDecorationTutorialTracker), "decorating", "cakeStackedTrigger", "firstTimeHoldSpatulaWithCoveringTrigger", "enteredToppingContextTrigger", "enteredTracingContextTrigger", "enteredDecorationItemContextTrigger", "lastDecorationStepPerformedWithItemPlacedTrigger", "cakeComplexityIncreasedTutorialTrigger");
		Hint(typeof(BakingSpecialOrdersTutorialTracker), "special_orders", "firstSpecialOrderAppearedTrigger", "firstTimeOpenedSpecialOrdersTrigger", "firstTimeOpeneSpecialOrdersDetailsTrigger", "checkoutFirstSpecialOrderTrigger");
		trackers.SetActive(true);
	}

	/// <summary>
	/// A GUI panel as its prefab gives it (see CareerScene.Widget), with the parts of its plain
	/// serialized fields too: their templates and parts are children, their assets blank.
	/// </summary>
	private static Component Panel(Type type, string name, Transform parent, int depth = 3)
	{
		// Every MonoBehaviour of the widget, inactive ones included, is filled one level
		// shallower. With the default depth 3, parts are filled at 2, nested panels there at 1,
		// and theirs at 0, where no components, lists or nested objects are made.
		Component panel = CareerScene.Widget(type, name, parent);
		foreach (MonoBehaviour part in panel.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Parts(part, part.transform, depth - 1);
		}
		return panel;
	}

	/// <summary>
	/// Fills the unset serialized fields of owner and returns owner, so that a boxed struct filled
	/// here can be written back by the caller.
	/// </summary>
	private static object Parts(object owner, Transform parent, int depth)
	{
		// Walks owner's type and its base types while they belong to the game assembly;
		// DeclaredOnly reads each level's fields once.
		for (Type t = owner.GetType(); t != null && t.Assembly == typeof(BakingService).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = field.FieldType;
				object value = field.GetValue(owner);
				// Only the fields Unity would serialize are filled: public ones and those marked
				// [SerializeField].
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
				{
					continue;
				}
				if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && value == null)
				{
					// A null ScriptableObject field of a concrete type gets a new blank instance,
					// at any depth.
					field.SetValue(owner, ScriptableObject.CreateInstance(type));
				}
				else if (type == typeof(TMPro.TMP_Text) && value == null)
				{
					// A null TMP_Text field gets a TextMeshProUGUI child named after the field.
					field.SetValue(owner, Panel(typeof(TMPro.TextMeshProUGUI), field.Name, parent, depth));
				}
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && value == null && !(owner is Component) && depth > 0)
				{
					// Component fields are filled only inside plain serializable objects, never on
					// components themselves, and only while depth is above zero.
					field.SetValue(owner, Panel(type, field.Name, parent, depth));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Component).IsAssignableFrom(type.GetGenericArguments()[0]) && (value == null || ((System.Collections.IList)value).Count == 0) && depth > 0)
				{
					// A null or empty list of components gets three panels, each named after the
					// field.
					var parts = (System.Collections.IList)Activator.CreateInstance(type);
					for (int i = 0; i < 3; i++)
					{
						parts.Add(Panel(type.GetGenericArguments()[0], field.Name, parent, depth));
					}
					field.SetValue(owner, parts);
				}
				else if (type.IsDefined(typeof(SerializableAttribute)) && type.Assembly == typeof(BakingService).Assembly && !type.IsEnum && depth > 0)
				{
					// Serializable classes and structs of the game assembly are filled in place,
					// or created first when null; this recursion keeps the same depth.
					field.SetValue(owner, Parts(value ?? Activator.CreateInstance(type), parent, depth));
				}
			}
		}
		return owner;
	}

	/// <summary>
	/// Creates an inactive object and returns it both directly and through out, so a call can chain
	/// AddComponent and still keep the object for later setup.
	/// </summary>
	private static GameObject Inactive(string name, out GameObject gameObject)
	{
		gameObject = new GameObject(name);
		gameObject.SetActive(false);
		return gameObject;
	}

	/// <summary>
	/// All fixture wiring by field name goes through CareerScene.Set; the method is internal so
	/// other test helpers can share it.
	/// </summary>
	internal static void Set(object target, string name, object value)
	{
		CareerScene.Set(target, name, value);
	}
}
