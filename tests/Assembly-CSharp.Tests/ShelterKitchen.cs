/*
 * Builds the Shelter mode's kitchen for tests and drives the player through its common actions.
 * Start resets the platform and engine loop, runs Program.Main, creates the menu's lasting
 * managers, and registers BuildKitchen as the builder of the "ShelterKitchen" scene. It then
 * starts Shelter mode and steps the engine until the first day begins. BuildKitchen, Gui and their
 * helpers each build an object inactive, fill its serialized fields through Set, and only then
 * activate it. The remaining helpers place more scene objects (stash, door, knife, hot plate,
 * clock, counter) or perform player actions through PlayerInput and EngineLoop. Each action
 * asserts that the engine reaches the expected state within a set number of steps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BC.GamingPlatforms;
using Shelter.Farm;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game with the Shelter DLC owned by the stand-in's test-only call, puts in place the
/// objects that the kitchen scene would hold, and enters the mode as the menu does.
/// </summary>
internal static class ShelterKitchen
{
	/// <summary>
	/// Returns the running shelter service once its first day has started. The sandbox flag picks
	/// StartShelterSandbox; otherwise tutorial is passed to StartShelter. Every call resets the
	/// platform manager and the engine loop first, so tests can call it one after another.
	/// </summary>
	public static Shelter.ShelterService Start(bool tutorial = false, bool sandbox = false)
	{
		GamingPlatformManager.Reset();
		// Both of these happen before Program.Main, so whatever startup reads about the platform
		// and DLC ownership is already in place.
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.SHELTER_DLC_NAME, true);
		EngineLoop.Reset();
		// Main must return 0; any other exit code fails the test here.
		Assert.Equal(0, Program.Main());
		// StepUntil returns false if the condition is not met within Program.MaxFrames steps, and
		// the assert then fails the test. Shelter's own configuration is checked only after the
		// general configurations report initialized.
		Assert.True(EngineLoop.StepUntil(() => Game.Services.Initialized && Game.Configurations.Initialized, Program.MaxFrames));
		Assert.True(Game.Configurations.Shelter.Initialized);

		// The menu's lasting objects: the game manager, the quality settings and the music.
		var managers = new GameObject("GameManager");
		// The object stays inactive while its components are added and wired, and is activated at
		// the end. Their enable-time code therefore sees the music manager's audio sources already
		// set.
		managers.SetActive(false);
		managers.AddComponent<GameManager>();
		managers.AddComponent<QualityManager>();
		MusicManager musicManager = managers.AddComponent<MusicManager>();
		// The field name RadiouAudio is used as it stands; each of the three audio fields gets its
		// own AudioSource on the same object.
		musicManager.RadiouAudio = managers.AddComponent<AudioSource>();
		musicManager.RadioLocal = managers.AddComponent<AudioSource>();
		// menuMusic is not public, so it is filled through Set, which writes it by name.
		Set(musicManager, "menuMusic", managers.AddComponent<AudioSource>());
		managers.SetActive(true);
		// Loading the scene named "ShelterKitchen" now runs BuildKitchen instead of reading scene
		// data. This name must match the one passed to both start calls below.
		UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder("ShelterKitchen", scene => BuildKitchen());
		if (sandbox)
		{
			// GameManager.Me is available here because the GameManager component was added and its
			// object activated above.
			GameManager.Me.StartShelterSandbox("ShelterKitchen");
		}
		else
		{
			GameManager.Me.StartShelter("ShelterKitchen", tutorial, true);
		}
		bool dayStarted = false;
		// The handler is attached only after the start call returns. A day that started inside
		// that call would therefore be missed, and the wait below would fail after MaxFrames
		// steps.
		Game.CurrentShelterGameService.DayFlow.DayStarted += () => dayStarted = true;
		Assert.True(EngineLoop.StepUntil(() => dayStarted, Program.MaxFrames));
		// Read again after the wait, so the caller gets the service that DayFlow belonged to.
		return Game.CurrentShelterGameService;
	}

	/// <summary>
	/// Creates every object the shelter code looks up in the kitchen scene. Order matters: the main
	/// camera and FpsCamera exist before PlayerObject, which parents them under the player's eyes.
	/// The product manager exists before anything asks it for products. Gui runs last, after the
	/// player, pots, boosters and spawn points.
	/// </summary>
	private static void BuildKitchen()
	{
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("ProductsManager").AddComponent<ShelterProductsManager>();
		new GameObject("RecipesManager").AddComponent<RecipesManager>();
		new GameObject("Sandbox").AddComponent<SandboxManager>();
		new GameObject("MutantSpawners").AddComponent<Shelter.Mutants.ShelterMutantSpawnersManager>();
		new GameObject("Mutants").AddComponent<Shelter.Mutants.ShelterMutantsManager>();
		Tutorial();
		new GameObject("Context").AddComponent<ContextStrategyController>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		// The MainCamera tag is what makes Camera.main return this camera; PlayerObject and
		// AimAtRim read it.
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		new GameObject("KitchenSceneSetter").AddComponent<KitchenSceneSetter>().mainCam = camera;
		var fps = new GameObject("FpsCamera");
		// FpsCamera stays inactive until its cameras and post-processing are set at the end of
		// this block.
		fps.SetActive(false);
		var fpsCamera = fps.AddComponent<FpsCamera>();
		fpsCamera.normalCamera = camera;
		fpsCamera.PostProcessSettings = fps.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		// A fresh profile is created, so the post-processing behaviour never has a null profile
		// once the object is activated.
		fpsCamera.PostProcessSettings.profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		fpsCamera.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		// overlayEffectsCamera is not public, so it is filled through Set; the UI camera above is
		// a public field and is assigned directly.
		Set(fpsCamera, "overlayEffectsCamera", new GameObject("OverlayCamera").AddComponent<Camera>());
		fps.SetActive(true);
		new GameObject("Achievements").AddComponent<AchievementsManager>();
		new GameObject("Events").AddComponent<EventsManager>();
		new GameObject("PhotoModeEffects").AddComponent<PhotoModeEffects>();
		new GameObject("Outlines").AddComponent<CustomOutlineManager>();
		new GameObject("RepairCompanies").AddComponent<RepairCompanyList>();
		new GameObject("RepairMode").AddComponent<RepairMode>();
		// The player's moves take the scene's time, so what a carried container holds goes with it.
		Set(new GameObject("ActionsManager").AddComponent<ActionsManager>(), "defaultSpeedMod", 0.5f);
		new GameObject("Physics").AddComponent<PhysicManager>();
		var guiKitchen = new GameObject("GUIKitchen", typeof(RectTransform)).AddComponent<CS.GUI.GUIKitchen>();
		// The kitchen GUI component is disabled while it exists, so it does not run its own
		// updates.
		guiKitchen.enabled = false;
		var pause = new GameObject("Pause");
		// The pause menu's object stays inactive, so the menu is present but not shown.
		pause.SetActive(false);
		guiKitchen.pauseMenu = pause.AddComponent<CS.GUI.GUIPauseMenu>();
		guiKitchen.FadeController = new GameObject("Fade").AddComponent<FadeController>();
		var money = new GameObject("Money");
		// Money stays inactive until its text, image and canvas group are set; it is activated
		// further down, after the hover window and bars.
		money.SetActive(false);
		guiKitchen.money = money.AddComponent<GUIMoneyMonitor>();
		// Part makes a new child object named after the type, so the bank text sits at Money/Text
		// and the image at Money/Image.
		Set(guiKitchen.money, "bankText", Part<UnityEngine.UI.Text>(money));
		Set(guiKitchen.money, "cookbuck", Part<UnityEngine.UI.Image>(money));
		Set(guiKitchen.money, "canvasGroup", money.AddComponent<CanvasGroup>());
		guiKitchen.photoMode = Part<CS.GUI.GUIPhotoModeBase>(guiKitchen.gameObject, "PhotoMode");
		// The hover window with the shelter's panels, which show what the player looks at.
		guiKitchen.gameObject.AddComponent<RectTransform>();
		// The hover window stays inactive until every panel, label, star row and thermal colour
		// under it is set, then is activated below.
		var hover = new GameObject("HoverWindow", typeof(RectTransform));
		hover.SetActive(false);
		hover.transform.SetParent(guiKitchen.transform);
		guiKitchen.hoverWindow = hover.AddComponent<CS.GUI.GUIHoverWindow>();
		Set(guiKitchen.hoverWindow, "canvasGroup", hover.AddComponent<CanvasGroup>());
		Set(guiKitchen.hoverWindow, "toolWindow", CareerScene.Widget(typeof(CS.GUI.GUIHoverTool), "ToolHover", hover.transform));
		// These names are non-public fields of GUIHoverWindow. Each panel is built from that
		// field's declared type, so the widget always fits the field it is written to.
		foreach (string panel in new[] { "shelterProductHover", "shelterLimitedProduct", "shelterContainerHover", "shelterPlantPotHover", "shelterBoosterHover", "shelterRifleHover", "shelterMonster", "shelterCheckoutDishHover" })
		{
			// A name that is not a non-public instance field of GUIHoverWindow makes GetField
			// return null, and reading FieldType then throws.
			System.Type type = typeof(CS.GUI.GUIHoverWindow).GetField(panel, BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
			Set(guiKitchen.hoverWindow, panel, CareerScene.Widget(type, panel, hover.transform));
		}
		// The panels' and their rows' texts of the abstract text type are text mesh labels.
		foreach (MonoBehaviour widget in hover.GetComponentsInChildren<MonoBehaviour>(true))
		{
			// Only fields declared exactly as TMP_Text match; subclasses do not. Fields already
			// set by CareerScene.Widget are skipped, and each new label is a child named after its
			// field. Inactive children are included through the true argument.
			foreach (FieldInfo text in widget.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(TMPro.TMP_Text) && f.GetValue(widget) == null))
			{
				text.SetValue(widget, Part<TMPro.TextMeshProUGUI>(widget.gameObject, text.Name));
			}
		}
		// Star rows inside the hover panels get their pictures here, while the window is still
		// inactive.
		StarSetups(hover);
		foreach (GUIHoverProductThermalState thermal in hover.GetComponentsInChildren<GUIHoverProductThermalState>(true))
		{
			// Four colours in order from cold to hot; every thermal-state row under the hover
			// window gets the same array.
			Set(thermal, "temperatureColors", new[] { Color.blue, Color.cyan, Color.yellow, Color.red });
		}
		hover.SetActive(true);
		// The bar of the throw's force, shown while the throw key is held.
		guiKitchen.throwProgressBar = (GUIRangeProgressBar)CareerScene.Widget(typeof(GUIRangeProgressBar), "ThrowProgress", guiKitchen.transform);
		// The pouring monitor that a drop landing in a pot reports to.
		guiKitchen.pouring = (CS.GUI.GUIPouringMonitor)CareerScene.Widget(typeof(CS.GUI.GUIPouringMonitor), "Pouring", guiKitchen.transform);
		// Money is activated only now, after its fields were set above.
		money.SetActive(true);
		// The side panel of control hints, with the hint template that it clones.
		var hints = new GameObject("Tutorial", typeof(RectTransform));
		// The tutorial panel stays inactive until its template and grid are set.
		hints.SetActive(false);
		guiKitchen.tutorial = hints.AddComponent<CS.GUI.GUITutorial>();
		var hint = new GameObject("Hint", typeof(RectTransform));
		// The hint object is never activated, so it behaves as a prefab that GUITutorial copies
		// from.
		hint.SetActive(false);
		var hintTemplate = hint.AddComponent<CS.GUI.GUIInputTutorial>();
		// The icon and label lists start empty rather than null, so code that walks them on the
		// template or its copies finds nothing to do.
		Set(hintTemplate, "otherIcons", new List<UnityEngine.UI.Image>());
		Set(hintTemplate, "otherCustomIcons", new List<UnityEngine.UI.Image>());
		Set(hintTemplate, "otherLabels", new List<UnityEngine.UI.Text>());
		Set(guiKitchen.tutorial, "inputTutorialPrefab", hintTemplate);
		// The grid is a child named "Grid" under the tutorial panel; the field takes its
		// GameObject, not the RectTransform.
		Set(guiKitchen.tutorial, "gridObject", Part<RectTransform>(hints, "Grid").gameObject);
		hints.SetActive(true);
		new GameObject("ItemsCleanup").AddComponent<Shelter.ItemsCleanup>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		var skills = new GameObject("Skills");
		// Skills stays inactive until the perk list and the handbook entries are in place.
		skills.SetActive(false);
		var skillSystem = skills.AddComponent<ShelterSkillSystem>();
		var quickSteps = skills.AddComponent<QuickSteps>();
		quickSteps.ID = 4401;
		// GetComponents<BasicPerk>() collects every BasicPerk on the skills object, so the list
		// holds whatever perks were added above.
		Set(skillSystem, "perks", new List<BasicPerk>(skills.GetComponents<BasicPerk>()));
		// The handbook's perk entries (perk and icons), a serialized list of the skill system's own type.
		System.Type perkData = typeof(ShelterSkillSystem).GetNestedType("PerkShelterData", BindingFlags.NonPublic);
		// The list is built with MakeGenericType, giving it the exact List<PerkShelterData> type
		// the serialized field needs; a List<object> would not match when written by reflection.
		var perkEntries = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(perkData));
		object perkEntry = System.Activator.CreateInstance(perkData);
		// The one entry points at the QuickSteps component added above; its other fields keep
		// their defaults.
		Set(perkEntry, "targetPerk", quickSteps);
		perkEntries.Add(perkEntry);
		Set(skillSystem, "shelterPerkDataCollection", perkEntries);
		skills.SetActive(true);
		// PlayerObject must follow the camera setup above, because it reparents Camera.main and
		// FpsCamera.Me under the player.
		PlayerObject();
		Indoors();
		// Two pots, ids 0 and 1. PlantPotObject places them at x 0 and x 2 with z 2.
		for (int i = 0; i < 2; i++)
		{
			PlantPotObject(i);
		}
		// The boosters' shelf, with the C60 and Y3 bottles' spots.
		var boosters = new GameObject("Boosters");
		// Boosters stays inactive until both spots and the spawner's list are set.
		boosters.SetActive(false);
		var spots = new List<Shelter.BoosterSpawnSpot>();
		// Each pair gives a booster type and the prefab id that spot spawns; the spot object is
		// named after the type.
		foreach (var (type, id) in new[] { (Shelter.Booster.Types.C60, 4610), (Shelter.Booster.Types.Y3, 4611) })
		{
			var spot = Part<Shelter.BoosterSpawnSpot>(boosters, type.ToString());
			// The Clickable layer and a 0.3 cube collider make the spot something the player can
			// click.
			spot.gameObject.layer = LayerMask.NameToLayer("Clickable");
			spot.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			Set(spot, "spotType", type);
			Set(spot, "boosterPrefabID", id);
			Set(spot, "model", Part<Transform>(spot.gameObject, "Bottle").gameObject);
			// spots.Count is read before the Add below, so the first spot sits at x 0 and the
			// second at x 0.5.
			spot.transform.localPosition = new Vector3(0.5f * spots.Count, 0f, 0f);
			spots.Add(spot);
		}
		// The spawner gets the same list, in the order the spots were built.
		Set(boosters.AddComponent<Shelter.BoosterSpawner>(), "spawnSpots", spots);
		boosters.SetActive(true);
		// Where mutants come out: two ground points in separate groups and one for fliers.
		for (int i = 0; i < 3; i++)
		{
			// For i from 0 to 2, the points sit at x 30, 35 and 40. Each has its own group number,
			// and only the third (i = 2) is for flying mutants.
			var point = new GameObject("MutantSpawnPoint" + i).AddComponent<Shelter.Mutants.MutantSpawnPoint>();
			point.transform.position = new Vector3(30f + 5f * i, 0f, 0f);
			Set(point, "spawnPointsGroup", i);
			point.forFlyingMutants = i == 2;
		}
		// Gui comes last, after the pots, boosters and spawn points it may mark or read.
		Gui();
	}

	/// <summary>
	/// Returns a new component T on a new child of parent. The child is named after the given name,
	/// or after T's type name when none is given. Children made without a name therefore share a
	/// name, so a lookup by name finds only one of them.
	/// </summary>
	internal static T Part<T>(GameObject parent, string name = null) where T : Component
	{
		var part = new GameObject(name ?? typeof(T).Name);
		part.transform.SetParent(parent.transform);
		return part.AddComponent<T>();
	}

	// The stars' pictures of each count, zero to five, on every stars row under the root.
	private static void StarSetups(GameObject root)
	{
		System.Type setup = typeof(Shelter.GUI.GUIShelterStars).GetNestedType("StarSetup", BindingFlags.NonPublic);
		foreach (Shelter.GUI.GUIShelterStars stars in root.GetComponentsInChildren<Shelter.GUI.GUIShelterStars>(true))
		{
			var setups = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(setup));
			for (int count = 0; count <= 5; count++)
			{
				// The true argument lets Activator use a non-public parameterless constructor.
				object entry = System.Activator.CreateInstance(setup, true);
				Set(entry, "starsCount", count);
				setups.Add(entry);
			}
			Set(stars, "setups", setups);
		}
	}

	/// <summary>
	/// Returns a GUIFader on a child named "Fader". The CanvasGroup is added first, so it is
	/// already on the object when GUIFader is added.
	/// </summary>
	private static GUIFader Fader(GameObject parent)
	{
		var fader = new GameObject("Fader");
		fader.transform.SetParent(parent.transform);
		fader.AddComponent<CanvasGroup>();
		return fader.AddComponent<GUIFader>();
	}

	/// <summary>
	/// Builds the inactive GUIShelter root with its movies, checkout, day start, popups,
	/// notifications, quests panel and toasts, then activates it once all fields are set. Objects
	/// that GUIShelter copies are kept under an inactive "Templates" child.
	/// </summary>
	private static void Gui()
	{
		// GUIShelter.Me, used later by FastDeliveryWindow and EndDayAtTheClock, belongs to the
		// component built here.
		var root = new GameObject("GUIShelter");
		root.SetActive(false);
		var gui = root.AddComponent<Shelter.GUI.GUIShelter>();
		var movies = Part<Shelter.GUI.GUIMovies>(root);
		var subtitles = Part<Shelter.GUI.GUISubtitles>(root);
		var subtitleVisibility = Part<CS.GUI.CanvasGroupVisibilityControllerMono>(root);
		// The visibility controller's canvas group sits on its own object, and the controller is
		// then given to the subtitles.
		Set(subtitleVisibility, "canvasGroup", subtitleVisibility.gameObject.AddComponent<CanvasGroup>());
		Set(subtitles, "subtitles", Part<AutoLocalizedTextMeshProUGUI>(root));
		Set(subtitles, "subtitleVisibilityController", subtitleVisibility);
		Set(movies, "videoPlayer", Part<UnityEngine.Video.VideoPlayer>(root));
		Set(movies, "subtitles", subtitles);
		Set(movies, "skipHintCanvasGroup", Part<CanvasGroup>(root));
		// The total fader and the movie fader are two separate children, each named "Fader".
		Set(movies, "totalFader", Fader(root));
		Set(movies, "movieFader", Fader(root));
		Set(gui, "movies", movies);
		// Templates that the GUI clones stay out of play, as prefabs do.
		var templates = Part<Transform>(root, "Templates").gameObject;
		// Anything parented under this inactive object stays inactive in the hierarchy, whatever
		// its own active flag is.
		templates.SetActive(false);
		// The checkout sits directly under the root. Its selection and info panels are built under
		// the templates, then moved under the checkout once fully wired.
		var checkout = Part<Shelter.GUI.GUIShelterCheckout>(root, "Checkout");
		var selection = Part<Shelter.GUI.GUICheckoutSelection>(templates, "Selection");
		Set(selection, "selectSimpleTradeButton", Part<UnityEngine.UI.Button>(selection.gameObject, "SimpleTrade"));
		Set(selection, "simpleTradeInfoButton", Part<UnityEngine.UI.Button>(selection.gameObject));
		var orders = Part<Shelter.GUI.GUICheckoutOrderSelection>(selection.gameObject);
		// One order's card, with the button that assigns the dish to the order.
		Set(orders, "elements", new List<Shelter.GUI.GUICheckoutSelectionElement>
		{
			(Shelter.GUI.GUICheckoutSelectionElement)CareerScene.Widget(typeof(Shelter.GUI.GUICheckoutSelectionElement), "Order", orders.transform)
		});
		// The placeholder object "Empty" is shown in place of the list when there are no orders.
		Set(orders, "emptyListPlaceholder", Part<Transform>(orders.gameObject, "Empty").gameObject);
		var questChoices = Part<Shelter.GUI.GUICheckoutQuestSelection>(selection.gameObject);
		// The quest selection starts with no elements; its rows go under the "Elements" object.
		Set(questChoices, "elements", new List<Shelter.GUI.GUICheckoutSelectionElement>());
		Set(questChoices, "questName", Part<AutoLocalizedTextMeshProUGUI>(questChoices.gameObject));
		Set(questChoices, "elementsParent", Part<Transform>(questChoices.gameObject, "Elements").gameObject);
		var radiationQuest = Part<Shelter.GUI.GUICheckoutRadiationQuest>(selection.gameObject);
		Set(radiationQuest, "assignButton", Part<UnityEngine.UI.Button>(radiationQuest.gameObject));
		Set(radiationQuest, "infoButton", Part<UnityEngine.UI.Button>(radiationQuest.gameObject));
		Set(questChoices, "guiRadiationQuest", radiationQuest);
		Set(selection, "orderSelection", orders);
		Set(selection, "questSelection", questChoices);
		// The selection panel leaves the inactive templates only now, after all of its parts are
		// set.
		selection.transform.SetParent(checkout.transform);
		var info = Part<Shelter.GUI.GUIShelterCheckoutInfo>(templates, "Info");
		Set(info, "backButton", Part<UnityEngine.UI.Button>(info.gameObject));
		var details = Part<Shelter.GUI.GUIDishScoreDetails>(info.gameObject);
		var mistakes = Part<Shelter.GUI.GUIMistakes>(details.gameObject);
		mistakes.TasteInfoTransform = Part<RectTransform>(mistakes.gameObject);
		Set(details, "guiMistakes", mistakes);
		Set(info, "guiDishDetails", details);
		// The info panel is moved out of the templates the same way, once its details and mistakes
		// are set.
		info.transform.SetParent(checkout.transform);
		Set(checkout, "selectionPanels", selection);
		Set(checkout, "checkoutInfo", info);
		Set(checkout, "backdropFader", Fader(checkout.gameObject));
		var animator = Part<Shelter.GUI.GUIWindowAnimator>(checkout.gameObject);
		// Both clips are new, empty AnimationClips, so the window animator always has something to
		// play for show and hide.
		foreach (string clip in new[] { "showClip", "hideClip" })
		{
			Set(animator, clip, new AnimationClip());
		}
		Set(checkout, "animator", animator);
		Set(gui, "checkout", checkout);
		var dayStart = Part<Shelter.GUI.GUIDayStart>(root, "DayStart");
		// Three unnamed text children, all named after their type; each field gets its own
		// component.
		foreach (string text in new[] { "dayLabelText", "dayNumberText", "compositeLabelText" })
		{
			Set(dayStart, text, Part<TMPro.TextMeshProUGUI>(dayStart.gameObject));
		}
		// Likewise three plain child objects, one per field.
		foreach (string label in new[] { "dayLabelGO", "dayNumberGO", "compositeLabelGO" })
		{
			Set(dayStart, label, Part<Transform>(dayStart.gameObject).gameObject);
		}
		Set(dayStart, "animator", Part<Shelter.SimpleAnimator>(dayStart.gameObject));
		Set(dayStart, "showClip", new AnimationClip());
		Set(gui, "dayStart", dayStart);
		// CareerScene.Widget builds the dish review widget as a child of the root.
		Set(gui, "sandboxDishReview", CareerScene.Widget(typeof(Shelter.GUI.SandboxDishReview), "SandboxDishReview", root.transform));
		// This pass also reaches star rows under the inactive templates and the moved checkout
		// panels, since StarSetups includes inactive children.
		StarSetups(root);
		var saving = Part<GUISavingInfo>(root, "SavingInfo");
		Set(saving, "fader", saving.gameObject.AddComponent<CanvasGroup>());
		// The plant pot hover is a template under the inactive templates object; GUIShelter
		// receives it through plantPotHoverPrefab below.
		var hoverObject = new GameObject("PlantPotHover", typeof(RectTransform));
		hoverObject.transform.SetParent(templates.transform);
		var hover = hoverObject.AddComponent<Shelter.GUI.GUIPlantPotHover>();
		Set(hover, "fader", Fader(hover.gameObject));
		Set(hover, "greenFill", Part<RectTransform>(hover.gameObject));
		Set(hover, "orangeFill", Part<RectTransform>(hover.gameObject));
		Set(hover, "timerIcon", Part<Transform>(hover.gameObject).gameObject);
		Set(hover, "thermometerIcon", Part<Transform>(hover.gameObject).gameObject);
		// The notification template also lives under the templates and is handed to the
		// notifications controller below.
		var noticeObject = new GameObject("Notification", typeof(RectTransform));
		noticeObject.transform.SetParent(templates.transform);
		var notice = noticeObject.AddComponent<ShelterNotification>();
		Set(notice, "canvasGroup", notice.gameObject.AddComponent<CanvasGroup>());
		foreach (string image in new[] { "backgroundImage", "backgroundIconImage", "amountShadowImage", "iconImage" })
		{
			Set(notice, image, Part<UnityEngine.UI.Image>(notice.gameObject));
		}
		Set(notice, "amountText", Part<TMPro.TextMeshProUGUI>(notice.gameObject));
		Set(notice, "messageText", Part<AutoLocalizedTextMeshProUGUI>(notice.gameObject));
		var notifications = Part<GUIShelterProductNotifications>(root, "ProductNotifications");
		// At most four product notifications can be queued.
		Set(notifications, "maxQueueCapacity", 4);
		Set(notifications, "notificationTemplate", notice);
		Set(gui, "productNotifications", notifications);
		Set(gui, "plantPotHoverPrefab", hover);
		Set(gui, "plantPotMarkersParent", Part<RectTransform>(root, "PlantPotMarkers"));
		var welcome = Part<Shelter.GUI.GUIShelterPopup>(root, "WelcomePopup");
		// The welcome popup's texts and image are made as children of the root, not of the popup
		// object.
		Set(welcome, "popupMsg", Part<AutoLocalizedTextMeshProUGUI>(root));
		Set(welcome, "popupTitleMsg", Part<AutoLocalizedTextMeshProUGUI>(root));
		Set(welcome, "popupImage", Part<UnityEngine.UI.Image>(root));
		Set(welcome, "closeButton", Part<UnityEngine.UI.Button>(welcome.gameObject, "Close"));
		Set(welcome, "msgScrollView", Part<UnityEngine.UI.ScrollRect>(welcome.gameObject));
		Set(gui, "welcomePopup", welcome);
		var smallPopup = Part<Shelter.GUI.GUIShelterSmallPopup>(root, "SmallPopup");
		// The child names "Accept" and "Decline" matter: EndDayAtTheClock finds the accept button
		// under the small popup by the name "Accept".
		Set(smallPopup, "acceptButton", Part<UnityEngine.UI.Button>(smallPopup.gameObject, "Accept"));
		Set(smallPopup, "declineButton", Part<UnityEngine.UI.Button>(smallPopup.gameObject, "Decline"));
		Set(smallPopup, "text", Part<AutoLocalizedTextMeshProUGUI>(smallPopup.gameObject, "Text"));
		Set(gui, "smallPopup", smallPopup);
		var quests = Part<Shelter.GUI.GUIShelterQuestsPanel>(root, "QuestsPanel");
		Set(quests, "headerFader", Part<CanvasGroup>(root));
		Set(quests, "questsFader", Part<CanvasGroup>(root));
		// The reset and fade speeds are both 4.
		Set(quests, "resetSpeed", 4f);
		Set(quests, "fadeSpeed", 4f);
		Set(quests, "panelFader", quests.gameObject.AddComponent<CanvasGroup>());
		Set(quests, "panel", Part<RectTransform>(quests.gameObject, "Panel"));
		Set(quests, "content", Part<RectTransform>(quests.gameObject, "Content"));
		Set(quests, "scrollRect", Part<UnityEngine.UI.ScrollRect>(quests.gameObject));
		Set(quests, "scroll", Part<UnityEngine.UI.Scrollbar>(quests.gameObject));
		Set(quests, "holdButtonImage", Part<UnityEngine.UI.Image>(quests.gameObject));
		// Each of the three places is a RectTransform child named after its own field.
		foreach (string place in new[] { "minimizedPresentationRectTransform", "minimizedPresentationVisiblePosition", "minimizedPresentationInvisiblePosition" })
		{
			Set(quests, place, Part<RectTransform>(quests.gameObject, place));
		}
		// The toasts at the top of the screen, with the toast template that they clone.
		var toasts = Part<Shelter.GUI.GUIMainMessageToastsController>(root, "Toasts");
		toasts.gameObject.AddComponent<RectTransform>();
		// The toast template goes under the inactive templates; the controller copies it for each
		// toast.
		var toastObject = new GameObject("Toast", typeof(RectTransform));
		toastObject.transform.SetParent(templates.transform);
		toastObject.AddComponent<UnityEngine.UI.LayoutElement>();
		var toast = toastObject.AddComponent<GUIMainMessageToast>();
		Set(toast, "headerText", Part<AutoLocalizedTextMeshProUGUI>(toastObject, "Header"));
		var toastLabel = Part<AutoLocalizedTextMeshProUGUI>(toastObject, "Label");
		Set(toast, "labelText", toastLabel);
		// The label component and its GameObject are set separately, so both fields point at the
		// same "Label" child.
		Set(toast, "labelTextGameObject", toastLabel.gameObject);
		Set(toast, "icons", new List<UnityEngine.UI.Image> { Part<UnityEngine.UI.Image>(toastObject, "Icon") });
		Set(toast, "panelBackground", toastObject.AddComponent<UnityEngine.UI.Image>());
		Set(toast, "canvasGroup", toastObject.AddComponent<CanvasGroup>());
		Set(toast, "placeholder", Part<UnityEngine.UI.LayoutElement>(toastObject, "Placeholder"));
		Set(toasts, "toast", toast);
		// Toasts take 0.3 to move into place.
		Set(toasts, "toastsMovementDuration", 0.3f);
		root.SetActive(true);
	}

	/// <summary>
	/// The day summary's trade window: the player's and the caravan's lists, one liquids tab (the
	/// only tab class there is, so it is also the tab the window opens on), the quantity popup,
	/// the search field and the money display.
	/// </summary>
	internal static Shelter.GUI.CaravanTrade.GUICaravanTradeWindow CaravanTradeWindow()
	{
		// The window's root stays inactive until the popup, both lists, search field, tabs and
		// money display are set, then is activated before being returned.
		var root = new GameObject("CaravanTradeWindow", typeof(RectTransform));
		root.SetActive(false);
		var window = root.AddComponent<Shelter.GUI.CaravanTrade.GUICaravanTradeWindow>();
		// QuantityPopup builds the popup under this root; the fast delivery window uses the same
		// builder.
		Set(window, "quantityPopup", QuantityPopup(root));
		Set(window, "caravanInventoryList", TradeList(root, "CaravanList"));
		Set(window, "playerInventoryList", TradeList(root, "PlayerList"));
		Set(window, "searchInput", Part<TMPro.TMP_InputField>(root, "Search"));
		var tabs = Part<Shelter.GUI.CaravanTrade.GUICaravanTradeWindowTabs>(root, "Tabs");
		var liquids = Part<Shelter.GUI.CaravanTrade.GUICaravanTradeWindowTabLiquids>(tabs.gameObject, "Liquids");
		Set(liquids, "toggle", liquids.gameObject.AddComponent<UnityEngine.UI.Toggle>());
		Set(liquids, "tabName", Part<TMPro.TextMeshProUGUI>(liquids.gameObject));
		foreach (string image in new[] { "discountIndicator", "newItemIndicator", "hoverIndicator" })
		{
			Set(liquids, image, Part<UnityEngine.UI.Image>(liquids.gameObject, image));
		}
		// The tabs list and productsTab both refer to the single liquids tab.
		Set(tabs, "tabs", new List<Shelter.GUI.CaravanTrade.GUICaravanTradeWindowTab> { liquids });
		Set(tabs, "productsTab", liquids);
		Set(window, "tabs", tabs);
		// This money display belongs to the trade window only, separate from the kitchen GUI's
		// money display built in BuildKitchen.
		var money = Part<GUIMoneyMonitor>(root, "Money");
		Set(money, "bankText", Part<UnityEngine.UI.Text>(money.gameObject));
		Set(money, "cookbuck", Part<UnityEngine.UI.Image>(money.gameObject));
		Set(money, "canvasGroup", money.gameObject.AddComponent<CanvasGroup>());
		Set(window, "playerMoneyMonitor", money);
		root.SetActive(true);
		return window;
	}

	/// <summary>
	/// Returns a quantity popup on a child of root named "QuantityPopup". Its four buttons are
	/// children named after their fields. Its three texts are unnamed, so they share the type's
	/// name.
	/// </summary>
	private static Shelter.GUI.CaravanTrade.GUICaravanTradeQuantityPopup QuantityPopup(GameObject root)
	{
		var popup = Part<Shelter.GUI.CaravanTrade.GUICaravanTradeQuantityPopup>(root, "QuantityPopup");
		Set(popup, "slider", Part<UnityEngine.UI.Slider>(popup.gameObject));
		foreach (string button in new[] { "cancelButton", "acceptButton", "increaseValueButton", "decreaseValueButton" })
		{
			Set(popup, button, Part<UnityEngine.UI.Button>(popup.gameObject, button));
		}
		foreach (string text in new[] { "totalValue", "countText", "maxText" })
		{
			Set(popup, text, Part<TMPro.TextMeshProUGUI>(popup.gameObject));
		}
		Set(popup, "buySellTitle", Part<AutoLocalizedTextMeshProUGUI>(popup.gameObject));
		Set(popup, "itemName", Part<AutoLocalizedTextMeshProUGUI>(popup.gameObject));
		// The sandbox list starts empty, so nothing is hidden in sandbox mode.
		Set(popup, "objectsToDisableInSandbox", new List<GameObject>());
		return popup;
	}

	/// <summary>
	/// The radio's express delivery window: tabs of products and of the rest, the offer and cart lists, the
	/// cart's bar, the quantity and confirmation popups; GUIShelter opens it.
	/// </summary>
	internal static Shelter.GUI.GUIFastDelivery FastDeliveryWindow()
	{
		// Builds the express delivery window inactive, then activates it once and deactivates it
		// again, so it has been through one activation and starts hidden. Finally it writes itself
		// into GUIShelter.Me's fastDelivery field, which needs Gui to have run.
		var root = new GameObject("FastDelivery", typeof(RectTransform));
		root.SetActive(false);
		var window = root.AddComponent<Shelter.GUI.GUIFastDelivery>();
		Set(window, "quantityPopup", QuantityPopup(root));
		Set(window, "offerList", TradeList(root, "OfferList"));
		Set(window, "cartList", TradeList(root, "CartList"));
		var tabs = new List<Shelter.GUI.GUIFastDeliveryTab>();
		// Each tab's object name is the enum value plus "Tab", giving "ProductsTab" and "MiscTab";
		// each tab also stores its shop tab value.
		foreach (var shopTab in new[] { Configuration.PricesConfigurationData.ShopTab.Products, Configuration.PricesConfigurationData.ShopTab.Misc })
		{
			var tab = Part<Shelter.GUI.GUIFastDeliveryTab>(root, shopTab + "Tab");
			Set(tab, "toggle", tab.gameObject.AddComponent<UnityEngine.UI.Toggle>());
			Set(tab, "tabName", Part<TMPro.TextMeshProUGUI>(tab.gameObject));
			Set(tab, "hoverIndicator", Part<UnityEngine.UI.Image>(tab.gameObject));
			Set(tab, "newItemNotification", Part<Transform>(tab.gameObject, "New").gameObject);
			Set(tab, "shopTab", shopTab);
			tabs.Add(tab);
		}
		Set(window, "tabs", tabs);
		var cart = Part<Shelter.GUI.GUIFastDeliveryCart>(root, "CartBar");
		Set(cart, "bottomBarImage", Part<UnityEngine.UI.Image>(cart.gameObject));
		Set(cart, "timeTillDeliveryText", Part<TMPro.TextMeshProUGUI>(cart.gameObject, "Time"));
		// Each of the five cart states and places is a child object named after its own field.
		foreach (string part in new[] { "bottomBarOrderingContent", "bottomBarWaitingContent", "bottomBarReadyContent", "emptyContentPlaceholder", "content" })
		{
			Set(cart, part, Part<Transform>(cart.gameObject, part).gameObject);
		}
		Set(window, "guiCart", cart);
		var confirm = Part<Shelter.GUI.GUIFastDeliveryConfirmPopup>(root, "ConfirmPopup");
		// The confirm popup is switched off on its own object, so it stays hidden even when the
		// window is shown.
		confirm.gameObject.SetActive(false);
		Set(confirm, "confirmButton", Part<UnityEngine.UI.Button>(confirm.gameObject, "Confirm"));
		Set(confirm, "cancelButton", Part<UnityEngine.UI.Button>(confirm.gameObject, "Cancel"));
		Set(confirm, "deliveryTimeText", Part<TMPro.TextMeshProUGUI>(confirm.gameObject, "DeliveryTime"));
		Set(confirm, "costText", Part<TMPro.TextMeshProUGUI>(confirm.gameObject, "Cost"));
		Set(window, "confirmPopup", confirm);
		Set(window, "orderButton", Part<UnityEngine.UI.Button>(root, "Order"));
		Set(window, "closeButton", Part<UnityEngine.UI.Button>(root, "Close"));
		root.SetActive(true);
		// Turning the root on and off right away runs the window's activation code once, and the
		// window is left closed for GUIShelter to open.
		root.SetActive(false);
		// Needs GUIShelter.Me set, which holds only after Start has loaded the kitchen scene.
		Set(Shelter.GUI.GUIShelter.Me, "fastDelivery", window);
		return window;
	}

	/// <summary>
	/// Returns a trade list under parent. Its row template sits inactive under "Content". Each
	/// image and text on the row is a child named after its field.
	/// </summary>
	private static Shelter.GUI.CaravanTrade.GUICaravanTradeWindowList TradeList(GameObject parent, string name)
	{
		var list = Part<Shelter.GUI.CaravanTrade.GUICaravanTradeWindowList>(parent, name);
		var content = new GameObject("Content", typeof(RectTransform));
		content.transform.SetParent(list.transform);
		// The row template, kept out of play as a prefab is.
		var row = new GameObject("Row", typeof(RectTransform));
		// The row is inactive before its components are added and is never activated here, so it
		// serves only as the template the list copies.
		row.SetActive(false);
		row.transform.SetParent(content.transform);
		var element = row.AddComponent<Shelter.GUI.CaravanTrade.GUICaravanTradeListElement>();
		Set(element, "button", row.AddComponent<UnityEngine.UI.Button>());
		foreach (string image in new[] { "itemIcon", "selectionIndicator", "newItemIndicator", "priceBg" })
		{
			Set(element, image, Part<UnityEngine.UI.Image>(row, image));
		}
		foreach (string text in new[] { "itemQuantity", "radiationLevel", "extrasShortText", "extrasLongText", "itemPrice" })
		{
			Set(element, text, Part<TMPro.TextMeshProUGUI>(row, text));
		}
		Set(element, "itemName", Part<AutoLocalizedTextMeshProUGUI>(row));
		Set(element, "radiationGroup", Part<Transform>(row, "Radiation").gameObject);
		Set(element, "toDisableOnSandbox", new List<GameObject>());
		Set(list, "listElementTemplate", element);
		// Content was created with a RectTransform, so GetComponent finds one.
		Set(list, "contentParent", content.GetComponent<RectTransform>());
		Set(list, "contentScrollRect", Part<UnityEngine.UI.ScrollRect>(list.gameObject));
		Set(list, "hintCanvasGroup", Part<CanvasGroup>(list.gameObject));
		Set(list, "actionButton", Part<UnityEngine.UI.Button>(list.gameObject, "Action"));
		// The frame starts with no selectables; its background image sits on its own child.
		var frame = Part<Shelter.GUI.GUIHighlightableFrame>(list.gameObject);
		var background = new GameObject("Background", typeof(RectTransform));
		background.transform.SetParent(frame.transform);
		Set(frame, "background", background.AddComponent<UnityEngine.UI.Image>());
		Set(frame, "selectables", new List<UnityEngine.UI.Selectable>());
		Set(list, "highlightableFrame", frame);
		return list;
	}

	/// <summary>
	/// A stash dispenser of a product kept in stock: its models of a few and of many, which the stock shows, the
	/// collider that the player clicks, and the setter that gives it the product's group.
	/// </summary>
	internal static LimitedProduct Stash(int id, Vector3 position)
	{
		// Returns a stash on the Clickable layer with a 0.4 by 0.3 by 0.4 click box. Its model
		// switcher gets two entries: 1 shows the child "Model1" and 5 shows "Model5".
		var root = new GameObject("Stash" + id) { layer = LayerMask.NameToLayer("Clickable") };
		root.SetActive(false);
		var detector = root.AddComponent<BoxCollider>();
		detector.size = new Vector3(0.4f, 0.3f, 0.4f);
		var switcher = root.AddComponent<SpawnerModelSwitcher>();
		// Thresholds is a private nested type, so its list is built by reflection as in
		// StarSetups.
		System.Type threshold = typeof(SpawnerModelSwitcher).GetNestedType("Thresholds", BindingFlags.NonPublic);
		var thresholds = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(threshold));
		// The thresholds are added in rising order, 1 then 5.
		foreach (int count in new[] { 1, 5 })
		{
			object entry = System.Activator.CreateInstance(threshold, true);
			Set(entry, "countThreshold", count);
			Set(entry, "desiredObject", Part<MeshRenderer>(root, "Model" + count).gameObject);
			thresholds.Add(entry);
		}
		Set(switcher, "thresholdsInfo", thresholds);
		Set(switcher, "clickDetector", detector);
		var stash = root.AddComponent<LimitedProduct>();
		// ProductsManager.Me must exist, which holds after Start; the group is looked up from the
		// id given.
		root.AddComponent<ProductGroupSetter>().groupToSet = ProductsManager.Me.GetProductGroup(id);
		// The position is set before activation, so the stash's components see their final place
		// when they come on.
		root.transform.position = position;
		root.SetActive(true);
		return stash;
	}

	/// <summary>
	/// The door's parcel chute, with the trigger around the player's place by the door.
	/// </summary>
	internal static Shelter.InteractableDoor.ShelterDoorParcelInteraction ParcelChute()
	{
		// Returns the door's parcel chute, wired into a door controller on the same object. Its
		// trigger and body are placed from Player.Me's current position, so the player must exist
		// first.
		var root = new GameObject("Door");
		root.SetActive(false);
		var chute = root.AddComponent<Shelter.InteractableDoor.ShelterDoorParcelInteraction>();
		var diode = Part<MeshRenderer>(root, "Diode");
		// The diode gets its own material with the Standard shader, so the chute has a material on
		// it.
		diode.sharedMaterial = new Material(Shader.Find("Standard"));
		Set(chute, "diode", diode);
		Set(chute, "timeTillParcelText", Part<TMPro.TextMeshPro>(root, "Timer"));
		Set(chute, "chuteRotatedTransform", Part<Transform>(root, "Chute"));
		// The chute turns to -60 degrees about x over 0.3, and the diode's blinking cycle is 1.
		Set(chute, "targetRotation", new Vector3(-60f, 0f, 0f));
		Set(chute, "rotationDuration", 0.3f);
		Set(chute, "blinkingOscillationTime", 1f);
		var trigger = Part<BoxCollider>(root, "PlayerTrigger");
		trigger.isTrigger = true;
		// A 4 by 4 by 4 trigger centred on the player's position, so the player starts well inside
		// it.
		trigger.size = new Vector3(4f, 4f, 4f);
		trigger.transform.position = Player.Me.transform.position;
		Set(chute, "playerTrigger", trigger.gameObject.AddComponent<PlayerTrigger>());
		var door = root.AddComponent<CS.InteractableDoor.InteractableDoorController>();
		// The chute is the door's only interaction.
		Set(door, "doorInteractions", new List<CS.InteractableDoor.DoorInteraction> { chute });
		// The door's body that the player clicks, a step from the player's place.
		var body = Part<BoxCollider>(root, "Body");
		body.gameObject.layer = LayerMask.NameToLayer("Clickable");
		body.size = new Vector3(1f, 2f, 0.1f);
		// The clickable body, 1 wide, 2 high and 0.1 deep, sits 1.5 to the player's -x.
		body.transform.position = Player.Me.transform.position + new Vector3(-1.5f, 0f, 0f);
		Set(door, "clickableColliders", new List<Collider> { body });
		root.SetActive(true);
		return chute;
	}

	/// <summary>
	/// The kitchen's knife on the counter: its blade, and the swing that its animator plays on a monster plant, whose
	/// events kill the plant and end the cut.
	/// </summary>
	internal static ShelterKnifeBetter Knife(Vector3 position)
	{
		// Returns a knife on the Clickable layer with a rigidbody, a thin body collider and
		// movable physics, marked as a Knife for the context system.
		var root = new GameObject("Knife") { layer = LayerMask.NameToLayer("Clickable") };
		root.SetActive(false);
		root.AddComponent<Rigidbody>();
		var body = root.AddComponent<BoxCollider>();
		body.size = new Vector3(0.3f, 0.02f, 0.03f);
		root.AddComponent<MovablePhysics>();
		root.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.Knife;
		// The swing lasts 0.6. KillMonsterPlant fires halfway, at 0.3, and
		// FinishCuttingMonsterPlant fires at the very end, at 0.6.
		var swing = new AnimationClip { name = "CutSwing", length = 0.6f };
		swing.AddEvent(new AnimationEvent { functionName = "KillMonsterPlant", time = 0.3f });
		swing.AddEvent(new AnimationEvent { functionName = "FinishCuttingMonsterPlant", time = 0.6f });
		var controller = new RuntimeAnimatorController { animationClips = new[] { swing }, defaultState = "Idle" };
		// The controller starts in "Idle", and its only added transition is from CutSwing to
		// CutSwing.
		controller.AddTransition("CutSwing", "CutSwing");
		root.AddComponent<Animator>().runtimeAnimatorController = controller;
		var knife = root.AddComponent<ShelterKnifeBetter>();
		Set(knife, "colliders", new List<Collider> { body });
		Set(knife, "normalKnife", Part<MeshRenderer>(root, "Model").gameObject);
		// The blade is a trigger collider on its own child, kept apart from the body collider that
		// the knife's colliders list holds.
		knife.slicer = Part<BoxCollider>(root, "Blade");
		knife.slicer.isTrigger = true;
		// The three plane definers are children of the blade, named after their fields.
		foreach (string definer in new[] { "planeDefiner1", "planeDefiner2", "planeDefiner3" })
		{
			Set(knife, definer, Part<Transform>(knife.slicer.gameObject, definer));
		}
		// The tip is a sphere collider on a child named "Tip".
		Set(knife, "sphereEnd", Part<SphereCollider>(root, "Tip"));
		root.transform.position = position;
		root.SetActive(true);
		return knife;
	}

	/// <summary>
	/// A hot plate of the kitchen: the place a pot is put on, its knob, and the heat that the knob sets.
	/// </summary>
	internal static HeaterSpawnPoint HotPlate(Vector3 position)
	{
		// Returns a hot plate with power 2000 and a value-type knob with one mode and a maximum of
		// 1. Both the plate and the knob are clickable, and a small heat trigger names the plate
		// as its heater.
		var root = new GameObject("HotPlate");
		root.SetActive(false);
		var hotPlate = root.AddComponent<ShelterHeaterSpawnPoint>();
		hotPlate.power = 2000f;
		hotPlate.sw = Part<Switch>(root, "Knob");
		hotPlate.sw.type = SwitchType.VALUE;
		hotPlate.sw.modeCount = 1;
		hotPlate.sw.maxValue = 1f;
		// The plate's top, where the pot is put, and the knob beside it.
		root.layer = hotPlate.sw.gameObject.layer = LayerMask.NameToLayer("Clickable");
		var top = root.AddComponent<BoxCollider>();
		// With its centre at -0.05 and a height of 0.05, the top box spans y -0.075 to -0.025,
		// just under the plate's origin.
		top.center = new Vector3(0f, -0.05f, 0f);
		top.size = new Vector3(0.4f, 0.05f, 0.4f);
		hotPlate.sw.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);
		// The knob's 0.05 cube sits 0.3 to the side of the plate's centre, so clicks on it and on
		// the plate do not overlap.
		hotPlate.sw.transform.localPosition = new Vector3(0.3f, 0f, 0f);
		Set(hotPlate, "switchParticles", Part<ParticleSystem>(root));
		var heat = Part<SphereCollider>(root, "Heat");
		// The heat sphere has a radius of 0.05 at the plate's origin; its trigger uses
		// customHeater to tell which plate is heating.
		heat.radius = 0.05f;
		heat.isTrigger = true;
		heat.gameObject.AddComponent<HeatTrigger>().customHeater = root;
		root.transform.position = position;
		root.SetActive(true);
		return hotPlate;
	}

	/// <summary>The player ends the day at the kitchen's clock, confirms, and the next day begins.</summary>
	internal static void EndDayAtTheClock(Shelter.ShelterService shelter)
	{
		// Builds a clickable clock at (-3, 1.5, -2) and clicks it, then presses the small popup's
		// Accept button. It then steps up to 6000 times until the day flow is no longer inside its
		// next-day coroutine.
		var clockObject = new GameObject("Clock") { layer = LayerMask.NameToLayer("Clickable") };
		clockObject.SetActive(false);
		var clock = clockObject.AddComponent<Shelter.ShelterClock>();
		Set(clock, "timeDisplay", Part<TMPro.TextMeshPro>(clockObject, "Display"));
		clockObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.05f);
		clockObject.transform.position = new Vector3(-3f, 1.5f, -2f);
		clockObject.SetActive(true);
		PlayerInput.ClickOn(clock);
		// The button is found by the child name "Accept" set in Gui; its onClick is invoked
		// directly rather than through a pointer event.
		Shelter.GUI.GUIShelter.Me.SmallPopup.transform.Find("Accept").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
	}

	/// <summary>The checkout counter, where the player puts a dish for the day's trade.</summary>
	internal static Shelter.ShelterCheckoutSpawnPoint Counter(Vector3 position)
	{
		// The counter is never made inactive, so its spawn point's components come on as soon as
		// they are added, after the collider is already there.
		var counter = new GameObject("Counter") { layer = LayerMask.NameToLayer("Clickable") };
		counter.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
		counter.transform.position = position;
		return counter.AddComponent<Shelter.ShelterCheckoutSpawnPoint>();
	}

	/// <summary>
	/// The player takes a part of each product, laid out before the pot, and puts it in the pot.
	/// </summary>
	internal static void PutInPot(Container pot, params int[] products)
	{
		// For each id in order, a product is created beside the pot at (-2, 0, 1.5·i) from its
		// centre: the first at (-2, 0, 0), the second at (-2, 0, 1.5). The player clicks it to
		// take a part, then drops that part in the pot. An empty list does nothing.
		for (int i = 0; i < products.Length; i++)
		{
			Product product = ProductsManager.Me.CreateProduct(products[i], pot.transform.position + new Vector3(-2f, 0f, 1.5f * i), Vector3.one);
			PlayerInput.ClickOn(product);
			// Waits up to 300 steps until the hand holds a ProductPart that has stopped moving.
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart held && !held.IsMoving, 300));
			// The part is captured now, so the wait below looks for this exact part in the pot.
			var part = (ProductPart)Player.Me.ActiveMovable;
			AimAtRim(pot);
			PlayerInput.Click();
			// Done when the pot holds the part and the hand is empty, within 300 steps.
			Assert.True(EngineLoop.StepUntil(() => pot.Parts.Contains(part) && Player.Me.ActiveMovable == null, 300));
		}
	}

	/// <summary>The player looks at the pot's near rim, beside what it holds, and takes the pot and puts it on the point.</summary>
	internal static void CarryPot(Container pot, SpawnPoint to)
	{
		// Returns without waiting for the pot to reach the point; callers such as Boil do that
		// waiting themselves.
		AimAtRim(pot);
		PlayerInput.Click();
		// Waits up to 300 steps until the hand holds this pot and it has stopped moving.
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pot && !pot.IsMoving, 300));
		PlayerInput.ClickOn(to);
	}

	/// <summary>The pot put on the hot plate is boiled by the knob turned on until what it holds is done, and off.</summary>
	internal static void Boil(Container pot, HeaterSpawnPoint hotPlate)
	{
		CarryPot(pot, hotPlate);
		Assert.True(EngineLoop.StepUntil(() => hotPlate.spawn == (IMovable)pot, 300));
		// The first click turns the knob on; the second click below, after the wait, turns it off.
		PlayerInput.ClickOn(hotPlate.sw);
		// Waits up to 3000 steps until every part's boiling thermal goodness averages at least
		// 100. For an empty pot, All is true at once.
		Assert.True(EngineLoop.StepUntil(() => pot.Parts.All(part => part.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBoiling) >= 100f), 3000));
		PlayerInput.ClickOn(hotPlate.sw);
	}

	/// <summary>
	/// Aims 0.12 from the pot's centre toward the camera, measured on the level. Camera (0, 1.6, 0)
	/// and pot (0, 1, 2) give a level offset of (0, 0, -2), so the aim is (0, 1, 1.88). If the
	/// camera is straight above the pot, normalized gives zero and the aim falls on the pot's
	/// centre.
	/// </summary>
	private static void AimAtRim(Container pot)
	{
		Vector3 toPlayer = Camera.main.transform.position - pot.transform.position;
		toPlayer.y = 0f;
		PlayerInput.AimAt(pot.transform.position + toPlayer.normalized * 0.12f);
	}

	/// <summary>
	/// Builds plant pot id as a clickable context object. It gets a watering spot 0.4 above, a
	/// seedling spot, soil whose trigger accepts poured water, and boosters.
	/// </summary>
	private static void PlantPotObject(int id)
	{
		var root = new GameObject("PlantPot" + id);
		root.SetActive(false);
		var context = root.AddComponent<ContextObjectData>();
		context.Type = ContextObjectsTypes.PlantPot;
		// Where a bottle is held to water the pot.
		context.StartObjectPosition = Part<Transform>(root, "WateringSpot");
		context.StartObjectPosition.localPosition = new Vector3(0f, 0.4f, 0f);
		var pot = root.AddComponent<Shelter.Farm.PlantPot>();
		// The id is not public, so it is written through Set.
		Set(pot, "id", id);
		// The pot's body, which the player clicks.
		root.layer = LayerMask.NameToLayer("Clickable");
		root.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.4f);
		Set(pot, "seedlingSpawnPoint", Part<SpawnPoint>(root, "SeedlingSpot"));
		// The soil, whose trigger takes the water poured on it.
		var soil = Part<Shelter.Farm.PlantPotContainer>(root, "Soil");
		var soilTrigger = soil.gameObject.AddComponent<BoxCollider>();
		soilTrigger.isTrigger = true;
		soilTrigger.size = new Vector3(0.4f, 0.2f, 0.4f);
		// Only this soil trigger counts as a valid hit for water poured on the soil.
		Set(soil, "virtualSphereHitValidColliders", new List<Collider> { soilTrigger });
		Set(pot, "plantPotContainer", soil);
		Set(pot, "plantPotBoosters", root.AddComponent<Shelter.Farm.PlantPotBoosters>());
		// Placed once built, so its parts go with it.
		root.transform.position = new Vector3(2f * id, 0f, 2f);
		root.SetActive(true);
	}

	private static void Indoors()
	{
		// The indoor scene's bounds are centred at the origin with a size of 10 by 5 by 10,
		// reaching 5 each way in x and z and 2.5 in y. All four scene parts share this object.
		var root = new GameObject("Indoors");
		root.SetActive(false);
		var area = root.AddComponent<Shelter.EnvironmentScene.EnvironmentSceneData>();
		var bounds = root.AddComponent<Shelter.EnvironmentScene.EnvironmentSceneBounds>();
		Set(bounds, "bounds", new Bounds(Vector3.zero, new Vector3(10f, 5f, 10f)));
		Set(area, "environmentSceneBounds", bounds);
		Set(area, "environmentSceneDisabler", root.AddComponent<Shelter.EnvironmentScene.EnvironmentSceneDisabler>());
		Set(area, "environmentSceneDeactivator", root.AddComponent<Shelter.EnvironmentScene.EnvironmentSceneDeactivator>());
		Set(area, "environmentSceneMipMapsController", root.AddComponent<Shelter.EnvironmentScene.EnvironmentSceneMipMapsController>());
		root.SetActive(true);
	}

	private static void PlayerObject()
	{
		// Builds the player on the "Player" tag and layer with a character controller, eyes and a
		// hand. Camera.main and FpsCamera.Me must already exist, which BuildKitchen ensures.
		var root = new GameObject("Player") { tag = "Player" };
		root.SetActive(false);
		root.layer = LayerMask.NameToLayer("Player");
		root.AddComponent<CharacterController>();
		var hand = new GameObject("Hand");
		var eyes = new GameObject("Eyes");
		eyes.transform.SetParent(root.transform);
		// The hand is first put under the root so it has a parent, then moved under the eyes
		// below.
		hand.transform.SetParent(root.transform);
		Player player = root.AddComponent<Player>();
		// The hand's spawn point is the player's only spawn point, which is where held things go.
		player.spawnPoints = new List<SpawnPoint> { hand.AddComponent<PlayerHandSpawnPoint>() };
		player.m_MouseLook = new MouseLook();
		Set(player, "cameraPoint", eyes.transform);
		// The eyes at a standing player's height; the camera looks from them, so that the player's look turns it and the
		// rifle's aim, and the hand holds things at them.
		player.normalStandHeight = 1.6f;
		Transform view = Camera.main.transform;
		// With false as the second argument, the camera and FpsCamera keep their local offsets,
		// and so sit exactly at the eyes.
		view.SetParent(eyes.transform, false);
		FpsCamera.Me.transform.SetParent(view, false);
		hand.transform.SetParent(eyes.transform, false);
		player.cameraShaking = eyes.AddComponent<CameraShaking>();
		var recoils = new List<CameraShaking.ShakingData>();
		// One entry per ShakingType value, each tipping the view 2 degrees about -x, so every kind
		// of shake has data.
		foreach (CameraShaking.ShakingType recoil in System.Enum.GetValues(typeof(CameraShaking.ShakingType)))
		{
			recoils.Add(new CameraShaking.ShakingData { shakingType = recoil, shakeAngle = new Vector3(-2f, 0f, 0f) });
		}
		Set(player.cameraShaking, "data", recoils);
		// The default position is a new, unparented object named "Door" at the world origin.
		player.playerDefaultPosition = new GameObject("Door").transform;
		player.rightHand = hand.transform;
		root.SetActive(true);
	}

	private static void Tutorial()
	{
		// Builds the shelter tutorial with two phases, its own popup, an empty unlock list and a
		// day-five phase with one step. It stays inactive until all fields are set.
		var root = new GameObject("Tutorial");
		root.SetActive(false);
		var tutorial = root.AddComponent<Shelter.Tutorial.ShelterTutorialController>();
		// An empty array, not null, so the tutorial unlocks no recipes when it ends.
		Set(tutorial, "RecipesToUnlockOnTutorialEnd", new int[0]);
		var phases = Part<Transform>(root, "Phases").gameObject;
		Set(tutorial, "tutorialPhasesParentObject", phases);
		// Two phases: the welcome popup read and closed, then a plant pot watered.
		var welcome = TutorialStep(phases, 1);
		// The welcome phase shows the welcome popup with this title key, and ends when that popup
		// is closed.
		Set(welcome.gameObject.AddComponent<Shelter.Tutorial.CSTSShelterShowTutorialWelcomePopup>(), "popupTitle", "shelterTut_1_1_0_popup_title");
		welcome.gameObject.AddComponent<Shelter.Tutorial.CSQCShelterConditionWelcomePopupClose>();
		var water = TutorialStep(phases, 2);
		// The watering phase ends once one plant has been watered.
		Set(water.gameObject.AddComponent<Shelter.Tutorial.CSQCShelterConditionPlantsWatered>(), "numberOfPlants", 1);
		// The watering phase opens with the watering tutorial's popup.
		Set(water.gameObject.AddComponent<Shelter.Tutorial.CSTSShelterShowPopup>(), "tutorialID", "shelter_tutorial_watering");
		var popup = Part<Shelter.GUI.GUIShelterPopup>(root, "Popup");
		Set(popup, "popupMsg", Part<AutoLocalizedTextMeshProUGUI>(popup.gameObject, "Message"));
		Set(popup, "popupTitleMsg", Part<AutoLocalizedTextMeshProUGUI>(popup.gameObject, "Title"));
		Set(popup, "popupImage", Part<UnityEngine.UI.Image>(popup.gameObject, "Image"));
		Set(popup, "closeButton", Part<UnityEngine.UI.Button>(popup.gameObject, "Close"));
		Set(popup, "msgScrollView", Part<UnityEngine.UI.ScrollRect>(popup.gameObject));
		// The popup is made inactive on its own object, so it stays hidden until the tutorial
		// shows it.
		popup.gameObject.SetActive(false);
		Set(tutorial, "shelterPopup", popup);
		var dayFive = Part<CS.Quests.QuestPhase>(root, "DayFive");
		// The day-five phase gets a single step child; nothing else is set on it.
		Part<CS.Quests.QuestStep>(dayFive.gameObject, "Step");
		Set(tutorial, "dayFiveMainPhase", dayFive);
		Set(tutorial, "dayFiveTrackersParent", Part<Transform>(root, "Trackers"));
		root.SetActive(true);
	}

	private static CS.Quests.QuestStep TutorialStep(GameObject phases, int id)
	{
		// Returns the step of a new phase named "Phase" plus id, placed under phases. The phase
		// itself is made inactive and left so by this method. The step has an empty description id
		// and no next steps; the caller adds its conditions to the step's object.
		var phase = new GameObject("Phase" + id);
		phase.SetActive(false);
		phase.transform.SetParent(phases.transform);
		phase.AddComponent<CS.Quests.QuestPhase>().ID = id;
		var step = Part<CS.Quests.QuestStep>(phase, "Step");
		Set(step, "descriptionID", "");
		Set(step, "nextSteps", new List<CS.Quests.QuestStep>());
		return step;
	}

	/// <summary>The player's left click on a thing: the button goes down, the thing gets the click, the button goes up.</summary>
	internal static void Click(Clickable target)
	{
		// The left button is held for one step, the target gets OnLeftClick directly while it is
		// down, and then the button is released with one more step.
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		target.OnLeftClick();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	/// <summary>
	/// The player clicks the pot with the water bottle in hand and holds the click while the bottle pours over it
	/// until it is watered, puts the bottle away with the right click and clicks again to cover the seedling set in it.
	/// </summary>
	internal static void WaterAndCover(PlantPot pot)
	{
		// The first click puts the player into the pot's context mode, which is asserted right
		// away.
		Click(pot);
		Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
		Input.SetMouseButton(0, true);
		// Holding the left button pours until the pot is watered, for up to 1200 steps.
		Assert.True(EngineLoop.StepUntil(() => pot.IsWatered, 1200));
		Input.SetMouseButton(0, false);
		// The right button is pressed for one step to put the bottle away; the context mode must
		// then end within 600 steps.
		Input.SetMouseButton(1, true);
		EngineLoop.Step();
		Input.SetMouseButton(1, false);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 600));
		// The second click, made out of context mode, covers the seedling, and the pot must then
		// report it buried.
		Click(pot);
		Assert.True(pot.IsBuried);
	}

	/// <summary>
	/// A potato seedling in the player's hand is set in the pot by a click, then watered with a bottle of water
	/// taken in the hand and covered; the bottle is put down.
	/// </summary>
	internal static Seedling PlantSeedling(PlantPot pot)
	{
		// The seedling is created straight into the player's main spawn point, so the click below
		// sets the held seedling in the pot.
		var seedling = (Seedling)Game.KitchenServices.ObjectsFactory.CreateDummy(4101, Player.Me.MainSpawnPoint, false, false);
		Click(pot);
		Assert.Same(seedling, pot.Seedling);
		// The bottle is created in the hand as well. The wait confirms it is held and has stopped
		// moving before watering starts.
		var water = (InfiniteFluidProduct)ProductsManager.Me.CreateProduct(4007, Player.Me.MainSpawnPoint, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)water && !water.IsMoving, 300));
		WaterAndCover(pot);
		// After watering, the bottle is thrown from the hand, and one step lets the throw begin.
		ActionsManager.Me.Throw(water);
		EngineLoop.Step();
		return seedling;
	}

	/// <summary>Sets a serialized field as the scene's inspector would.</summary>
	public static void Set(object target, string name, object value)
	{
		// Every serialized field in this class goes through CareerScene.Set, so fields are written
		// the same way as elsewhere in the tests.
		CareerScene.Set(target, name, value);
	}
}
