/*
 * Exercises special game modes in scenes built by CareerScene and SpecialModeScene. A Yelper event
 * gives the next order fixed modifiers. A PelneLor challenge serves a dish, picks up a star and
 * ends on its clock. A chaos-tool firecracker blows up near a cup. The Cooking Ninja arcade
 * minigame is scored by simulated mouse swipes. The Superhot menu shows recipe tiles with
 * leaderboard scores. The helpers set up the scene objects each mode looks up. Tests that need a
 * DLC mark it owned with SetDlcOwnedForTests before starting the mode.
 */
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using WI;
using Xunit;

[Collection("Engine")]
public class SpecialJobs2Tests
{
	[Fact]
	public void AYelperVisitingAOneStarKitchenTakesAnOrderAndGivesItTheShippedModifiers()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// Fame level 1 makes this a one-star kitchen for the Yelper event.
		PlayerStats.Me.fameLevel = 1;

		// The event starts without a recipe. The next order must be attached to it explicitly,
		// which AnyEventsWithoutRecipes confirms before and after.
		EventsManager.Me.InvokeEvent("Yelper");

		Assert.True(EventsManager.Me.AnyEventsWithoutRecipes);
		Recipe recipe = Game.Configurations.Common.Recipes.GetRecipesByContentID("base").First();
		var order = new RecipesManager.RecipeStart(recipe.ID, 0f);
		Assert.True(EventsManager.Me.SetRecipeToRandomEvent(order));
		// Two steps let the event apply its modifiers to the order object after it is attached.
		EngineLoop.Step(2);
		Assert.Equal(1.2f, order.modifiers.profitModifier);
		Assert.Equal(1.66f, order.modifiers.fameModifierSuccess);
		Assert.False(EventsManager.Me.AnyEventsWithoutRecipes);
		Assert.Empty(errors.All);
	}

	// The PelneLor kitchen's objects: the challenge's manager, its clock and star overlay with the
	// summary and the dish's result window, the stars' controller and the counter checkout.
	internal static void PelneLorRoom()
	{
		SpecialModeScene.Add<PelneLorManager>("PelneLor");
		var summary = CareerScene.Make<GUIPelneLorSummary>("Summary",
			("victoryInfo", new GameObject("Victory")), ("defeatInfo", new GameObject("Defeat")),
			("collectedStarsValue", SpecialModeScene.Add<Text>("Stars")), ("timeLeftText", SpecialModeScene.Add<Text>("Time left")),
			("exitButton", SpecialModeScene.Add<Button>("Exit")), ("continueButton", SpecialModeScene.Add<Button>("Continue")),
			("winAnimator", SpecialModeScene.Add<Animator>("Win")), ("defeatAnimator", SpecialModeScene.Add<Animator>("Lose")), ("contentAnimator", SpecialModeScene.Add<Animator>("Content")));
		// The summary and tutorial start inactive, and the challenge shows them itself when they
		// are needed.
		summary.gameObject.SetActive(false);
		var tutorial = SpecialModeScene.Add<GUISlideShow>("Tutorial");
		tutorial.gameObject.SetActive(false);
		// The dish result window is parented to the kitchen GUI and gets its mistakes list wired
		// through Career2CheckoutTests.Mistakes before it is hidden.
		var dish = (GUIDishSummaryWithMistakes)CareerScene.Widget(typeof(GUIDishSummaryWithMistakes), "Dish", GUIKitchen.Me.transform);
		Career2CheckoutTests.Mistakes(SpecialModeScene.Get<GUIMistakesV2>(dish, "mistakes"));
		dish.gameObject.SetActive(false);
		CareerScene.Make<PelneLorUI>("PelneLor UI", ("timerAnim", SpecialModeScene.Add<Animator>("Timer")), ("starAnim", SpecialModeScene.Add<Animator>("Star")),
			("timerText", SpecialModeScene.Add<Text>("Timer text")), ("timerBG", SpecialModeScene.Add<Image>("Timer back")), ("timeAndStarsFader", SpecialModeScene.Add<CanvasGroup>("Fader")),
			("summaryWindow", summary), ("tutorial", tutorial), ("checkoutWindow", dish));
		// Four places for a star in the kitchen, and one that a star creator (say, a broken camera) reveals.
		var special = new SpecialStarGroup();
		CareerScene.Set(special, "SpawnPositions", new List<SpecialStar> { new SpecialStar { Transform = new GameObject("Under the camera").transform, ID = 1 } });
		var places = new List<Vector3> { new Vector3(1f, 1f, 0f), new Vector3(2f, 1f, 0f), new Vector3(3f, 1f, 0f), new Vector3(4f, 1f, 0f) };
		// The four standard positions are where the challenge lays out the stars that can be
		// picked up at the start. The special group's star stays hidden unless something reveals
		// it.
		CareerScene.Make<StarsController>("Stars", ("StandardStarsPosition", places), ("SpecialStarGroups", new List<SpecialStarGroup> { special }),
			("starCounter", CareerScene.Make<GUIStarCounter>("Star counter", ("textCounter", SpecialModeScene.Add<Text>("Counter")))));
		FpsCamera.Me.overlayEffectsCamera.gameObject.AddComponent<UnityStandardAssets.CinematicEffects.DepthOfField>();
		SpecialModeScene.Notifications();
		// The checkout counter stands at (-3, 0, 3), away from the star positions along the x axis
		// at height 1.
		Career2CheckoutTests.Counter(new Vector3(-3f, 0f, 3f));
	}

	[Fact]
	public void APelneLorChallengeOrdersItsDishesCountsStarsForADishAndAPickedUpStarAndEndsWhenTheClockRunsOut()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(PelneLorRoom);
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.PELNELOR_DLC_NAME, true);

		// The PelneLor DLC is marked owned first, so the challenge starts instead of being locked.
		GameManager.Me.StartPelneLor("PelneLorKitchen", 10, 10, false, false);
		// Loading the kitchen takes many frames. The wait ends once the recipes manager exists and
		// has issued the first order, with up to 2000 steps allowed.
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me != null && RecipesManager.Me.currentRecipes.Count > 0, 2000));
		Assert.Equal(GameState.PelneLor, GameManager.Me.GameState);
		Recipe order = RecipesManager.Me.currentRecipes.Single();
		Assert.Equal("pelnelor", Game.Configurations.Common.Recipes.GetContentId(order.ID));
		Assert.Equal(600f, PelneLorManager.StartingTime);
		// Game time below the 600-second start shows that the clock was already running while the
		// kitchen loaded.
		Assert.True(PelneLorManager.GameTime < 600f);

		// A plate with a chicken breast served at the counter: scored from what is on it, its stars counted,
		// and the next order comes; the counter takes the next plate.
		Container plate = Career2CheckoutTests.Utensil(100, new Vector3(1f, 0f, 0f));
		Career2CheckoutTests.Put(plate, Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f)));
		Recipes.RecipeScoreData score = Career2CheckoutTests.Serve(CheckoutStand.Me.SpawnPoint, plate, PelneLorUI.Me.CheckoutWindow);
		Assert.Equal(order.ID, score.ID);
		Assert.True(score.stars > 0);
		// Stars earned from a dish are half its score stars, rounded by Mathf.RoundToInt. For
		// example, 4 score stars earn 2, and 3 score stars earn 2 because 1.5 rounds to the even
		// 2.
		Assert.Equal(Mathf.RoundToInt(score.stars / 2f), StarsController.Me.MyEarnedStar);
		PelneLorUI.Me.CheckoutWindow.CloseWindow();
		// Closing the result window lets the next order arrive within 10 steps.
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > 0, 10));
		Container next = Career2CheckoutTests.Utensil(100, new Vector3(1f, 0f, 0f));
		next.OnLeftClick();
		// The click sends the plate to the player's hands. The test waits until it is held and has
		// stopped moving before the counter is used.
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == next && !next.IsMoving, 300));
		CheckoutStand.Me.SpawnPoint.OnLeftClick();
		// Clicking the counter's spawn point with a plate in hand brings the tablet to the
		// player's position, which shows that the counter accepts the next plate.
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player, 300));
		Assert.Empty(errors.All);

		// The stars laid out in the kitchen at the start: a click picks one up.
		StarPickup[] stars = Object.FindObjectsOfType<StarPickup>();
		// Only the four standard positions get stars. The special group's star is never revealed
		// in this test.
		Assert.Equal(4, stars.Length);
		int earned = StarsController.Me.MyEarnedStar;
		stars[0].OnLeftClick();
		Assert.Equal(earned + 1, StarsController.Me.MyEarnedStar);
		// A picked-up star adds one earned star and is also counted separately from the stars
		// earned by dishes.
		Assert.Equal(1, StarsController.Me.StarPickUpCount);

		// Half a second left is about 30 steps at 60 per second. The 200-step wait leaves room for
		// the end-of-challenge sequence.
		PelneLorManager.GameTime = 0.5f;
		var summary = SpecialModeScene.Get<GUIPelneLorSummary>(PelneLorUI.Me, "summaryWindow");
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 200));
		// The summary shows the earned stars over 10.
		Assert.Equal(StarsController.Me.MyEarnedStar + "/10", SpecialModeScene.Get<Text>(summary, "collectedStarsValue").text);
	}

	[Fact]
	public void TheChaosToolsFirecrackerModeShootsALitFirecrackerThatBlowsUpAndPushesWhatIsNear()
	{
		using var errors = new LoggedErrors();
		CareerScene.Sandbox();
		// The chaos tool DLC is owned and a FireManager with the shipped fire data is present, so
		// the firecracker can start.
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.CHAOS_TOOL_DLC_NAME, true);
		CareerScene.Make<FireManager>("Fire", ("_data", Resources.Load<FireData>("FireData/FireData")));
		GUIKitchen.Me.customCursors = SpecialModeScene.Add<CustomCursorsController>("Cursors");
		// The cursor controller exists for lookups but is disabled, so it does not run its own
		// updates.
		GUIKitchen.Me.customCursors.enabled = false;
		var tip = SpecialModeScene.Add<SpawnPoint>("Chaos tool tip");
		tip.transform.position = new Vector3(0f, 1f, 0f);
		var modeObject = new GameObject("Firecracker mode");
		modeObject.SetActive(false);
		// The firecracker mode is looked up by name in the assembly that defines ChaosTool and
		// added as an ObjectShootChaosToolMode, so the test needs only that base type.
		var mode = (CS.ChaosTool.ObjectShootChaosToolMode)modeObject.AddComponent(typeof(CS.ChaosTool.ChaosTool).Assembly.GetType("CS.ChaosTool.FireCrackerChaosToolMode"));
		CareerScene.Set(mode, "chaosToolTipSpawnpoint", tip);
		// The mode's object was inactive until the tip spawn point was set, so the mode starts
		// with its tip assigned.
		modeObject.SetActive(true);
		// A cup on the table beside the tool's tip.
		var cup = new GameObject("Cup");
		cup.transform.position = new Vector3(0.5f, 1f, 0f);
		cup.AddComponent<BoxCollider>();
		var body = cup.AddComponent<Rigidbody>();
		// One step registers the cup's collider and rigidbody before the shot.
		EngineLoop.Step();

		mode.HandleLeftClick();

		Firecracker firecracker = Object.FindObjectOfType<Firecracker>();
		Assert.NotNull(firecracker);
		// Lit as it leaves the tip, it blows up (on the fuse or on hitting the cup) and is gone.
		Assert.True(EngineLoop.StepUntil(() => firecracker == null, 400));
		// Any velocity on the cup shows that the blast pushed nearby bodies.
		Assert.True(body.velocity.magnitude > 0f);
		Assert.Empty(errors.All);
	}

	// The sandbox's arcade machine, clicked to start the Cooking Ninja minigame (its tutorial hint
	// already seen), with the GUI's score display and popup and the scene's event system.
	private static CookingNinjaMinigameManager StartCookingNinja()
	{
		// Marking the Cooking Ninja hint as already seen stops the tutorial hint from interrupting
		// the start.
		PlayerPrefs.SetInt("Hintorial_" + HintorialType.CookingNinja, 1);
		CareerScene.Sandbox();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var popup = (CS.GUI.Popups.GUIPopup)CareerScene.Widget(typeof(CS.GUI.Popups.GUIPopup), "Popup", GUIKitchen.Me.transform);
		popup.gameObject.SetActive(false);
		// The UI gets score texts and a hidden popup, which the minigame later uses as its
		// game-over window.
		GUIKitchen.Me.cookingNinjaUI = CareerScene.Make<CookingNinjaUI>("Cooking ninja UI",
			("currentScoreText", SpecialModeScene.Add<TMPro.TextMeshProUGUI>("Score")), ("bestScoreText", SpecialModeScene.Add<TMPro.TextMeshProUGUI>("Best")), ("popup", popup));
		// The machine is built inactive with a trigger-type context object, its manager and its
		// trigger. It is activated once complete and stepped once before it is clicked.
		var machine = new GameObject("Arcade machine") { layer = 9 };
		machine.SetActive(false);
		machine.transform.position = new Vector3(0f, 1f, 2f);
		machine.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		machine.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.CookingNinjaMinigameTrigger;
		var manager = machine.AddComponent<CookingNinjaMinigameManager>();
		var trigger = machine.AddComponent<CookingNinjaMinigameTrigger>();
		machine.SetActive(true);
		EngineLoop.Step();

		// The mouse rests at the top of the screen, above the thrown objects.
		Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height - 1f, 0f));
		PlayerInput.ClickOn(trigger);
		return manager;
	}

	private static NinjaSliceable.SliceableType Type(NinjaSliceable item)
	{
		// Reads the item's private "type" field through the scene helper.
		return SpecialModeScene.Get<NinjaSliceable.SliceableType>(item, "type");
	}

	// The next thrown object of the type with no other object beside it, which the mouse swipes
	// down across and back up.
	private static void SwipeAcross(NinjaSliceable.SliceableType type)
	{
		NinjaSliceable item = null;
		// Gives an object's horizontal screen position, which is used to keep a swipe from
		// crossing two objects.
		float X(NinjaSliceable s) => Camera.main.WorldToScreenPoint(s.transform.position).x;
		// The wait ends on the first object of the wanted type whose screen x is more than a sixth
		// of the screen height from every other object. On a 1080-pixel screen the gap is 180
		// pixels. Up to 1200 steps are allowed.
		Assert.True(EngineLoop.StepUntil(() => (item = Object.FindObjectsOfType<NinjaSliceable>().FirstOrDefault(s => Type(s) == type
			&& Object.FindObjectsOfType<NinjaSliceable>().All(o => o == s || Mathf.Abs(X(o) - X(s)) > Screen.height / 6f))) != null, 1200));
		Vector3 point = Camera.main.WorldToScreenPoint(item.transform.position);
		// The mouse moves from the top row to an eighth of the screen height below the object (135
		// pixels on 1080), then back up. One step per point draws a vertical stroke through the
		// object's position.
		foreach (float y in new[] { Screen.height - 1f, point.y - Screen.height / 8f, Screen.height - 1f })
		{
			Input.SetMousePosition(new Vector3(point.x, y, 0f));
			EngineLoop.Step();
		}
	}

	[Fact]
	public void TheSandboxsCookingNinjaMachineStartsTheMinigameOnAClickAndAMouseSwipeAcrossAThrownFruitScoresIt()
	{
		using var errors = new LoggedErrors();
		CookingNinjaMinigameManager manager = StartCookingNinja();
		try
		{
			SwipeAcross(NinjaSliceable.SliceableType.Regular);

			// One regular object sliced gives a score of 1, and the UI shows the same value as
			// text.
			Assert.Equal(1, manager.CurrentScore);
			Assert.Equal("1", SpecialModeScene.Get<TMPro.TextMeshProUGUI>(GUIKitchen.Me.cookingNinjaUI, "currentScoreText").text);
		}
		finally
		{
			// The player steps away from the machine.
			ContextStrategyController.Me.CloseCurrentContext();
		}
		// The context is closed in the finally block so a failed swipe cannot leave the minigame
		// open for later tests.
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ACookingNinjaGameIsOverWhenTheMouseSwipesAcrossItsBombAndItsExitLeavesTheMachine()
	{
		using var errors = new LoggedErrors();
		CookingNinjaMinigameManager manager = StartCookingNinja();
		// A regular object is scored first, so the high score check compares against a nonzero
		// score.
		SwipeAcross(NinjaSliceable.SliceableType.Regular);

		SwipeAcross(NinjaSliceable.SliceableType.Bomb);

		// The game-over popup is up, the thrown objects are cleared and the score is kept as the best.
		var popup = SpecialModeScene.Get<CS.GUI.Popups.GUIPopup>(GUIKitchen.Me.cookingNinjaUI, "popup");
		Assert.True(popup.IsActive);
		// One more step lets the cleared objects finish being destroyed before the scene is
		// searched.
		EngineLoop.Step();
		Assert.Empty(Object.FindObjectsOfType<NinjaSliceable>());
		// On game over the current score is stored as the best under COOKING_NINJA_HIGHSCORE.
		Assert.Equal(manager.CurrentScore, PlayerPrefs.GetInt("COOKING_NINJA_HIGHSCORE"));
		// The popup's cancel button leaves the machine, which ends the context mode.
		SpecialModeScene.Get<TextButton>(popup, "btnCancel").onClick.Invoke();
		Assert.False(ContextStrategyController.Me.IsCurrentContextMode);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheSuperhotMenuShowsATileForEachShippedRecipeWithThePlayersBestScoreFromItsBoard()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var recipes = Game.Configurations.Common.Recipes.GetRecipesByContentID("superhot");
		// The score is submitted to the first recipe's leaderboard, named by the recipe prefix
		// plus the recipe ID. The other recipes have no score.
		GamingPlatformManager.Leaderboards.SubmitScore(new GPSimpleLeaderboardSubmit(LeaderboardsManager.recipeLeaderboardPrefix + recipes[0].ID, 4200));
		// The menu's Superhot window: a tile prefab, the grid and its scroll view.
		GUISuperhotElement element = SpecialModeScene.RecipeTilePrefab();
		var scroll = SpecialModeScene.Add<ScrollRect>("Scroll");
		var grid = SpecialModeScene.Add<GridLayoutGroup>("Grid");
		grid.transform.SetParent(scroll.transform);
		grid.constraintCount = 4;
		// The tile prefab, grid content and scroll view are wired by field name, along with one
		// background sprite for the tiles.
		var superhot = CareerScene.Make<GUISuperhot>("Superhot", ("elementPrefab", element), ("contentParent", grid.GetComponent<RectTransform>() ?? grid.gameObject.AddComponent<RectTransform>()),
			("scrollTracker", new GUIJoystickScrollViewUpdater()), ("scrollView", scroll), ("availableBackgroundForElements", new List<Sprite> { Sprite.Create(null, new Rect(), Vector2.zero) }));

		superhot.Show(() => { }, null);
		// Five steps give the window time to create the tiles and fill in their scores.
		EngineLoop.Step(5);

		GUISuperhotElement[] tiles = grid.GetComponentsInChildren<GUISuperhotElement>();
		// The tiles appear in the same order as the superhot recipes in the configuration, one per
		// recipe.
		Assert.Equal(recipes.Select(r => r.ID), tiles.Select(t => t.Recipe.ID));
		Assert.Equal("4200", SpecialModeScene.Get<AutoLocalizedText>(tiles[0], "txtPersonalScore").text);
		// A recipe with no submitted score shows "-" as its personal score.
		Assert.Equal("-", SpecialModeScene.Get<AutoLocalizedText>(tiles[1], "txtPersonalScore").text);
		Assert.Empty(errors.All);
	}
}
