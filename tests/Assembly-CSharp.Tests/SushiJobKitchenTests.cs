/*
 * Builds a playable sushi kitchen in code on top of the shipped configuration, and runs
 * engine-level xUnit tests against it. SushiKitchen.Start flags the Sushi DLC as owned, boots the
 * game to its configurations and registers a builder for KitchenId. It then enters sushi mode
 * through GameManager, so the builder fills the loaded scene with managers, the player, a product
 * shelf, the kitchen GUI, a checkout stand and the customer managers. Most objects are made
 * inactive, wired through Part and Set, and only then activated, so their Unity enable-time code
 * sees the assigned fields. Phone and Door read the running scene (Door uses Player.Me), so they
 * must be called after Start. The tests then drive phases, orders, gacha, serving, level ups, day
 * end and achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleTix;
using System.Reflection;
using BC.GamingPlatforms;
using CS.GUI;
using Sushi;
using Sushi.GUI;
using Sushi.GUI.Notifications;
using Sushi.GUI.Phone;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts the game as example/ does, owns the Sushi DLC by the stand-in's test-only call, makes the
/// objects that the sushi kitchen scene holds and enters the mode as the menu does, on the shipped data.
/// </summary>
internal static class SushiKitchen
{
	/// <summary>
	/// The same name is registered as the scene's builder and passed to StartSushi; if the two
	/// differ, the builder never runs for the loaded kitchen.
	/// </summary>
	public const string KitchenId = "SushiKitchen";

	/// <summary>
	/// Starts the game with the Sushi DLC owned, up to the main menu: the sushi configuration is read from the shipped bundles.
	/// </summary>
	public static void StartGame()
	{
		// The platform is reset before the DLC flag is set, so ownership is set on fresh platform
		// state before Program.Main boots the game; the no-DLC test shows that without it the
		// Sushi configuration stays uninitialized.
		GamingPlatformManager.Reset();
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.SUSHI_DLC_NAME, true);
		EngineLoop.Reset();
		// Main must return 0, and StepUntil returns false if Program.MaxFrames pass before the
		// configurations report initialized, which fails the assertion instead of hanging.
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));
		Assert.True(Game.Configurations.Sushi.Initialized);
		// A fresh process has no player stats yet: they are made and registered with this game's saves.
		WI.PlayerStats.Reset();
	}

	/// <summary>
	/// Each call boots the game again through StartGame, so a second Start in one test begins from
	/// fresh player stats. The tutorial flag goes both to the scene builder and to StartSushi.
	/// </summary>
	public static SushiGameService Start(bool tutorial = false)
	{
		StartGame();

		new GameObject("GameManager").AddComponent<GameManager>().gameObject.AddComponent<QualityManager>();
		// The music object stays inactive until its three audio sources are assigned, then
		// survives the kitchen scene load through DontDestroyOnLoad.
		GameObject music = Inactive("MusicManager");
		MusicManager musicManager = music.AddComponent<MusicManager>();
		musicManager.RadiouAudio = music.AddComponent<AudioSource>();
		musicManager.RadioLocal = music.AddComponent<AudioSource>();
		// menuMusic is not public, so it is assigned by name through Set, as are the other
		// non-public fields below.
		Set(musicManager, "menuMusic", music.AddComponent<AudioSource>());
		music.SetActive(true);
		UnityEngine.Object.DontDestroyOnLoad(music);
		// The lambda captures tutorial, so the tutorial's stations are built only when this Start
		// call asked for the tutorial.
		SceneManager.RegisterSceneBuilder(KitchenId, scene =>
		{
			BuildKitchen();
			if (tutorial)
			{
				// What the tutorial's triggers watch: the stations, the door and the phone with its tutorial app.
				SushiJob4Tests.TutorialStations();
			}
		});

		GameManager.Me.StartSushi(KitchenId, tutorial, false);
		// Entering the mode is asynchronous. The loop waits up to 600 frames for the game to be
		// running with the kitchen GUI and its opening notification popup shown, then closes that
		// popup before the test goes on.
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame && GUIKitchen.Me != null && GUIKitchen.Me.sushi.NotificationPopup.IsActive, 600));
		GUIKitchen.Me.sushi.NotificationPopup.CloseWindow();
		// The notifications service hooks the game's events a frame after the game is on.
		EngineLoop.Step();
		EngineLoop.Step();
		// The service for the mode just entered, which every test drives.
		return Game.CurrentSushiGameService;
	}

	/// <summary>
	/// Runs the day's clock until the phase changes (the time stand-in advances real frames).
	/// </summary>
	public static void SkipPhase()
	{
		// The starting phase is captured once. Each stepped frame advances the day clock by 1 in
		// UpdateDayTime's units, until CurrentPhase differs from it or 2000 frames pass.
		SushiTimeManager time = Game.CurrentSushiGameService.SushiTime;
		SushiDayPhase phase = time.CurrentPhase;
		Assert.True(EngineLoop.StepUntil(() =>
		{
			time.UpdateDayTime(1f);
			return time.CurrentPhase != phase;
		}, 2000));
	}

	private static void BuildKitchen()
	{
		var setter = new GameObject("KitchenSceneSetter").AddComponent<KitchenSceneSetter>();
		setter.activeAfterLoad = new List<Behaviour>();
		setter.inactiveAfterLoad = new List<Behaviour>();
		setter.activeDuringLoad = new List<Behaviour>();
		setter.activeAfterLoadGameObjects = new List<GameObject>();
		setter.inactiveAfterLoadGameObjects = new List<GameObject>();
		setter.activeDuringLoadGameObjects = new List<GameObject>();
		setter.mainCam = new GameObject("Main Camera").AddComponent<Camera>();
		// The MainCamera tag lets Unity's Camera.main find this camera.
		setter.mainCam.tag = "MainCamera";
		setter.mainCam.gameObject.AddComponent<AudioListener>();
		// FpsCamera is activated only after its cameras and post-processing behaviour are
		// assigned. The post-processing behaviour gets a freshly created, empty profile, and the
		// UI camera also serves as the overlay effects camera.
		GameObject fps = Inactive("FpsCamera");
		var fpsCamera = fps.AddComponent<FpsCamera>();
		fpsCamera.normalCamera = setter.mainCam;
		fpsCamera.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		fpsCamera.overlayEffectsCamera = fpsCamera.uiCamera;
		fpsCamera.PostProcessSettings = fps.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		fpsCamera.PostProcessSettings.profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		fps.SetActive(true);
		new GameObject("ProductsManager").AddComponent<StandardProductsManager>();
		new GameObject("RecipesManager").AddComponent<RecipesManager>();
		// The player's moves take the scene's time, as in the career kitchen: a carried container's contents follow it.
		new GameObject("ActionsManager").AddComponent<ActionsManager>().defaultSpeedMod = 0.5f;
		new GameObject("ContextStrategyController").AddComponent<ContextStrategyController>();
		new GameObject("PhotoModeEffects").AddComponent<PhotoModeEffects>();
		new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
		new GameObject("EventsManager").AddComponent<EventsManager>();
		// The kitchen's hints, outlines and repair mode (with the shipped companies), which the player's actions ask about.
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("Outlines").AddComponent<CustomOutlineManager>();
		GameObject repair = Inactive("Repair");
		// Companies are loaded from Resources and sorted by ID, so the list order does not depend
		// on load order.
		repair.AddComponent<RepairCompanyList>().AvibleCompany.AddRange(Resources.LoadAll<RepairCompany>("RepairCompanies").OrderBy(c => c.ID));
		// Repair mode acts on the Clickable layer, the same layer the door from Door() is placed
		// on.
		repair.AddComponent<RepairMode>().repairableMask = LayerMask.GetMask("Clickable");
		repair.SetActive(true);
		// The skill system with the player's running perk, which the player asks about each frame.
		GameObject skills = Inactive("SkillSystem");
		// perks is a private list holding a single QuickSteps perk on the same object, set before
		// the object is activated.
		Set(skills.AddComponent<SushiSkillSystem>(), "perks", new List<BasicPerk> { skills.AddComponent<QuickSteps>() });
		skills.SetActive(true);
		GameObject mat = Inactive("RollingMat");
		var rollingMat = mat.AddComponent<RollingMat>();
		// The rolling mat's object is active but its component is disabled; its spawn point and
		// running logic are child objects.
		rollingMat.enabled = false;
		Set(rollingMat, "spawnPoint", Part<MakiStandSpawnPoint>(mat.transform));
		Set(rollingMat, "runningLogic", Part<RollingMatRunningLogic>(mat.transform));
		mat.SetActive(true);
		GameObject nigiriStand = Inactive("NigiriCreationStand");
		nigiriStand.AddComponent<NigiriCreationStand>().enabled = false;
		nigiriStand.SetActive(true);
		// The player is built inactive and tagged Player; it gets a CharacterController.
		GameObject player = Inactive("Player");
		player.AddComponent<CharacterController>();
		player.tag = "Player";
		var hand = Part<PlayerHandSpawnPoint>(player.transform);
		// The hand holds things in front of the player, clear of the player's body.
		hand.transform.localPosition = new Vector3(0.2f, 1.2f, 0.6f);
		var playerStand = player.AddComponent<Player>();
		// Player stays disabled after the object is activated; the scene setter enables it once
		// loading ends.
		playerStand.enabled = false;
		// The player comes to life once the kitchen is loaded.
		setter.activeAfterLoad.Add(playerStand);
		// The hand is the player's only spawn point.
		Set(playerStand, "spawnPoints", new List<SpawnPoint> { hand });
		playerStand.m_MouseLook = new MouseLook();
		playerStand.playerDefaultPosition = new GameObject("Player Start").transform;
		// The camera looks from the player's eyes, so that the player's look turns it.
		var eyes = new GameObject("Eyes").transform;
		eyes.SetParent(player.transform);
		// Eyes sit 1.6 above the player's root. With worldPositionStays false, the camera lands at
		// the eyes' origin and turns with them.
		eyes.localPosition = new Vector3(0f, 1.6f, 0f);
		setter.mainCam.transform.SetParent(eyes, false);
		// The hand's body, which it moves by when it follows a point.
		hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Set(playerStand, "cameraPoint", eyes);
		// The stand height is read from the eyes' local height (1.6), so changing one keeps the
		// two in agreement.
		playerStand.normalStandHeight = eyes.localPosition.y;
		player.SetActive(true);
		// Because += runs before each use, the three products sit at x = -1.2, 0 and 1.2 (from
		// -2.4 plus 1.2 each time), at height 0.5 and z = -3.
		float shelf = -2.4f;
		foreach (int id in new[] { 3000, 3010, 6002 })
		{
			// The shelf behind the player holds the rice, the fish and the nori that the kitchen sells.
			GameObject product = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, id.ToString()));
			product.transform.position = new Vector3(shelf += 1.2f, 0.5f, -3f);
			// The instance gets its product group from the common products configuration by the
			// same id; the ray test finds the fish on this shelf through its ID.
			product.GetComponent<Product>().group = Game.Configurations.Common.Products.GetProductByID(id);
		}

		// The GUI object stays inactive, and GUIKitchen disabled, until all its widgets are wired.
		GameObject gui = Inactive("GUIKitchen");
		var kitchenGui = gui.AddComponent<GUIKitchen>();
		kitchenGui.enabled = false;
		GUISushi sushiGui = gui.AddComponent<GUISushi>();
		kitchenGui.sushi = sushiGui;
		// The pause menu is parented under an object that is never activated, so it stays inactive
		// in the hierarchy.
		kitchenGui.pauseMenu = Part<CS.GUI.GUIPauseMenu>(Inactive("PauseMenu").transform);
		// Each name and value pair is assigned to the money monitor's field of that name after the
		// monitor is created.
		kitchenGui.money = Part<GUIMoneyMonitor>(gui.transform, ("canvasGroup", gui.AddComponent<CanvasGroup>()), ("bankText", Part<UnityEngine.UI.Text>(gui.transform)), ("cookbuck", Part<UnityEngine.UI.Image>(gui.transform)));
		kitchenGui.FadeController = Part<FadeController>(gui.transform);
		var popup = Part<GUISushiNotificationPopup>(gui.transform);
		Set(popup, "contentText", Part<AutoLocalizedTextMeshProUGUI>(popup.transform));
		Set(sushiGui, "notificationPopup", popup);
		var levelUp = Part<GUISushiLevelUpPopup>(gui.transform, ("closeButton", Part<UnityEngine.UI.Button>(gui.transform)),
			("supplierIcon", Part<UnityEngine.UI.Image>(gui.transform)), ("supplierMessage", Part<AutoLocalizedTextMeshProUGUI>(gui.transform)));
		// For each of the two unlock panels there is a new element template with an Image. The
		// value SpecialModeScene.Get returns for the panel's field name gets the popup as its
		// parent, the template, and a content parent.
		foreach (string panel in new[] { "unlockedElements", "unlockedIngredients" })
		{
			var element = Part<Sushi.GUI.LevelUpPopup.GUIUnlockedElement>(levelUp.transform);
			Set(element, "image", element.gameObject.AddComponent<UnityEngine.UI.Image>());
			Set(SpecialModeScene.Get<object>(levelUp, panel), "parentBehaviour", levelUp);
			Set(SpecialModeScene.Get<object>(levelUp, panel), "objectPrefab", element);
			Set(SpecialModeScene.Get<object>(levelUp, panel), "contentParent", Part<RectTransform>(levelUp.transform));
		}
		Set(sushiGui, "levelUpPopup", levelUp);
		// Notifications are parented under the controller's own transform; the level-up test finds
		// shown notifications there.
		var notifications = Part<GUINotificationsController>(gui.transform);
		Set(notifications, "genericNotificationPrefab", Notification());
		Set(notifications, "notificationsParent", notifications.transform);
		Set(notifications, "myCanvas", notifications.gameObject.AddComponent<Canvas>());
		Set(sushiGui, "notificationsController", notifications);
		Set(sushiGui, "daySummary", DaySummary(gui.transform));
		// The throw's bar, photo mode, control hints, the repair panel and the hover window with the Sushi panels.
		kitchenGui.throwProgressBar = (GUIRangeProgressBar)CareerScene.Widget(typeof(GUIRangeProgressBar), "ThrowProgress", gui.transform);
		kitchenGui.photoMode = (GUIPhotoModeBase)CareerScene.Widget(typeof(GUIPhotoModeBase), "PhotoMode", gui.transform);
		kitchenGui.tutorial = (GUITutorial)CareerScene.Widget(typeof(GUITutorial), "Tutorial", gui.transform);
		kitchenGui.repairMode = (GUIRepairMode)CareerScene.Widget(typeof(GUIRepairMode), "RepairMode", gui.transform);
		// Adding a RectTransform replaces the object's Transform; this happens before activation.
		gui.AddComponent<RectTransform>();
		gui.SetActive(true);
		// Each named hover panel is paired with the type of the widget built for it; the
		// toolWindow entry uses the generic tool hover.
		kitchenGui.hoverWindow = CareerScene.HoverWindow(("sushiProductHover", typeof(Sushi.GUI.Hovers.GUISushiProductHover)), ("sushiLimitedProductHover", typeof(Sushi.GUI.Hovers.GUISushiHoverLimitedProduct)),
			("sushiContainerHover", typeof(Sushi.GUI.Hovers.GUISushiContainerHover)), ("toolWindow", typeof(GUIHoverTool)));
		// The container panel's row is the template that its rows are cloned from.
		SpecialModeScene.Get<Component>(SpecialModeScene.Get<object>(kitchenGui.hoverWindow, "sushiContainerHover"), "productPrefab").gameObject.SetActive(false);

		// Slots 1 and 2 are regular and 3 and 4 special; the id passed to Slot also chooses which
		// checkout id constants it reads.
		GameObject checkout = Inactive("SushiCheckoutStand");
		var stand = checkout.AddComponent<SushiCheckoutStand>();
		Set(stand, "regularCheckoutSlots", new List<SushiCheckoutSlot> { Slot(checkout.transform, 1), Slot(checkout.transform, 2) });
		Set(stand, "specialCheckoutSlots", new List<SushiCheckoutSlot> { Slot(checkout.transform, 3), Slot(checkout.transform, 4) });
		// The counter stands across the street from where the customers come from.
		checkout.transform.position = new Vector3(0f, 0f, 100f);
		checkout.SetActive(true);

		GameObject npcs = Inactive("SushiNPCManager");
		var provider = Part<SushiCustomersProvider>(npcs.transform);
		// No points-of-interest chains: customers only have the street's two ends.
		Set(provider, "pointsOfInterestsChains", new List<SushiCustomersProvider.PointsOfInterestsChain>());
		// The street passes in front of the counter, where the regular customers turn to it.
		Transform west = new GameObject("Street West").transform;
		// Both ends of the street lie at z = 98, two metres short of the counter at z = 100, 60
		// metres apart.
		west.position = new Vector3(-30f, 0f, 98f);
		Transform east = new GameObject("Street East").transform;
		east.position = new Vector3(30f, 0f, 98f);
		Set(provider, "spawnSourcePositions", new List<Transform> { west });
		Set(provider, "spawnDestinationPositions", new List<Transform> { east });
		var regular = Part<SushiRegularCustomersController>(npcs.transform);
		// The regular controller sits at the world origin, so this box covers x from -3 to 3 and z
		// from 97 to 99. That is the stretch of street just in front of the counter.
		BoxCollider checkoutArea = regular.gameObject.AddComponent<BoxCollider>();
		checkoutArea.center = new Vector3(0f, 0f, 98f);
		checkoutArea.size = new Vector3(6f, 2f, 2f);
		Set(regular, "checkoutActiveArea", checkoutArea);
		// The list order below makes the regular controller index 0 and the special one index 1,
		// which the order test relies on.
		Set(regular, "uniqueId", 1);
		var special = Part<SushiSpecialCustomersController>(npcs.transform);
		Set(special, "uniqueId", 2);
		// The manager is added last, once its provider and both controllers exist, and the object
		// is activated only after they are assigned.
		var manager = npcs.AddComponent<SushiNPCManager>();
		Set(manager, "customersProvider", provider);
		Set(manager, "customersControllers", new List<SushiCustomersController> { regular, special });
		npcs.SetActive(true);
	}

	/// <summary>
	/// The kitchen's phone with the shop app: the shop view (a tab for each shop tab, the product and fish lists and the
	/// cart's counter) and the cart view (its list, total and buttons), whose rows are cloned from the scene's row templates.
	/// </summary>
	public static Baking.GUI.PhoneUI.PhoneController Phone()
	{
		// Each Phone call adds its own EventSystem object.
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		GameObject phone = Inactive("Phone");
		phone.AddComponent<Canvas>();
		phone.AddComponent<CanvasGroup>();
		phone.AddComponent<UnityEngine.UI.GraphicRaycaster>();
		var controller = phone.AddComponent<Baking.GUI.PhoneUI.PhoneController>();
		// Row templates live under this inactive object, so they are never shown themselves; only
		// their clones appear in the lists.
		Transform templates = Inactive("Templates").transform;
		templates.SetParent(phone.transform);
		// The app button template gets an icon image, a badge object and a text field for the
		// badge's count.
		var appButton = Part<Baking.GUI.PhoneUI.MobileAppButton>(templates, ("image", Part<UnityEngine.UI.Image>(templates)),
			("notification", new GameObject("Badge")), ("notificationsValue", Part<UnityEngine.UI.Text>(templates)));
		appButton.button = appButton.gameObject.AddComponent<UnityEngine.UI.Button>();
		Set(controller, "appButtonPrefab", appButton);
		Set(controller, "contentParent", Part<RectTransform>(phone.transform));
		Set(controller, "phoneAnimator", phone.AddComponent<Animator>());
		Set(controller, "arrowFillMask", Part<UnityEngine.UI.Image>(phone.transform));
		var cursorObject = new GameObject("VirtualCursor", typeof(RectTransform));
		cursorObject.transform.SetParent(phone.transform);
		var cursor = cursorObject.AddComponent<WorldSpaceVirtualCursor>();
		Set(cursor, "cursorImageTransform", Part<RectTransform>(cursor.transform));
		Set(controller, "virtualCursor", cursor);

		// The shop app gets an empty app data asset and a CanvasGroup; its two views are made by
		// View, each with static and movable content.
		var app = Part<SushiShopApp>(phone.transform);
		app.gameObject.AddComponent<CanvasGroup>();
		Set(app, "appData", ScriptableObject.CreateInstance<Baking.GUI.PhoneUI.MobileAppData>());
		var shop = View<SushiShopAppView>(app.transform);
		var tabs = Part<GUIShopTabs>(shop.transform, ("selectedTabDecorationTransform", Part<RectTransform>(shop.transform)));
		var tabButtons = new List<GUIShopTabButton>();
		// One tab button is made per ShopTab value, in enum order, each with its own tab set; an
		// enum of three values gives three buttons.
		foreach (ShopTab tab in Enum.GetValues(typeof(ShopTab)))
		{
			var tabButton = Part<GUIShopTabButton>(tabs.transform, ("tab", tab), ("iconImage", Part<UnityEngine.UI.Image>(tabs.transform)), ("newBadge", Part<UnityEngine.UI.Image>(tabs.transform)));
			tabButton.gameObject.AddComponent<UnityEngine.UI.Button>();
			tabButtons.Add(tabButton);
		}
		Set(tabs, "tabButtons", tabButtons);
		Set(shop, "tabs", tabs);
		Set(shop, "productsList", ProductsList(shop.transform, Row<GUIProductListItem>(templates)));
		// The fish list uses its own row template, which has two images that the product rows
		// lack.
		GUIFishListItem fishRow = Row<GUIFishListItem>(templates);
		Set(fishRow, "fishermanImage", Part<UnityEngine.UI.Image>(fishRow.transform));
		Set(fishRow, "beltImage", Part<UnityEngine.UI.Image>(fishRow.transform));
		Set(shop, "fishList", ProductsList(shop.transform, fishRow));
		Set(shop, "moneyText", Label(shop.transform));
		Set(shop, "cartCounter", Part<GUICartCounter>(shop.transform, ("countText", Label(shop.transform))));
		Set(shop, "showCartButton", Button(shop.transform, "Cart"));
		var cart = View<SushiCartAppView>(app.transform);
		Set(cart, "productsList", ProductsList(cart.transform, Row<GUIProductListItem>(templates)));
		Set(cart, "moneyText", Label(cart.transform));
		Set(cart, "priceText", Label(cart.transform));
		Set(cart, "buyButton", Button(cart.transform, "Buy"));
		Set(cart, "backButton", Button(cart.transform, "Back"));
		Set(cart, "clearButton", Button(cart.transform, "Clear"));
		// The shop view opens first; the cart view is reached through the shop's cart button.
		Set(app, "defaultAppView", shop);
		Set(app, "allAppViews", new List<Baking.GUI.PhoneUI.MobileAppView> { shop, cart });
		// The tutorial app, which plays a tutorial's video with its subtitles.
		var tutorials = Part<Sushi.GUI.Phone.Tutorial.TutorialApp>(phone.transform);
		tutorials.gameObject.AddComponent<CanvasGroup>();
		Set(tutorials, "appData", ScriptableObject.CreateInstance<Baking.GUI.PhoneUI.MobileAppData>());
		var tutorialViewObject = new GameObject("TutorialView", typeof(RectTransform));
		tutorialViewObject.transform.SetParent(tutorials.transform);
		var tutorialView = tutorialViewObject.AddComponent<Sushi.GUI.Phone.Tutorial.TutorialAppView>();
		Set(tutorialView, "staticContent", Part<RectTransform>(tutorialViewObject.transform));
		Set(tutorialView, "movableContent", Part<RectTransform>(tutorialViewObject.transform));
		Set(tutorialView, "videoPlayer", tutorialView.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>());
		var tutorialList = (Sushi.GUI.Phone.Tutorial.GUIListView)CareerScene.Widget(typeof(Sushi.GUI.Phone.Tutorial.GUIListView), "List", tutorialView.transform);
		// The categories panel and the grids controller are plain objects, not components, so they
		// are created with new and filled through Set.
		var categories = new Sushi.GUI.Phone.Tutorial.CategoriesListPanel();
		Set(categories, "parentBehaviour", tutorialList);
		Set(categories, "objectPrefab", CareerScene.Widget(typeof(Sushi.GUI.Phone.Tutorial.GUICategoryButton), "Category", templates));
		Set(categories, "contentParent", Part<RectTransform>(tutorialList.transform));
		Set(tutorialList, "categoriesListPanel", categories);
		var grids = new Sushi.GUI.Phone.Tutorial.TutorialGridsController();
		Set(grids, "contentParent", Part<RectTransform>(tutorialList.transform));
		Set(grids, "gridTemplate", CareerScene.Widget(typeof(Sushi.GUI.Phone.Tutorial.GUITutorialsGrid), "Grid", templates));
		Set(grids, "blockTemplate", CareerScene.Widget(typeof(Sushi.GUI.Phone.Tutorial.GUITutorialBlock), "Block", templates));
		Set(tutorialList, "gridsController", grids);
		Set(tutorialView, "listView", tutorialList);
		var fullView = (Sushi.GUI.Phone.Tutorial.GUIFullView)CareerScene.Widget(typeof(Sushi.GUI.Phone.Tutorial.GUIFullView), "Video", tutorialView.transform);
		// The true argument also finds inactive children. The subtitles are deactivated while
		// their visibility controller and its CanvasGroup are attached, then reactivated so their
		// enable-time code sees the controller.
		var subtitles = fullView.GetComponentInChildren<Shelter.GUI.GUISubtitles>(true);
		subtitles.gameObject.SetActive(false);
		var subtitlesVisibility = subtitles.gameObject.AddComponent<CS.GUI.CanvasGroupVisibilityControllerMono>();
		Set(subtitlesVisibility, "canvasGroup", subtitles.gameObject.AddComponent<CanvasGroup>());
		Set(subtitles, "subtitleVisibilityController", subtitlesVisibility);
		subtitles.gameObject.SetActive(true);
		Set(tutorialView, "fullView", fullView);
		Set(tutorials, "defaultAppView", tutorialView);
		Set(tutorials, "allAppViews", new List<Baking.GUI.PhoneUI.MobileAppView> { tutorialView });
		// The phone lists the shop app first, then the tutorial app.
		Set(controller, "apps", new List<Baking.GUI.PhoneUI.MobileApp> { app, tutorials });
		phone.SetActive(true);
		return controller;
	}

	private static T View<T>(Transform app) where T : Baking.GUI.PhoneUI.MobileAppView
	{
		return Part<T>(app, ("staticContent", Part<RectTransform>(app)), ("movableContent", Part<RectTransform>(app)));
	}

	/// <summary>
	/// Each list gets its own canvas, raycaster and dynamic scroll view. Its default item factory
	/// is given the row template to clone.
	/// </summary>
	private static GUIShopProductsList ProductsList(Transform view, DSV.Defaults.DSVItem row)
	{
		var list = Part<GUIShopProductsList>(view);
		// The RectTransform replaces the child's plain Transform.
		list.gameObject.AddComponent<RectTransform>();
		Set(list, "canvas", list.gameObject.AddComponent<Canvas>());
		Set(list, "raycaster", list.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>());
		Set(list, "dynamicScrollView", list.gameObject.AddComponent<DSV.DynamicScrollView>());
		var factory = list.gameObject.AddComponent<DSV.Defaults.DSVDefaultItemFactory>();
		Set(factory, "itemPrefab", row);
		Set(list, "factory", factory);
		return list;
	}

	/// <summary>
	/// A row of a shop list: the product's name and icon, its price, the count with its less and more buttons, and the
	/// button that puts it in the cart.
	/// </summary>
	private static T Row<T>(Transform templates) where T : GUIShopListItem<ProductListItemData>
	{
		// The row is named after its component type and made with a RectTransform, under the
		// templates object.
		var row = new GameObject(typeof(T).Name, typeof(RectTransform));
		row.transform.SetParent(templates);
		Transform r = row.transform;
		T item = row.AddComponent<T>();
		// Each of the five image fields gets its own child Image.
		foreach (string image in new[] { "mainBackground", "iconBackground", "productIcon", "currencyImage", "newIndicator" })
		{
			Set(item, image, Part<UnityEngine.UI.Image>(r));
		}
		Set(item, "productName", Part<AutoLocalizedTextMeshProUGUI>(r));
		Set(item, "priceText", Label(r));
		Set(item, "countText", Label(r));
		Set(item, "addCartButton", Button(r, "Add"));
		Set(item, "lessButton", Button(r, "Less"));
		Set(item, "moreButton", Button(r, "More"));
		return item;
	}

	private static UnityEngine.UI.Button Button(Transform parent, string name)
	{
		var button = Part<UnityEngine.UI.Button>(parent);
		button.gameObject.name = name;
		// Setting image gives the button its target graphic on the same child object.
		button.image = button.gameObject.AddComponent<UnityEngine.UI.Image>();
		return button;
	}

	/// <summary>
	/// The kitchen's door, a step from the player's place, where the parcels are taken in while the player stands in its
	/// trigger, around the player's place.
	/// </summary>
	public static CS.InteractableDoor.InteractableDoorController Door()
	{
		GameObject door = Inactive("Door");
		// The door is on the Clickable layer, the layer repair mode's mask also uses.
		door.layer = LayerMask.NameToLayer("Clickable");
		door.AddComponent<BoxCollider>();
		// The door stands 1.5 to the player's -x. The doorstep trigger is placed exactly at the
		// player's position, so the player starts inside it; Player.Me must already exist, so
		// Start comes first.
		door.transform.position = Player.Me.transform.position + new Vector3(-1.5f, 0f, 0f);
		var doorstep = new GameObject("Doorstep");
		doorstep.transform.SetParent(door.transform);
		doorstep.transform.position = Player.Me.transform.position;
		doorstep.AddComponent<BoxCollider>().isTrigger = true;
		var parcels = door.AddComponent<SushiDoorParcelInteraction>();
		Set(parcels, "playerTrigger", doorstep.AddComponent<PlayerTrigger>());
		var controller = door.AddComponent<CS.InteractableDoor.InteractableDoorController>();
		// The parcel interaction is the door's only interaction, and the door has no clickable
		// colliders.
		Set(controller, "doorInteractions", new List<CS.InteractableDoor.DoorInteraction> { parcels });
		Set(controller, "clickableColliders", new List<Collider>());
		door.SetActive(true);
		return controller;
	}

	/// <summary>
	/// Fields are assigned in the order given, so a name given twice keeps the last value.
	/// </summary>
	private static T Part<T>(Transform parent, params (string name, object value)[] fields) where T : Component
	{
		T part = Part<T>(parent);
		foreach ((string name, object value) in fields)
		{
			Set(part, name, value);
		}
		return part;
	}

	private static TMPro.TextMeshProUGUI Label(Transform parent)
	{
		return Part<TMPro.TextMeshProUGUI>(parent);
	}

	private static Sushi.GUI.GUISushiDishRatingControl Rating(Transform parent)
	{
		return Part<Sushi.GUI.GUISushiDishRatingControl>(parent, ("image", Part<UnityEngine.UI.Image>(parent)), ("label", Part<AutoLocalizedTextMeshProUGUI>(parent)));
	}

	private static Sushi.GUI.DaySummary.GUISushiDaySummary DaySummary(Transform gui)
	{
		// The money, dishes and common blocks are each built with their labels, then handed to the
		// main view and the window.
		var window = Part<Sushi.GUI.DaySummary.GUISushiDaySummary>(gui);
		Transform w = window.transform;
		var money = Part<Sushi.GUI.DaySummary.GUISushiDaySummaryMoneyInfo>(w, ("incomeLabel", Label(w)), ("expensesLabel", Label(w)), ("balanceLabel", Label(w)), ("totalMoneyLabel", Label(w)));
		var dishes = Part<Sushi.GUI.DaySummary.GUISushiDaySummaryDishesInfo>(w, ("specialCustomersLabel", Label(w)), ("regularCustomersLabel", Label(w)));
		var common = Part<Sushi.GUI.DaySummary.GUISushiDaySummaryCommonInfo>(w, ("moneyInfo", money), ("dishesInfo", dishes), ("gainedExpLabel", Label(w)),
			("dayCounterLabel", Label(w)), ("averageRatingControl", Rating(w)), ("commentLabel", Part<AutoLocalizedTextMeshProUGUI>(w)));
		// The dish template is a root object, not under the window, so the day-end test counts
		// only dish controls spawned under the main view.
		GameObject dishTemplate = Inactive("DishControl");
		Transform d = dishTemplate.transform;
		var basicInfo = Part<Sushi.GUI.GUISushiDishBasicInfo>(d, ("headerLabel", Part<AutoLocalizedTextMeshProUGUI>(d)), ("customerTypeLabel", Part<AutoLocalizedTextMeshProUGUI>(d)),
			("expRewardLabel", Label(d)), ("durationLabel", Label(d)), ("moneyRewardLabel", Label(d)), ("iconImage", Part<UnityEngine.UI.Image>(d)), ("ratingControl", Rating(d)));
		// The dish control's fields are set before its object is activated.
		var dishControl = dishTemplate.AddComponent<Sushi.GUI.DaySummary.GUISushiDaySummaryDishControl>();
		Set(dishControl, "basicInfo", basicInfo);
		Set(dishControl, "selectButton", Part<ExtendableButton>(d));
		dishTemplate.SetActive(true);
		var mainView = Part<Sushi.GUI.DaySummary.GUISushiDaySummaryMainView>(w, ("commonInfo", common), ("dishControlPrefab", dishControl));
		Set(mainView, "dishControlsParent", mainView.transform);
		var finish = Part<Sushi.GUI.DaySummary.GUISushiDaySummaryFinishPopup>(w, ("confirmButton", Part<UnityEngine.UI.Button>(w)), ("cancelButton", Part<UnityEngine.UI.Button>(w)));
		Set(window, "mainView", mainView);
		Set(window, "finishPopup", finish);
		// The blur moves between the window and the finish popup, which are given as its default
		// and popup parents.
		Set(window, "blur", new GameObject("Blur"));
		Set(window, "blurDefaultParent", w);
		Set(window, "blurPopUpActiveParent", finish.transform);
		Set(window, "finishDayButton", Part<UnityEngine.UI.Button>(w));
		return window;
	}

	private static SushiCheckoutSlot Slot(Transform stand, int id)
	{
		var slot = Part<SushiCheckoutSlot>(stand);
		// The counter's places stand a metre apart.
		slot.transform.localPosition = new Vector3(id, 0f, 0f);
		Set(slot, "uniqueId", id);
		Set(slot, "navMeshAgentTarget", slot.transform);
		// The counter's place for the customer's plate, numbered as the game's checkouts are.
		var place = Part<SushiCheckoutSpawnPoint>(slot.transform);
		// Ids 1 and 2 read REGULAR_CHECKOUTS_IDS at 0 and 1; ids 3 and 4 read
		// SPECIAL_CHECKOUTS_IDS at 0 and 1. For example, id 4 takes SPECIAL_CHECKOUTS_IDS[1]. Ids
		// below 1 index before the arrays' start.
		place.id = id < 3 ? SushiConsts.REGULAR_CHECKOUTS_IDS[id - 1] : SushiConsts.SPECIAL_CHECKOUTS_IDS[id - 3];
		var plate = Part<SpawnPoint>(place.transform);
		// The plate's spawn point accepts the sushi main plate as a destination.
		plate.movableDestinations.Add(MovableDestination.SushiMainPlate);
		place.spawnPoints = new List<SpawnPoint> { plate };
		Set(slot, "slotSpawnPoints", new List<SushiCheckoutSpawnPoint> { place });
		return slot;
	}

	private static GUINotification Notification()
	{
		// The title text is the template's first child; the level-up test reads titles through
		// GetComponentInChildren, which finds that child first.
		var template = new GameObject("Notification");
		var notification = template.AddComponent<GUINotification>();
		Set(notification, "titleTextUGUI", Part<AutoLocalizedTextMeshProUGUI>(template.transform));
		Set(notification, "subtitleTextUGUI", Part<AutoLocalizedTextMeshProUGUI>(template.transform));
		Set(notification, "contentTextUGUI", Part<AutoLocalizedTextMeshProUGUI>(template.transform));
		Set(notification, "image", Part<UnityEngine.UI.Image>(template.transform));
		Set(notification, "canvasGroup", template.AddComponent<CanvasGroup>());
		Set(notification, "transformToAnimate", template.AddComponent<RectTransform>());
		return notification;
	}

	private static GameObject Inactive(string name)
	{
		var gameObject = new GameObject(name);
		// Components added while the object is inactive wait for SetActive(true) before their
		// Unity start-up code runs, which lets callers assign fields first.
		gameObject.SetActive(false);
		return gameObject;
	}

	private static T Part<T>(Transform parent) where T : Component
	{
		// The child is named after its component type; under an inactive parent it stays inactive
		// in the hierarchy until the parent is activated.
		var part = new GameObject(typeof(T).Name);
		part.transform.SetParent(parent);
		return part.AddComponent<T>();
	}

	internal static void Set(object target, string name, object value)
	{
		// Assignment by field name is forwarded to CareerScene.Set.
		CareerScene.Set(target, name, value);
	}
}

/// <summary>
/// xUnit does not run tests of one collection in parallel, which these tests need because they
/// share the engine's global state.
/// </summary>
[Collection("Engine")]
public class SushiJobKitchenTests : IDisposable
{
	public void Dispose()
	{
		// Resetting the platform clears the DLC ownership a test set, before the next test starts.
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// The field is read from the controller's base type as a non-public instance dictionary. Each
	/// value's public data field is cast to T, and a value of another type throws. The iterator is
	/// lazy, so each Any or Count reads the dictionary again.
	/// </summary>
	private static IEnumerable<T> Spawned<T>(SushiCustomersController controller)
	{
		var customers = (System.Collections.IDictionary)controller.GetType().BaseType
			.GetField("spawnedCustomersData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
		foreach (object record in customers.Values)
		{
			yield return (T)record.GetType().GetField("data").GetValue(record);
		}
	}

	private static bool Unlocked(string achievement)
	{
		// Only the out flag is used; the call's own result is ignored.
		GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(achievement, out bool unlocked);
		return unlocked;
	}

	[Fact]
	public void WithoutTheDlcTheSushiConfigurationStaysUninitializedAndItsBundlesAreSkipped()
	{
		// No DLC is flagged here, so the game boots with the Sushi content not owned.
		GamingPlatformManager.Reset();
		EngineLoop.Reset();
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));

		Assert.False(Game.Configurations.Sushi.Initialized);
		// Without the DLC, the Sushi recipes stay null, no product group carries the sushi content
		// id and the sushi_prefabs bundle is not loaded. No error is logged while these are
		// skipped.
		Assert.Null(Game.Configurations.Sushi.Recipes.SushiRecipes);
		Assert.Empty(Game.Configurations.Common.Products.GetProductGroupsByContentID("sushi"));
		Assert.False(Game.AssetBundles.IsAssetBundleLoaded("sushi_prefabs"));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheShippedFishOnTheShelfAFilletAPlateAndTheKnifeAreHoveredAndTakenInHandThroughTheRay()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		// The fish comes from the shelf built by BuildKitchen; the fillet, plate and knife are
		// created in front of the player at x = 1, -1 and 0.
		Product fish = ProductsManager.Me.ProductsInScene.First(p => p.ID == 3010);
		ProductPart fillet = Career2CheckoutTests.Part(3010, new Vector3(1f, 0f, 2f));
		Container plate = Game.KitchenServices.ObjectsFactory.CreateContainer(100, new Vector3(-1f, 0f, 2f), Vector3.one, Quaternion.identity);
		Tool knife = Game.KitchenServices.ObjectsFactory.CreateTool(201, new Vector3(0f, 0f, 2f), Quaternion.identity, Vector3.one);

		PlayerInput.AimAt(fish);
		Assert.Same(fish, Game.KitchenServices.KitchenInput.CurrentHovered);
		PlayerInput.Click();
		// Clicking the shelf product gives a part with the same ID, not the shelf product itself;
		// the wait ends once that part has stopped moving into the hand.
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart part && part.ID == 3010 && !part.IsMoving, 300));
		// The part is thrown to free the hand before the fillet, plate and knife are each hovered,
		// taken and thrown in turn.
		CareerHoverTests.Throw();
		foreach (Component thing in new Component[] { fillet, plate, knife })
		{
			CareerHoverTests.HoverTakeAndThrow(thing);
		}
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDayOpensWithCustomersOrderingTheShippedSetsAndARegularWithAPreferredIngredient()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		var orders = new List<int>();
		// Every created order's id is collected from here on.
		sushi.Orders.OrderCreated += orders.Add;
		var controllers = TemporalSingleton<SushiNPCManager>.Me.CustomersControllers;

		// The day opens in Preparation with no orders; only after SkipPhase moves it to Regular do
		// customers and orders appear.
		Assert.Equal(SushiDayPhase.Preparation, sushi.SushiTime.CurrentPhase);
		Assert.Empty(orders);
		SushiKitchen.SkipPhase();
		Assert.Equal(SushiDayPhase.Regular, sushi.SushiTime.CurrentPhase);
		// The wait ends once two orders exist and the regular controller has spawned at least one
		// customer, or fails after 2000 frames.
		Assert.True(EngineLoop.StepUntil(() => orders.Count == 2 && Spawned<RegularCustomerBehaviourData>(controllers[0]).Any(), 2000));

		// Both special slots get a customer, each with an order for the one set whose recipes are unlocked at start.
		Assert.All(orders, id => Assert.True(sushi.Orders.TryGetOrderData(id, out SushiOrderData order) && order.Set.RecipeId == 3150));
		Assert.Equal(2, Spawned<SpecialCustomerBehaviourData>(controllers[1]).Count());
		// The regular customer prefers a fish cut of an unlocked recipe: salmon for nigiri or for maki.
		Assert.Contains(Spawned<RegularCustomerBehaviourData>(controllers[0]).First().preferredIngredientId, new[] { 3011, 3012 });
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheOrdersArchiveShowsAServedOrdersTimeAndAnExpiredOrderAsExpired()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.Start();
		// The tile is built with no parent.
		var tile = (Sushi.GUI.Phone.Orders.GUIOrderDishTile)CareerScene.Widget(typeof(Sushi.GUI.Phone.Orders.GUIOrderDishTile), "Tile", null);
		var time = SpecialModeScene.Get<AutoLocalizedTextMeshProUGUI>(tile, "timeLabel");

		tile.SetData(0, new Sushi.GUI.Phone.Orders.OrderDishTileData(1, 83f));
		// A positive time is shown through FormatTime, for example 83 seconds as FormatTime(83f);
		// a negative time such as -1 shows Expired.
		Assert.Equal(Sushi.GUI.Phone.Orders.GUIOrderTile.FormatTime(83f), time.text);
		tile.SetData(1, new Sushi.GUI.Phone.Orders.OrderDishTileData(2, -1f));
		Assert.Equal("Expired", time.text);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void GachaDrawsSpendTheStartingPointsOnUnlockingOrUpgradingShippedRecipesUntilThePointsRunOut()
	{
		using var errors = new LoggedErrors();
		// A tutorial start gives 5 gacha points. The next Start boots a fresh game, which gives
		// 10.
		Assert.Equal(5, SushiKitchen.Start(tutorial: true).PlayerStats.GachaPoints);
		SushiGameService sushi = SushiKitchen.Start();
		Assert.Equal(10, sushi.PlayerStats.GachaPoints);
		Assert.True(sushi.PlayerStats.CanPlayGacha());

		var results = new List<GachaResult> { sushi.PlayerStats.PlayGacha(0, 4), sushi.PlayerStats.PlayGacha(0, 4) };

		// Two draws with the same arguments take 10 points down to 2, so each costs 4, and a third
		// draw with only 2 left yields None.
		Assert.Equal(2, sushi.PlayerStats.GachaPoints);
		Assert.Equal(GachaResultType.None, sushi.PlayerStats.PlayGacha(0, 4).Type);
		foreach (GachaResult result in results)
		{
			// The common and rare pool: salmon nigiri and maki are unlocked at start and can be upgraded;
			// salmon sashimi needs only salmon, which is unlocked, so it can be unlocked; tuna is not sold yet.
			Assert.True(result.Type == GachaResultType.Unlock || result.Type == GachaResultType.Upgrade);
			Assert.Contains(result.Recipe.RecipeId, new[] { 3101, 3103, 3105 });
			Assert.True(sushi.Recipes.IsUnlocked(result.Recipe));
		}
		// A recipe at level 1 counts as no upgrade; each level above 1 counts once. Every draw
		// adds exactly one unlock or one upgrade level, so the two draws total 2.
		int upgrades = new[] { 3101, 3103, 3105 }.Sum(id => Math.Max(0, sushi.Recipes.GetRecipeUpgradeLevel(id) - 1));
		int unlocks = results.Count(x => x.Type == GachaResultType.Unlock);
		Assert.Equal(2, upgrades + unlocks);
		// Only 3105 can be unlocked here, so its recipe badge shows exactly when some draw was an
		// unlock.
		Assert.Equal(unlocks > 0, sushi.Notifications.HasBadge(BadgeType.SushiRecipe, 3105));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AGuaranteedPrizeUnlocksWhatIsLeftToUnlockAndThenUpgradesByTheConfiguredAmount()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		var lottery = new GachaLottery();
		// Levels of the two recipes unlocked at start, before any draw.
		int before = new[] { 3101, 3103 }.Sum(sushi.Recipes.GetRecipeUpgradeLevel);

		GachaResult unlock = lottery.Run(0, true);
		GachaResult upgrade = lottery.Run(0, true);

		// Only salmon sashimi is left to unlock among the common and rare recipes whose products are sold.
		Assert.Equal(GachaResultType.Unlock, unlock.Type);
		Assert.Equal(3105, unlock.Recipe.RecipeId);
		Assert.True(unlock.UsedGuaranteedPrize);
		Assert.Equal(GachaResultType.Upgrade, upgrade.Type);
		// After the unlock, 3105 adds level 1, and the guaranteed upgrade adds the configured 2 to
		// some recipe.
		Assert.Equal(before + 1 + 2, new[] { 3101, 3103, 3105 }.Sum(sushi.Recipes.GetRecipeUpgradeLevel));
		// Without points or a guaranteed prize, the draw yields no recipe.
		Assert.Null(lottery.Run(5, false).Recipe);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ALevelUpUnlocksTheTunaNigiriAndThePhonesRecipeBadgeAndNotificationsFollow()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		var counterObject = new GameObject("RecipesAppBadge");
		var count = new GameObject("Count").AddComponent<TMPro.TextMeshProUGUI>();
		var counter = counterObject.AddComponent<Sushi.GUI.Phone.GUIBadgeNotificationsCounter>();
		SushiKitchen.Set(counter, "counterObject", count.gameObject);
		SushiKitchen.Set(counter, "countText", count);
		SushiKitchen.Set(counter, "badgeTypes", new List<BadgeType> { BadgeType.SushiRecipe, BadgeType.SetRecipe });
		// One frame lets the counter read the badge state; with no badges its count object is
		// hidden.
		EngineLoop.Step();
		Assert.False(count.gameObject.activeSelf);

		sushi.PlayerStats.AddExp(120);

		// 120 exp reaches level 1 with 20 left over, so that level took 100. Gacha points rise
		// from 10 to 15.
		Assert.Equal(1, sushi.PlayerStats.CurrentLevel);
		Assert.Equal(20, sushi.PlayerStats.AccumulatedExp);
		Assert.Equal(15, sushi.PlayerStats.GachaPoints);
		Assert.True(sushi.Recipes.IsUnlocked(Game.Configurations.Sushi.Recipes.GetSushiRecipe(3102)));
		Assert.True(ProductsManager.Me.IsProductUnlocked(3021));
		Assert.False(ProductsManager.Me.IsProductUnlocked(3020));
		Assert.True(sushi.Notifications.HasBadge(BadgeType.SushiRecipe, 3102));
		Assert.True(sushi.Notifications.HasBadge(BadgeType.SetRecipe, 3152));
		// One recipe badge and one set badge give a count of 2; clearing the recipe badge leaves
		// 1.
		Assert.True(count.gameObject.activeSelf);
		Assert.Equal("2", count.text);

		sushi.Notifications.ClearBadge(BadgeType.SushiRecipe, 3102);
		Assert.Equal("1", count.text);
		var titles = new List<string>();
		Transform shown = GUIKitchen.Me.sushi.NotificationsController.transform;
		// The titles are collected again each frame, up to 600 frames, until exactly two
		// notifications are shown.
		Assert.True(EngineLoop.StepUntil(() =>
		{
			titles.Clear();
			foreach (GUINotification notification in shown.GetComponentsInChildren<GUINotification>())
			{
				titles.Add(notification.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text);
			}
			return titles.Count == 2;
		}, 600));
		Assert.Contains(Localization.Get("sushi_notification_levelUp_title"), titles);
		Assert.Contains(Localization.Get("sushi_notification_recipe_title"), titles);
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// The plate's first dish matches the shipped recipe, and served to the regular order it scores full and is paid.
	/// </summary>
	private static void ServedAsRecipe(SushiGameService sushi, Container plate, int recipeId)
	{
		// The plate's first dish element must match the very configuration object for the recipe
		// among all the shipped recipes. Then it must be served to a regular order, score 100
		// within three decimals, and earn money.
		Assert.Same(Game.Configurations.Sushi.Recipes.GetSushiRecipe(recipeId),
			Sushi.DishEvaluation.DishEvaluationMethods.GetMatchingSushiRecipe(Sushi.DishEvaluation.DishEvaluationMethods.GetDishData(plate).DishElements[0],
				Game.Configurations.Sushi.Recipes.SushiRecipes));
		Assert.True(sushi.DishServe.TryServeRegularDish(3010, plate, out RegularDishServeResult served));
		Assert.Equal(100f, served.DishEvaluationData.Score, 3);
		Assert.True(served.MoneyReward > 0);
	}

	private static ProductPart Piece(int productId, float quantity, Transform plate)
	{
		ProductGroup group = ProductsManager.Me.GetProductGroup(productId);
		var piece = new GameObject(group.name).AddComponent<SushiProductPart>();
		// The part's stats are cloned from its group at the given quantity, with one thermal area.
		// The caller must also add the part to the container's parts list.
		piece.stats = group.stats.CloneToPartStats(productId, group.type, quantity);
		piece.stats.thermalGoodness.CreateArea(true);
		piece.transform.SetParent(plate);
		return piece;
	}

	[Fact]
	public void AServedDishIsEvaluatedAndPaidAndADishThatIsNotTheOrderedSetOrIsBurntIsRefused()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		SushiKitchen.SkipPhase();
		var plate = new GameObject("Plate").AddComponent<Container>();
		plate.parts.Add(Piece(3011, 20f, plate.transform));
		plate.parts.Add(Piece(3011, 20f, plate.transform));
		// The order moves to pending and then to active, so TryServeOrderDish meets an active
		// order.
		int order = sushi.Orders.CreateRandomOrderWithUnlockedSet();
		sushi.Orders.SetOrderPending(order);
		sushi.Orders.SetOrderActive(order);
		float cash = WI.PlayerStats.Me.Cash;

		// The order is for the salmon set (two nigiri and a maki): two slices of salmon sashimi are not it.
		Assert.False(sushi.DishServe.TryServeOrderDish(order, plate, out _));
		Assert.True(sushi.Orders.TryGetOrderState(order, out SushiOrderState state));
		// A refused dish leaves the order active.
		Assert.Equal(SushiOrderState.Active, state);

		// A regular customer who prefers salmon takes it, scored without a recipe, and pays double.
		Assert.True(sushi.DishServe.TryServeRegularDish(3010, plate, out RegularDishServeResult served));
		Assert.Equal(80f, served.DishEvaluationData.Score, 3);
		Assert.True(served.MoneyReward > 0);
		Assert.Equal(cash + served.MoneyReward, WI.PlayerStats.Me.Cash, 3);
		// Total exp equals this one reward, because no exp was earned before it in this game.
		Assert.Equal(served.ExpReward, sushi.PlayerStats.TotalExp);

		plate.parts[0].stats.thermalGoodness.CreateArea(true);
		// Setting boiling to 200 on the first slice makes the regular serve fail on the same
		// plate.
		plate.parts[0].stats.thermalGoodness.SetAverageValue(GoodnesType.ThermalBoiling, 200f);
		Assert.False(sushi.DishServe.TryServeRegularDish(3010, plate, out _));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASalmonStripServedAloneIsAnAddonScoredByTheShippedWeightsAndPaid()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		SushiKitchen.SkipPhase();
		var plate = new GameObject("Plate").AddComponent<Container>();
		plate.parts.Add(Piece(3012, 20f, plate.transform));
		float cash = WI.PlayerStats.Me.Cash;

		// A strip is no sashimi cut and no roll: an addon, which no recipe matches, scored from the base without a recipe.
		Assert.True(sushi.DishServe.TryServeRegularDish(3010, plate, out RegularDishServeResult served));
		Assert.IsType<Sushi.DishEvaluation.DishAddon>(Sushi.DishEvaluation.DishEvaluationMethods.GetDishData(plate).DishElements.Single());
		// Without a recipe the addon scores 80, the same as the sashimi slices above.
		Assert.Equal(80f, served.DishEvaluationData.Score, 3);
		Assert.Equal(cash + served.MoneyReward, WI.PlayerStats.Me.Cash, 3);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ANigiriShapedFromSeasonedRiceWithWasabiAndASalmonSliceIsTheShippedSalmonNigiriAndIsPaid()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		SushiKitchen.SkipPhase();
		ProductGroup rice = ProductsManager.Me.GetProductGroup(Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId);
		ProductGroup wasabi = ProductsManager.Me.GetProductGroup(SushiConsts.GRATED_WASABI_PRODUCT_ID);
		// Rice as the cooker hands it out: one area, boiled through.
		ProductPartStats cookedRice = rice.stats.CloneToPartStats(rice.id, rice.type, 20f);
		cookedRice.thermalGoodness.CreateArea(true);
		// The rice is set to the configured cooked-rice boiling value before the nigiri is spawned
		// from it.
		cookedRice.thermalGoodness.SetAverageValue(GoodnesType.ThermalBoiling, SushiConsts.COOKED_RICE_THERMAL_BOILING_VALUE);
		Nigiri nigiri = SushiHelpers.SpawnNigiri(Vector3.zero, cookedRice);
		Assert.False(nigiri.HasProperShape);
		// PerformShape is called once per frame until the shape is proper, for up to 600 frames.
		Assert.True(EngineLoop.StepUntil(() =>
		{
			nigiri.PerformShape();
			return nigiri.HasProperShape;
		}, 600));
		Assert.True(nigiri.CanAddWasabi());
		nigiri.AddWasabi(wasabi.stats.CloneToPartStats(wasabi.id, wasabi.type, 2f), false);
		// Adding wasabi ends shaping, so the salmon slice is attached to a finished base.
		Assert.False(nigiri.CanShape());
		nigiri.AttachProductPart(Piece(3011, 20f, nigiri.transform), false);
		var plate = new GameObject("Plate").AddComponent<Container>();
		plate.parts.Add(nigiri);

		ServedAsRecipe(sushi, plate, 3101);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void APieceOfAMakiRolledFromSeasonedRiceAndASalmonStripIsTheShippedSalmonMakiAndIsPaid()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		SushiKitchen.SkipPhase();
		var plate = new GameObject("Plate").AddComponent<Container>();
		// The roll for one product count gives the maki prefab used below.
		Assert.True(Game.Configurations.Sushi.SushiMaki.TryGetMakiDataByProductCount(1, out var roll));

		// A piece of what the rolling mat hands over once rolled and cut: the roll of the configured size,
		// with a sixth of the mat's rice and salmon strip (the knife makes six pieces of a one-filling roll).
		Maki maki = UnityEngine.Object.Instantiate(roll.MakiPrefab.LoadAsset<GameObject>().GetComponent<Maki>());
		// One piece holds a sixth of each amount: 40/6 ≈ 6.67 of rice and 20/6 ≈ 3.33 of strip.
		// Its stats are sized 60/6 = 10, their sum. SetFillingMaterials runs after the rice,
		// filling and stats are set.
		maki.SetRiceData(new List<SushiProductData> { SushiProductDataUtils.GetProductData(Piece(3005, 40f / 6f, plate.transform)) }, 0.9f);
		maki.AddAttachedProduct(SushiProductDataUtils.GetProductData(Piece(3012, 20f / 6f, plate.transform)));
		ProductGroup makiGroup = ProductsManager.Me.GetProductGroup(maki.UniqueId);
		maki.stats = makiGroup.stats.CloneToPartStats(maki.UniqueId, makiGroup.type, 60f / 6f);
		maki.SetFillingMaterials();
		plate.parts.Add(maki);

		Assert.Equal(MakiSize.OneIngredient, Game.Configurations.Sushi.SushiMaki.GetMakiSizeByProductId(maki.ID));
		// Six cuts for a one-ingredient roll, matching the sixths used above.
		Assert.Equal(6, Game.Configurations.Sushi.MakiCuts.GetNumberOfCutProductsForNumberIngredients(1));
		ServedAsRecipe(sushi, plate, 3103);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AtTheDaysEndTheSummaryShowsTheDayAndTheNextDayStartsAfterASave()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		var plate = new GameObject("Plate").AddComponent<Container>();
		plate.parts.Add(Piece(3011, 20f, plate.transform));
		Assert.True(sushi.DishServe.TryServeRegularDish(3010, plate, out _));
		// The plate is destroyed once served, so it takes no part in the day's end.
		UnityEngine.Object.DestroyImmediate(plate.gameObject);
		bool saved = false;
		Game.SaveLoadManager.Saved += () => saved = true;

		// Ending the day opens the summary. Closing it starts the next-day routine, which the test
		// waits on to finish, and a save follows.
		sushi.DayFlow.EndDay();
		var summary = GUIKitchen.Me.sushi.DaySummary;
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 600));
		// The summary lists the day's one served dish.
		Assert.Single(summary.GetComponentsInChildren<Sushi.GUI.DaySummary.GUISushiDaySummaryDishControl>());
		// The archive's first day holds exactly one regular dish id.
		Assert.Single(sushi.DataArchive.GetDayData(1).Dishes.RegularDishIds);
		summary.CloseWindow();
		Assert.True(EngineLoop.StepUntil(() => !sushi.SushiDayFlow.DuringNextDayCoroutine, 600));

		Assert.Equal(2, sushi.SushiTime.CurrentDay);
		Assert.True(saved);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void UnlockingTheLegendaryRecipeUnlocksTheGachaGuruAndEveryRecipeTheSushiMaster()
	{
		using var errors = new LoggedErrors();
		SushiGameService sushi = SushiKitchen.Start();
		Assert.False(Unlocked("DLC_SUSHI_GACHA_GURU"));

		// Unlocking 3106 alone unlocks the gacha achievement; the master achievement needs every
		// configured recipe, including those unlocked at start.
		sushi.Recipes.UnlockRecipe(3106);
		Assert.True(Unlocked("DLC_SUSHI_GACHA_GURU"));
		Assert.False(Unlocked("DLC_SUSHI_SUSHI_MASTER"));

		foreach (SushiRecipe recipe in Game.Configurations.Sushi.Recipes.SushiRecipes)
		{
			sushi.Recipes.UnlockRecipe(recipe.RecipeId);
		}
		Assert.True(Unlocked("DLC_SUSHI_SUSHI_MASTER"));
		Assert.Empty(errors.All);
	}
}
