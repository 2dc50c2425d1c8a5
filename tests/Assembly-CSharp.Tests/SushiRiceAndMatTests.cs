using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sushi;
using UnityEngine;
using Xunit;

using Object = UnityEngine.Object;

[Collection("Engine")]
public class SushiRiceAndMatTests : IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	internal static GameObject Inactive(string name, Vector3 position)
	{
		var gameObject = new GameObject(name);
		gameObject.SetActive(false);
		gameObject.transform.position = position;
		return gameObject;
	}

	internal static T Child<T>(GameObject parent, string name, Vector3 localPosition) where T : Component
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = localPosition;
		return typeof(T) == typeof(Transform) ? (T)(Component)child.transform : child.AddComponent<T>();
	}

	// A bowl as the kitchen scene holds it, built as the shipped plate: a spawn point and a contents trigger.
	internal static T Bowl<T>(GameObject bowl, ContextObjectsTypes type) where T : Container
	{
		BoxCollider body = Child<BoxCollider>(bowl, "Body", Vector3.zero);
		body.size = new Vector3(0.3f, 0.05f, 0.3f);
		body.gameObject.AddComponent<MovableBackup>();
		bowl.AddComponent<Rigidbody>().isKinematic = true;
		SpawnPoint spawnPoint = Child<SpawnPoint>(bowl, "SpawnPoint", Vector3.zero);
		BoxCollider contents = Child<BoxCollider>(bowl, "Contents", new Vector3(0f, 0.05f, 0f));
		contents.isTrigger = true;
		contents.size = new Vector3(0.28f, 0.1f, 0.28f);
		contents.gameObject.AddComponent<ContainsTrigger>();
		T container = bowl.AddComponent<T>();
		container.normalBody = body.gameObject;
		SushiKitchen.Set(container, "spawnPoints", new List<SpawnPoint> { spawnPoint });
		SushiKitchen.Set(container, "fluidsMaxVolume", 2000f);
		bowl.AddComponent<ContextObjectData>().Type = type;
		return container;
	}

	// The fluid's surface of a pot or bowl that water or vinegar is poured in, built as the shipped frying pan's oil.
	internal static void Surface(Container container)
	{
		BoxCollider surface = Child<BoxCollider>(container.gameObject, "Water", new Vector3(0f, 0.01f, 0f));
		surface.isTrigger = true;
		surface.size = new Vector3(0.26f, 0.01f, 0.26f);
		container.water = surface.gameObject.AddComponent<WaterSurface>();
		container.water.surfaceRenderer = surface.gameObject.AddComponent<MeshRenderer>();
		container.water.surfaceRenderer.sharedMaterial = new Material((Shader)null);
		container.water.wallsRenderer = container.water.surfaceRenderer;
		container.water.leakPoints = new List<WaterSurfaceLeakPoint>();
	}

	// What the sushi kitchen scene holds beside the stands: outlines, hints, physics, the panel of control hints and the
	// kitchen GUI's windows and pouring monitor.
	internal static void KitchenAids()
	{
		new GameObject("CustomOutlineManager").AddComponent<CustomOutlineManager>();
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("RepairCompanies").AddComponent<RepairCompanyList>();
		new GameObject("RepairMode").AddComponent<RepairMode>();
		new GameObject("Physics").AddComponent<PhysicManager>();
		// The kitchen GUI's canvas, with the pouring monitor that a landing drop reports to.
		CS.GUI.GUIKitchen.Me.gameObject.AddComponent<RectTransform>();
		CS.GUI.GUIKitchen.Me.pouring = (CS.GUI.GUIPouringMonitor)CareerScene.Widget(typeof(CS.GUI.GUIPouringMonitor), "Pouring", CS.GUI.GUIKitchen.Me.transform);
		var hints = new GameObject("Tutorial", typeof(RectTransform));
		hints.SetActive(false);
		CS.GUI.GUITutorial tutorial = hints.AddComponent<CS.GUI.GUITutorial>();
		var hintTemplate = new GameObject("Hint", typeof(RectTransform));
		hintTemplate.SetActive(false);
		CS.GUI.GUIInputTutorial hint = hintTemplate.AddComponent<CS.GUI.GUIInputTutorial>();
		SushiKitchen.Set(hint, "otherIcons", new List<UnityEngine.UI.Image>());
		SushiKitchen.Set(hint, "otherCustomIcons", new List<UnityEngine.UI.Image>());
		SushiKitchen.Set(hint, "otherLabels", new List<UnityEngine.UI.Text>());
		SushiKitchen.Set(tutorial, "inputTutorialPrefab", hint);
		SushiKitchen.Set(tutorial, "gridObject", Child<RectTransform>(hints, "Grid", Vector3.zero).gameObject);
		hints.SetActive(true);
		CS.GUI.GUIKitchen.Me.tutorial = tutorial;
		CS.GUI.GUIKitchen.Me.photoMode = Child<CS.GUI.GUIPhotoModeBase>(CS.GUI.GUIKitchen.Me.gameObject, "PhotoMode", Vector3.zero);
		// The hover window with its sushi panels, and the crosshair.
		var hover = new GameObject("HoverWindow", typeof(RectTransform));
		hover.SetActive(false);
		hover.transform.SetParent(CS.GUI.GUIKitchen.Me.transform);
		CS.GUI.GUIKitchen.Me.hoverWindow = hover.AddComponent<CS.GUI.GUIHoverWindow>();
		foreach (FieldInfo panel in typeof(CS.GUI.GUIHoverWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(x => x.FieldType.Namespace == "Sushi.GUI.Hovers" || x.Name == "toolWindow"))
		{
			Component widget = CareerScene.Widget(panel.FieldType.IsAbstract ? typeof(CS.GUI.GUIHoverTool) : panel.FieldType, panel.Name, hover.transform);
			widget.gameObject.SetActive(false);
			// The rows that a panel fills are set up as it shows them.
			foreach (Sushi.GUI.Hovers.GUISushiHoverListElementBase row in widget.GetComponentsInChildren<Sushi.GUI.Hovers.GUISushiHoverListElementBase>(true))
			{
				row.gameObject.SetActive(false);
			}
			panel.SetValue(CS.GUI.GUIKitchen.Me.hoverWindow, widget);
		}
		// The nigiri stand's panel has a row for the stand's one slot.
		Component nigiriRow = CareerScene.Widget(typeof(Sushi.GUI.Hovers.GUISushiNigiriStationHoverElement), "Row", hover.transform);
		SushiKitchen.Set(SpecialModeScene.Get<object>(CS.GUI.GUIKitchen.Me.hoverWindow, "nigiriStationHover"), "listElements", new List<Sushi.GUI.Hovers.GUISushiNigiriStationHoverElement> { (Sushi.GUI.Hovers.GUISushiNigiriStationHoverElement)nigiriRow });
		// The nigiri's panel has a row for its topping.
		Component toppingRow = CareerScene.Widget(typeof(Sushi.GUI.Hovers.GUISushiContainerHoverListElement), "Topping", hover.transform);
		toppingRow.gameObject.SetActive(false);
		SushiKitchen.Set(SpecialModeScene.Get<object>(CS.GUI.GUIKitchen.Me.hoverWindow, "nigiriHover"), "listElements", new List<Sushi.GUI.Hovers.GUISushiContainerHoverListElement> { (Sushi.GUI.Hovers.GUISushiContainerHoverListElement)toppingRow });
		// The roll's panel has a row for its filling.
		Component fillingRow = CareerScene.Widget(typeof(Sushi.GUI.Hovers.GUISushiContainerHoverListElement), "Filling", hover.transform);
		fillingRow.gameObject.SetActive(false);
		SushiKitchen.Set(SpecialModeScene.Get<object>(CS.GUI.GUIKitchen.Me.hoverWindow, "makiRollHover"), "listElements", new List<Sushi.GUI.Hovers.GUISushiContainerHoverListElement> { (Sushi.GUI.Hovers.GUISushiContainerHoverListElement)fillingRow });
		foreach (Sushi.GUI.Hovers.GUISushiMakiStationHoverRiceAndNoriSection section in hover.GetComponentsInChildren<Sushi.GUI.Hovers.GUISushiMakiStationHoverRiceAndNoriSection>(true))
		{
			SushiKitchen.Set(section, "defaultRiceIdForIcon", Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId);
		}
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.hoverWindow, "canvasRect", hover.GetComponent<RectTransform>());
		hover.SetActive(true);
		CS.GUI.GUIKitchen.Me.crosshairHider = CS.GUI.GUIKitchen.Me.gameObject.AddComponent<CS.GUI.GUICrosshairHider>();
		// The cursor that the player moves over a stand, on the kitchen GUI's canvas, which covers the screen; the
		// cursor's place is measured from the canvas's top left corner.
		CS.GUI.GUIKitchen.Me.gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		var scaler = CS.GUI.GUIKitchen.Me.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
		scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = new Vector2(1920f, 1080f);
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me, "scaler", scaler);
		var cursor = new GameObject("VirtualCursor", typeof(RectTransform));
		cursor.SetActive(false);
		cursor.transform.SetParent(CS.GUI.GUIKitchen.Me.transform, false);
		((RectTransform)cursor.transform).anchorMin = ((RectTransform)cursor.transform).anchorMax = new Vector2(0f, 1f);
		var virtualCursor = cursor.AddComponent<CS.GUI.WorldSpaceVirtualCursor>();
		virtualCursor.screenSpace = true;
		SushiKitchen.Set(virtualCursor, "cursorImageTransform", new GameObject("CursorImage").transform);
		cursor.SetActive(true);
		// The phone (no apps needed here), which stays shut while the player works at a stand, unless the kitchen has its own.
		if (Baking.GUI.PhoneUI.PhoneController.Me != null)
		{
			return;
		}
		var phone = new GameObject("Phone", typeof(RectTransform));
		phone.SetActive(false);
		phone.AddComponent<Canvas>();
		phone.AddComponent<CanvasGroup>();
		Baking.GUI.PhoneUI.PhoneController phoneController = phone.AddComponent<Baking.GUI.PhoneUI.PhoneController>();
		SushiKitchen.Set(phoneController, "apps", new List<Baking.GUI.PhoneUI.MobileApp>());
		SushiKitchen.Set(phoneController, "allAppButtons", new List<Baking.GUI.PhoneUI.MobileAppButton>());
		SushiKitchen.Set(phoneController, "arrowFillMask", Child<UnityEngine.UI.Image>(phone, "ArrowFill", Vector3.zero));
		SushiKitchen.Set(phoneController, "phoneAnimator", phone.AddComponent<Animator>());
		phone.SetActive(true);
	}

	// What is moved takes no click for a moment.
	internal static void Wait(float seconds)
	{
		float start = Time.time;
		Assert.True(EngineLoop.StepUntil(() => Time.time > start + seconds, 600));
	}

	// An entry of a private serialized list, as the scene holds it.
	internal static object Entry(Type owner, string typeName, params (string name, object value)[] fields)
	{
		object entry = Activator.CreateInstance(owner.GetNestedType(typeName, BindingFlags.NonPublic | BindingFlags.Public), true);
		foreach ((string name, object value) in fields)
		{
			FieldInfo field = entry.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(entry, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : value);
		}
		return entry;
	}

	internal static IList Entries(Type owner, string typeName, params object[] entries)
	{
		var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(owner.GetNestedType(typeName, BindingFlags.NonPublic | BindingFlags.Public)));
		foreach (object entry in entries)
		{
			list.Add(entry);
		}
		return list;
	}

	private static T Interaction<T>(GameObject mat, RollingMat rollingMat) where T : RollingMatInteraction
	{
		T interaction = mat.AddComponent<T>();
		SushiKitchen.Set(interaction, "rollingMat", rollingMat);
		return interaction;
	}

	// The rolling mat of the kitchen: the nori's place with its rice surface and one row for fillings, the
	// rice spreading tool, the roll's animator and the spot where the rolled maki lies.
	internal static RollingMat Mat(Vector3 position)
	{
		GameObject mat = Inactive("RollingMat", position);
		mat.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.02f, 0.4f);
		mat.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.RollingMat;
		RollingMat rollingMat = mat.AddComponent<RollingMat>();

		GameObject contentObject = Child<Transform>(mat, "Content", Vector3.zero).gameObject;
		RollingMatContent content = contentObject.AddComponent<RollingMatContent>();
		GameObject noriRoot = Child<Transform>(contentObject, "Nori", Vector3.zero).gameObject;
		noriRoot.SetActive(false);
		NoriRiceHolder holder = Child<NoriRiceHolder>(contentObject, "Rice", Vector3.zero);
		NoriRiceSurface surface = Child<NoriRiceSurface>(holder.gameObject, "Surface", Vector3.zero);
		SushiKitchen.Set(holder, "riceSurface", surface);
		NoriRiceSurfaceBrush brush = Child<NoriRiceSurfaceBrush>(surface.gameObject, "Brush", Vector3.zero);
		SushiKitchen.Set(brush, "brushMaterial", new Material((Shader)null));
		SushiKitchen.Set(brush, "size", new Vector2(0.05f, 0.05f));
		SushiKitchen.Set(surface, "riceBlobPaintBrush", brush);
		SushiKitchen.Set(surface, "heightmapRTResolution", 16);
		var spots = new List<NoriRiceSurface.RiceBlobVisualSetup>();
		for (int i = 0; i < 4; i++)
		{
			Transform spot = Child<Transform>(surface.gameObject, "Spot" + i, new Vector3(-0.06f + 0.04f * i, 0f, 0f));
			spots.Add((NoriRiceSurface.RiceBlobVisualSetup)Entry(typeof(NoriRiceSurface), "RiceBlobVisualSetup", ("brushTransformSetup", spot), ("spotClickable", spot.gameObject.AddComponent<Clickable>())));
		}
		SushiKitchen.Set(surface, "riceBlobVisualSetups", spots);
		SkinnedMeshRenderer riceRenderer = Child<SkinnedMeshRenderer>(surface.gameObject, "RiceMesh", Vector3.zero);
		riceRenderer.sharedMesh = new Mesh();
		riceRenderer.sharedMaterial = new Material((Shader)null);
		SushiKitchen.Set(surface, "riceSkinnedMeshRenderer", riceRenderer);
		SushiKitchen.Set(surface, "activeAreaRect", new Rect(-0.08f, -0.08f, 0.16f, 0.16f));
		SushiKitchen.Set(surface, "propertiesCheckerConfigData", Entry(typeof(NoriRiceSurface), "PropertiesCheckerConfigData",
			("countSetPixelsCS", new ComputeShader { name = "CountSetPixels" }), ("surfaceMaskTexture", new Texture2D(16, 16)),
			("maskTextureMask", new Vector4(1f, 0f, 0f, 0f)), ("heightmapRTMask", new Vector4(1f, 0f, 0f, 0f))));

		RollingMatProductSlot slot = Child<RollingMatProductSlot>(contentObject, "Row", new Vector3(0f, 0.02f, 0f));
		SushiKitchen.Set(slot, "productPlacementCollection", new List<SpawnPoint> { Child<SpawnPoint>(slot.gameObject, "Place", Vector3.zero) });
		RollingMatContentAnimator rollAnimator = Child<RollingMatContentAnimator>(contentObject, "Roll", Vector3.zero);
		SushiKitchen.Set(rollAnimator, "rollingMatContent", content);
		SushiKitchen.Set(rollAnimator, "productSlotsAnimationParents", new List<Transform> { rollAnimator.transform });
		SushiKitchen.Set(rollAnimator, "makiParentDataCollection", Entries(typeof(RollingMatContentAnimator), "MakiParentData",
			Entry(typeof(RollingMatContentAnimator), "MakiParentData", ("slotCount", 1), ("parent", rollAnimator.transform))));
		SushiKitchen.Set(rollAnimator, "animator", rollAnimator.gameObject.AddComponent<Animator>());
		SushiKitchen.Set(rollAnimator, "animationName", "RollMaki");
		SushiKitchen.Set(rollAnimator, "contentSwapTime", 0.5f);
		SushiKitchen.Set(rollAnimator, "animationDuration", 1f);
		SushiKitchen.Set(content, "sceneUniqueId", "RollingMatContent");
		SushiKitchen.Set(content, "noriTargetSpawnPoint", Child<SpawnPoint>(contentObject, "NoriTarget", Vector3.zero));
		SushiKitchen.Set(content, "noriRoot", noriRoot);
		SushiKitchen.Set(content, "riceHolder", holder);
		SushiKitchen.Set(content, "rollAnimator", rollAnimator);
		SushiKitchen.Set(content, "productSlots", new List<RollingMatProductSlot> { slot });

		NoriRiceSpreadingTool tool = Child<NoriRiceSpreadingTool>(mat, "SpreadingTool", new Vector3(0.25f, 0.05f, 0f));
		tool.gameObject.layer = LayerMask.NameToLayer("IngredientArea");
		tool.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.2f);
		NoriRiceSurfaceStampTool stamp = Child<NoriRiceSurfaceStampTool>(tool.gameObject, "Stamp", Vector3.zero);
		foreach (string material in new[] { "copyStampMaterial", "cutStampMaterial", "pasteStampMaterial" })
		{
			SushiKitchen.Set(stamp, material, new Material((Shader)null));
		}
		SushiKitchen.Set(tool, "stampTool", stamp);
		SushiKitchen.Set(tool, "rotatingTransform", stamp.transform);
		SushiKitchen.Set(tool, "stampRTSize", 16);

		SushiProductPlacementHologram hologram = Child<SushiProductPlacementHologram>(mat, "Hologram", Vector3.zero);
		SushiKitchen.Set(hologram, "meshFilter", hologram.gameObject.AddComponent<MeshFilter>());
		RollingMatProductsProvider provider = Child<RollingMatProductsProvider>(mat, "Products", Vector3.zero);
		SushiKitchen.Set(provider, "checkingAreaBounds", new Bounds(Vector3.zero, new Vector3(1f, 0.5f, 1f)));
		SushiKitchen.Set(provider, "checkingLayers", (LayerMask)LayerMask.GetMask("Ingredient"));
		var interactions = mat.AddComponent<StandInteractionsSystem>();
		PlaceProductOnNoriInteraction placeProduct = Interaction<PlaceProductOnNoriInteraction>(mat, rollingMat);
		SushiKitchen.Set(placeProduct, "placementHologram", hologram);
		SpreadRiceOnNoriInteraction spread = Interaction<SpreadRiceOnNoriInteraction>(mat, rollingMat);
		SushiKitchen.Set(spread, "toolInitialMoveTime", 0.2f);
		SushiKitchen.Set(spread, "toolLiftedOffset", 0.05f);
		SushiKitchen.Set(spread, "toolLoweredOffset", 0.01f);
		Type system = typeof(StandInteractionsSystem);
		SushiKitchen.Set(interactions, "interactions", Entries(system, "InteractionData",
			Entry(system, "InteractionData", ("interaction", Interaction<PlaceRiceBlobOnNoriInteraction>(mat, rollingMat)), ("inputHint", "DLC_Sushi_makiPlaceRiceBlob"), ("inputAction", 1)),
			Entry(system, "InteractionData", ("interaction", spread), ("inputHint", "DLC_Sushi_spreadRice"), ("inputAction", 1)),
			Entry(system, "InteractionData", ("interaction", placeProduct), ("inputHint", "sushi_add_ingredient"), ("inputAction", 1)),
			Entry(system, "InteractionData", ("interaction", Interaction<RollMakiInteraction>(mat, rollingMat)), ("inputHint", "DLC_Sushi_rollMaki"), ("inputAction", 3)),
			Entry(system, "InteractionData", ("interaction", Interaction<ExitRollingMatDecorationInteraction>(mat, rollingMat)), ("inputHint", "pizza_exit_decorate"), ("inputAction", 2))));
		RollingMatRunningLogic runningLogic = mat.AddComponent<RollingMatRunningLogic>();
		SushiKitchen.Set(runningLogic, "interactionsSystem", interactions);

		SushiKitchen.Set(rollingMat, "rollingMatContents", new List<RollingMatContent> { content });
		SushiKitchen.Set(rollingMat, "noriSpreadingToolDefaultSetup", Child<Transform>(mat, "ToolRest", new Vector3(0.25f, 0.05f, 0f)));
		SushiKitchen.Set(rollingMat, "cameraMovePoint", Child<Transform>(mat, "CameraMovePoint", new Vector3(0f, 0.5f, -0.3f)));
		// The player looks down at the mat from in front of it.
		Transform cameraPoint = Child<Transform>(mat, "CameraPoint", new Vector3(0f, 0.5f, -0.3f));
		cameraPoint.rotation = Quaternion.LookRotation(new Vector3(0f, -0.5f, 0.3f));
		SushiKitchen.Set(rollingMat, "cameraPoint", cameraPoint);
		// To cut a roll the player looks down at it from before the mat, the knife held over it.
		Transform cutCameraPoint = Child<Transform>(mat, "CutCameraPoint", new Vector3(-0.17f, 0.8f, -0.32f));
		cutCameraPoint.rotation = Quaternion.Euler(30f, 0f, 0f);
		mat.GetComponent<ContextObjectData>().DefaultCameraSettings = cutCameraPoint;
		MakiStandSpawnPoint makiSpot = Child<MakiStandSpawnPoint>(mat, "MakiSpot", new Vector3(0f, 0.02f, 0.15f));
		SushiKitchen.Set(makiSpot, "mat", rollingMat);
		SushiKitchen.Set(makiSpot, "width", 0.3f);
		SushiKitchen.Set(rollingMat, "spawnPoint", makiSpot);
		SushiKitchen.Set(rollingMat, "placementHologram", hologram);
		SushiKitchen.Set(rollingMat, "productsProvider", provider);
		SushiKitchen.Set(rollingMat, "runningLogic", runningLogic);
		SushiKitchen.Set(rollingMat, "riceSpreadingTool", tool);
		mat.SetActive(true);
		return rollingMat;
	}

	// What the player's input gives in one frame.
	internal static void Press(KeyCode key, Action duringPress = null)
	{
		Hold(key, true);
		EngineLoop.Step();
		duringPress?.Invoke();
		Hold(key, false);
		EngineLoop.Step();
	}

	internal static void Hold(KeyCode key, bool down)
	{
		if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
		{
			Input.SetMouseButton(key - KeyCode.Mouse0, down);
		}
		else
		{
			Input.SetKey(key, down);
		}
	}

	// The player moves the mouse until the stand's cursor is over what is pointed at on the screen, and clicks.
	internal static void PointAndClick(SushiStandVirtualCursorController stand, Clickable pointedAt)
	{
		Vector3 point = pointedAt.GetComponentsInChildren<Collider>().First(c => !c.isTrigger).bounds.center;
		for (int i = 0; i < 10 && stand.CurrentHoveredClickable != pointedAt; i++)
		{
			Vector2 move = (Vector2)Camera.main.WorldToScreenPoint(point) - CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor.GetPositionOnScreen();
			Input.SetAxis("Mouse X", move.x);
			Input.SetAxis("Mouse Y", move.y);
			EngineLoop.Step();
			Input.SetAxis("Mouse X", 0f);
			Input.SetAxis("Mouse Y", 0f);
			EngineLoop.Step();
		}
		Assert.Same(pointedAt, stand.CurrentHoveredClickable);
		Press(KeyCode.Mouse0);
	}

	[Fact]
	public void OnTheRollingMatSeasonedRiceIsSpreadOnNoriASalmonStripPlacedAndRolledIntoTheConfiguredMakiWhosePiecesArePlatedServedAndPaid()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		KitchenAids();
		RollingMat mat = Mat(new Vector3(0f, 0.8f, 1f));
		mat.gameObject.layer = LayerMask.NameToLayer("Clickable");
		RollingMatContent content = mat.GetComponentInChildren<RollingMatContent>();
		StandInteractionsSystem interactions = mat.RunningLogic.InteractionsSystem;
		SushiRiceConfiguration riceConfig = Game.Configurations.Sushi.Rice;

		// Holding a sheet of nori from the shelf, the player clicks the mat: the nori lies on it.
		SushiJob4Tests.TakeFrom(SushiJob4Tests.Shelf(6002, new Vector3(-1.2f, 0.5f, -1f)), 6002);
		PlayerInput.ClickOn(mat);
		Assert.True(EngineLoop.StepUntil(() => content.HasNoriSet && Player.Me.ActiveMovable == null, 300));

		// Seasoned rice from the oke and a salmon strip from the board lie beside the mat: the blob as the
		// spoon leaves it, and a cut piece that holds the strip's stats as the knife hands them to it.
		BlobProductPart rice = null;
		BlobProductHelpers.TryCreateBlob(riceConfig.SeasonedCookedRinsedRiceId, 100f, new Vector3(0.35f, 0.8f, 0.9f), Quaternion.identity, blob => rice = blob);
		ProductPart strip = Career2CheckoutTests.Part(6002, new Vector3(-0.3f, 0.8f, 1.15f));
		ProductGroup salmon = ProductsManager.Me.GetProductGroup(3012);
		strip.stats = salmon.stats.CloneToPartStats(salmon.id, salmon.type, 20f);
		Assert.True(EngineLoop.StepUntil(() => rice != null, 300));
		Wait(0.3f);

		// With empty hands the player clicks the mat and works on it with the cursor.
		PlayerInput.ClickOn(mat);
		Assert.True(EngineLoop.StepUntil(() => mat.IsRunning, 300));
		// Pointing at the rice, the player takes it onto the nori a portion at a time.
		PointAndClick(mat.RunningLogic, rice);
		Assert.IsType<PlaceRiceBlobOnNoriInteraction>(interactions.CurrentActiveInteraction);
		for (int portion = 0; portion < content.RiceHolder.RequiredRiceCount; portion++)
		{
			Press(KeyCode.F);
		}
		Assert.True(content.RiceHolder.HasEnoughRice);
		Assert.Equal(100f - 20f * content.RiceHolder.RequiredRiceCount, rice.Quantity, 3);

		// Pointing at the spreading tool, the player spreads the rice, pressing it down and moving it over the nori.
		PointAndClick(mat.RunningLogic, mat.RiceSpreadingTool);
		var spread = Assert.IsType<SpreadRiceOnNoriInteraction>(interactions.CurrentActiveInteraction);
		Assert.True(EngineLoop.StepUntil(() => mat.RiceSpreadingTool.IsActive, 300));
		Hold(KeyCode.Mouse0, true);
		Hold(KeyCode.D, true);
		EngineLoop.Step(30);
		Hold(KeyCode.D, false);
		Hold(KeyCode.Mouse0, false);
		EngineLoop.Step();
		Press(KeyCode.Mouse1);
		Assert.False(spread.IsExecuting);
		EngineLoop.Step();
		// The share of the nori that the rice covers is counted on the GPU, which this machine has not: the test
		// gives the count that it would read back.
		PropertyInfo cover = typeof(NoriRiceSurfacePropertiesChecker).GetProperty("LastCalculatedSurfaceCoverRatio");
		cover.SetValue(content.RiceHolder.RiceSurface.PropertiesChecker, 0.9f);
		Assert.True(content.RiceHolder.RiceSurface.IsRiceSpreadEnoughToPutIngredients());

		// Pointing at the salmon strip, the player lays it in the row.
		PointAndClick(mat.RunningLogic, strip);
		Assert.IsType<PlaceProductOnNoriInteraction>(interactions.CurrentActiveInteraction);
		Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => content.ProductSlots[0].IsFullyFilled() && !interactions.CurrentActiveInteraction.IsExecuting, 300));

		// And rolls the maki.
		EngineLoop.Step(2);
		Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => mat.MakiSpawnPoint.Movables.Count == 1 && !mat.IsRunning, 600));
		Assert.True(Game.Configurations.Sushi.SushiMaki.TryGetMakiDataByProductCount(1, out var roll));
		var maki = (Maki)mat.MakiSpawnPoint.Movables[0];
		Assert.Equal(roll.ProductId, maki.ID);
		Assert.Equal(20f + 20f * content.RiceHolder.RequiredRiceCount, maki.stats.quantity, 3);
		Assert.Equal(3012, Assert.Single(maki.AttachedProducts).ProductId);
		Assert.All(maki.RiceProducts, portion => Assert.Equal(riceConfig.SeasonedCookedRinsedRiceId, portion.ProductId));
		Assert.False(content.HasNoriSet);
		// Holding the sushi knife, the player clicks the roll: the mat is locked for cutting, the knife held over the
		// roll, and the special action cuts it in two.
		Wait(1f);
		KnifeBetter knife = SushiCutTests.Knife(new Vector3(-0.6f, 0.8f, 1f));
		// The hand follows a point before the camera, as the look turns.
		Player.Me.HandSpawnPoint.followThis = Child<Transform>(Camera.main.gameObject, "HandPoint", new Vector3(0.2f, -0.4f, 0.6f));
		SushiJob4Tests.Clickable(knife.gameObject);
		SushiJob4Tests.Take(knife);
		PlayerInput.ClickOn(maki);
		Assert.True(EngineLoop.StepUntil(() => Stand.LockedStand == mat && !mat.locking, 600));
		Wait(1f);
		Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => mat.MakiSpawnPoint.Movables.Count == 2 && !knife.DuringCut, 600));
		List<Maki> pieces = mat.MakiSpawnPoint.Movables.Cast<Maki>().ToList();
		Assert.Equal(20f + 20f * content.RiceHolder.RequiredRiceCount, pieces.Sum(x => x.stats.quantity), 3);
		// The player steps back, puts the knife down and takes the pieces off the mat onto a sushi plate by clicks (a piece
		// is a Maki, which no relation joins to the plate: the click drops it on the plate's spawn point).
		Press(KeyCode.Mouse1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && Stand.LockedStand == Player.Me, 600));
		Wait(0.5f);
		SushiJob4Tests.PutDown(SushiJob4Tests.Spot(new Vector3(-1.2f, 0.8f, 1f)));
		SushiPlateContainer plate = SushiJob4Tests.SushiPlate(new Vector3(1.2f, 0.8f, 1f));
		foreach (Maki piece in pieces)
		{
			SushiJob4Tests.Take(piece);
			PlayerInput.ClickOn(plate);
			Assert.True(EngineLoop.StepUntil(() => plate.Parts.Contains(piece) && !piece.IsMoving, 600));
		}
		// In the serving phase the plate laid and locked at a customer's place is taken by a regular who likes salmon and paid.
		SushiKitchen.SkipPhase();
		RegularDishServeResult served = null;
		Game.CurrentSushiGameService.DishServe.RegularDishServed += result => served = result;
		float cash = WI.PlayerStats.Me.Cash;
		SushiJob4Tests.Take(plate);
		SushiJob4Tests.Serve(SushiJob4Tests.CounterSlot().SlotSpawnPoints[0]);
		Assert.True(EngineLoop.StepUntil(() => served != null, 100000));
		Assert.Equal(2, served.DishEvaluationData.ElementEvaluationDataCollection.Count);
		Assert.True(served.DishEvaluationData.Score > 0f);
		Assert.Equal(cash + served.MoneyReward, WI.PlayerStats.Me.Cash, 3);
		Assert.Empty(errors.All);
	}
}
