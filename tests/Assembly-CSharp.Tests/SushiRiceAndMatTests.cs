using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sushi;
using UnityEngine;
using UnityEngine.Events;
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
		foreach (Sushi.GUI.Hovers.GUISushiMakiStationHoverRiceAndNoriSection section in hover.GetComponentsInChildren<Sushi.GUI.Hovers.GUISushiMakiStationHoverRiceAndNoriSection>(true))
		{
			SushiKitchen.Set(section, "defaultRiceIdForIcon", Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId);
		}
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.hoverWindow, "canvasRect", hover.GetComponent<RectTransform>());
		hover.SetActive(true);
		CS.GUI.GUIKitchen.Me.crosshairHider = CS.GUI.GUIKitchen.Me.gameObject.AddComponent<CS.GUI.GUICrosshairHider>();
		// The cursor that the player moves over a stand, on the kitchen GUI's canvas.
		var scaler = CS.GUI.GUIKitchen.Me.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
		scaler.referenceResolution = new Vector2(1920f, 1080f);
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me, "scaler", scaler);
		var cursor = new GameObject("VirtualCursor", typeof(RectTransform));
		cursor.SetActive(false);
		cursor.transform.SetParent(CS.GUI.GUIKitchen.Me.transform);
		SushiKitchen.Set(cursor.AddComponent<CS.GUI.WorldSpaceVirtualCursor>(), "cursorImageTransform", new GameObject("CursorImage").transform);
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

	internal static void Hold(IMovable movable)
	{
		Assert.True(ActionsManager.Me.Pick(movable));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == movable && !ActionsManager.Me.SomethingIsMoving, 300));
	}

	internal static void Click(Clickable clickable)
	{
		// What the raycast from the player's eyes hits.
		var kitchenInput = (KitchenInputService)Game.KitchenServices.KitchenInput;
		kitchenInput.hoveredClickable = clickable;
		kitchenInput.hoveredCustomOutlineClickable = clickable;
		clickable.OnLeftClick();
	}

	// The player takes a bottle of the shop's in the hand, clicks the pot or bowl with it and holds the click while the
	// bottle pours over it 25 ml at a time, until the container holds the quantity; then puts the bottle away.
	private static void Pour(Clickable target, Container into, int bottleId, float quantity, SpawnPoint shelf)
	{
		var bottle = (InfiniteFluidProduct)ProductsManager.Me.CreateProduct(bottleId, Player.Me.MainSpawnPoint, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bottle && !bottle.IsMoving, 300));
		Wait(0.25f);
		Click(target);
		Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
		Hold(KeyCode.Mouse0, true);
		Assert.True(EngineLoop.StepUntil(() => into.FluidsQuantity >= quantity - 0.001f, 3000));
		Hold(KeyCode.Mouse0, false);
		// The bottle turns upright again before the right click puts it away.
		Wait(1f);
		Press(KeyCode.Mouse1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		ActionsManager.Me.Drop(shelf);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
	}

	[Fact]
	public void ShelfRiceIsRinsedAtTheSinkCookedInTheRiceCookerAndSeasonedInTheOkeIntoTheRiceTheRecipesUse()
	{
		SushiKitchen.Start();
		using var errors = new LoggedErrors();
		SushiRiceConfiguration riceConfig = Game.Configurations.Sushi.Rice;

		// The rice cooker of the kitchen: its pot, the cook button and the lid's cooked rice filling.
		GameObject cookerObject = Inactive("RiceCooker", new Vector3(0f, 0f, -2f));
		RiceCookerContainer pot = Bowl<RiceCookerContainer>(Inactive("Pot", new Vector3(0f, 0f, -2f)), ContextObjectsTypes.SushiRiceCooker);
		Surface(pot);
		pot.transform.SetParent(cookerObject.transform, true);
		RiceCookerVisuals visuals = cookerObject.AddComponent<RiceCookerVisuals>();
		SushiKitchen.Set(visuals, "cookedRiceVisualizationParent", cookerObject.transform);
		RiceCooker cooker = cookerObject.AddComponent<RiceCooker>();
		SushiKitchen.Set(cooker, "container", pot);
		SushiKitchen.Set(cooker, "machineVisuals", visuals);
		SushiKitchen.Set(cooker, "cookerRenderer", cookerObject.AddComponent<MeshRenderer>());
		cooker.spawnPoints = new List<SpawnPoint>();
		cookerObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiRiceCooker;
		PushButton cookButton = Child<PushButton>(cookerObject, "CookButton", Vector3.up);
		cookButton.OnClick = new UnityEvent();
		RiceCookerInputController input = cookerObject.AddComponent<RiceCookerInputController>();
		SushiKitchen.Set(input, "owner", cooker);
		SushiKitchen.Set(input, "cookRiceButton", cookButton);
		cookerObject.SetActive(true);
		pot.gameObject.SetActive(true);

		// The oke with its mixing animator, and the mixing spoon beside it.
		GameObject okeObject = Inactive("Oke", new Vector3(1f, 0f, -2f));
		RiceMixingAnimator mixing = okeObject.AddComponent<RiceMixingAnimator>();
		Shelter.SimpleAnimator spoonAnimator = Child<Shelter.SimpleAnimator>(okeObject, "SpoonAnimator", Vector3.up);
		SushiKitchen.Set(mixing, "spoonAnimator", spoonAnimator);
		SushiKitchen.Set(mixing, "spoonAnimationClip", new AnimationClip { name = "SpoonMix" });
		SushiKitchen.Set(mixing, "mixingToolParent", spoonAnimator.transform);
		SushiKitchen.Set(mixing, "scaledSpoonParent", spoonAnimator.transform);
		SushiKitchen.Set(mixing, "spoonAnimationScaleForBlobSetups", new List<float> { 1f, 1.5f });
		SushiKitchen.Set(mixing, "ricePosition", Child<Transform>(okeObject, "RicePosition", new Vector3(0f, 0.05f, 0f)));
		SushiKitchen.Set(mixing, "moveSpeed", 1f);
		SushiKitchen.Set(mixing, "rotateSpeed", 360f);
		SushiOke oke = Bowl<SushiOke>(okeObject, ContextObjectsTypes.SushiOke);
		Surface(oke);
		SushiKitchen.Set(oke, "riceMixingAnimator", mixing);
		okeObject.SetActive(true);
		GameObject spoonObject = Inactive("MixingSpoon", new Vector3(2f, 0f, -2f));
		spoonObject.AddComponent<BoxCollider>();
		spoonObject.AddComponent<Rigidbody>();
		SushiMixingSpoon spoon = spoonObject.AddComponent<SushiMixingSpoon>();
		spoonObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiMixingSpoon;
		spoonObject.SetActive(true);
		// The sink, whose tap's switch runs the water, and the colander beside it.
		GameObject sinkObject = Inactive("Sink", new Vector3(-1f, 0f, -2f));
		sinkObject.AddComponent<BoxCollider>();
		WorkStand sink = sinkObject.AddComponent<WorkStand>();
		sink.spawnPoints = new List<SpawnPoint>();
		sinkObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.Sink;
		SinkTap tap = Child<SinkTap>(sinkObject, "Tap", Vector3.up);
		tap.sw1 = Child<Switch>(tap.gameObject, "Switch", Vector3.zero);
		tap.fluid = Child<VirtualProductTransporter>(tap.gameObject, "Water", new Vector3(0f, -0.5f, 0f));
		SushiKitchen.Set(tap, "fluidProductID", 3007);
		sinkObject.SetActive(true);
		Container colander = Bowl<Container>(Inactive("Colander", new Vector3(-2f, 0f, -2f)), ContextObjectsTypes.SushiRiceColander);
		colander.gameObject.SetActive(true);
		KitchenAids();
		SpawnPoint shelf = new GameObject("Shelf").AddComponent<SpawnPoint>();
		shelf.transform.position = new Vector3(-0.1f, 0f, 0f);
		SpawnPoint counter = new GameObject("Counter").AddComponent<SpawnPoint>();
		counter.transform.position = new Vector3(1f, 0f, 1f);
		SpawnPoint bottles = new GameObject("BottleShelf").AddComponent<SpawnPoint>();
		bottles.transform.position = new Vector3(-1f, 0f, 1f);
		// The buttons make their first press cycle as the kitchen starts.
		Wait(cookButton.Time);

		// Rice from the shelf is rinsed in the colander under the sink's tap.
		ProductPart rice = Career2CheckoutTests.Part(riceConfig.BaseRiceId, new Vector3(3f, 0f, -2f));
		rice.stats.quantity = 200f;
		Career2CheckoutTests.Put(colander, rice);
		Hold(colander);
		Click(sink);
		Assert.True(EngineLoop.StepUntil(() => rice.ID == riceConfig.RinsedRiceId && !ContextStrategyController.Me.IsCurrentContextMode, 1200));
		Assert.Equal(200f, rice.stats.quantity, 3);
		ActionsManager.Me.Drop(shelf);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));

		// The rinsed rice and as much water go into the pot, and the cook button starts the cooker.
		Career2CheckoutTests.Put(pot, rice);
		Pour(cooker, pot, 3007, 200f, bottles);
		Assert.True(cooker.CanCookRice());
		Click(cookButton);
		Assert.True(cooker.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => cooker.HasCookedRice, 2000));
		Assert.Equal(riceConfig.CookedRinsedRiceId, cooker.CurrentCookedRiceId);
		Assert.Equal(400f, cooker.CurrentCookedRiceQuantity, 3);
		Assert.NotNull(cookerObject.GetComponentInChildren<DiscreteStatesBemarInside>());

		// Holding the oke, the player clicks the cooker: a blob of the cooked rice lands in the oke, as many
		// portions as fit in it (the blob's next size would not).
		Hold(oke);
		Click(cooker);
		Assert.True(EngineLoop.StepUntil(() => oke.parts.Count == 1, 300));
		Assert.Equal(riceConfig.CookedRinsedRiceId, oke.parts[0].ID);
		Assert.Equal(100f, oke.parts[0].Quantity, 3);
		Assert.Equal(300f, cooker.CurrentCookedRiceQuantity, 3);
		ActionsManager.Me.Drop(counter);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
		// A moment after it is put down away from the player, the oke still holds its rice.
		EngineLoop.Step(10);
		Assert.Single(oke.parts);

		// A pour of rice vinegar on it, and the spoon mixes it into the seasoned rice that the recipes are made of, in
		// whole portions.
		Pour(oke, oke, 3008, 25f, bottles);
		Hold(spoon);
		Wait(0.25f);
		Click(oke);
		Assert.True(EngineLoop.StepUntil(() => oke.parts.Count == 1 && oke.parts[0].ID == riceConfig.SeasonedCookedRinsedRiceId && !ContextStrategyController.Me.IsCurrentContextMode, 1000));
		Assert.Equal(120f, oke.parts[0].Quantity, 3);
		Assert.Single(Object.FindObjectsOfType<BlobProductPart>());
		Assert.Equal(0f, oke.FluidsQuantity, 3);
		Assert.Equal(riceConfig.SeasonedCookedRinsedRiceId, riceConfig.ProperRiceRecipe.BaseProductId);
		Assert.Empty(errors.All);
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
		mat.AddComponent<ContextObjectData>();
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
		SushiKitchen.Set(rollingMat, "cameraPoint", Child<Transform>(mat, "CameraPoint", new Vector3(0f, 0.5f, -0.3f)));
		SushiKitchen.Set(rollingMat, "spawnPoint", Child<MakiStandSpawnPoint>(mat, "MakiSpot", new Vector3(0f, 0.02f, 0.15f)));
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

	// What the mat does in the frame of the click with what the cursor points at.
	internal static void PointAndClick(StandInteractionsSystem interactions, Clickable pointedAt)
	{
		Press(KeyCode.Mouse0, () => interactions.TryExecute(pointedAt));
	}

	[Fact]
	public void OnTheRollingMatSeasonedRiceIsSpreadOnNoriASalmonStripPlacedAndRolledIntoTheConfiguredMaki()
	{
		SushiKitchen.Start();
		using var errors = new LoggedErrors();
		KitchenAids();
		RollingMat mat = Mat(new Vector3(0.1f, 0f, 0f));
		RollingMatContent content = mat.GetComponentInChildren<RollingMatContent>();
		StandInteractionsSystem interactions = mat.RunningLogic.InteractionsSystem;
		SushiRiceConfiguration riceConfig = Game.Configurations.Sushi.Rice;

		// Holding a sheet of nori from the shelf, the player clicks the mat: the nori lies on it.
		ProductPart nori = Career2CheckoutTests.Part(6002, new Vector3(1f, 0f, -2f));
		Hold(nori);
		Click(mat);
		Assert.True(EngineLoop.StepUntil(() => content.HasNoriSet && Player.Me.ActiveMovable == null, 300));

		// Seasoned rice from the oke and a salmon strip from the board lie beside the mat: the blob as the
		// spoon leaves it, and a cut piece that holds the strip's stats as the knife hands them to it.
		BlobProductPart rice = null;
		BlobProductHelpers.TryCreateBlob(riceConfig.SeasonedCookedRinsedRiceId, 100f, new Vector3(0.4f, 0f, 0f), Quaternion.identity, blob => rice = blob);
		ProductPart strip = Career2CheckoutTests.Part(6002, new Vector3(0.3f, 0f, 0.2f));
		ProductGroup salmon = ProductsManager.Me.GetProductGroup(3012);
		strip.stats = salmon.stats.CloneToPartStats(salmon.id, salmon.type, 20f);
		Assert.True(EngineLoop.StepUntil(() => rice != null, 300));
		Wait(0.3f);

		// With empty hands the player clicks the mat and works on it with the cursor.
		Click(mat);
		Assert.True(EngineLoop.StepUntil(() => mat.IsRunning, 300));
		// Pointing at the rice, the player takes it onto the nori a portion at a time.
		PointAndClick(interactions, rice);
		Assert.IsType<PlaceRiceBlobOnNoriInteraction>(interactions.CurrentActiveInteraction);
		for (int portion = 0; portion < content.RiceHolder.RequiredRiceCount; portion++)
		{
			Press(KeyCode.F);
		}
		Assert.True(content.RiceHolder.HasEnoughRice);
		Assert.Equal(100f - 20f * content.RiceHolder.RequiredRiceCount, rice.Quantity, 3);

		// Pointing at the spreading tool, the player spreads the rice, pressing it down and moving it over the nori.
		PointAndClick(interactions, mat.RiceSpreadingTool);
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
		PointAndClick(interactions, strip);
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
		Assert.Empty(errors.All);
	}
}
