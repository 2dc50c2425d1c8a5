using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SpecialChristmasDinnerStartTests
{
	private const int Potato = 2;
	private const int Carrot = 4;
	private const int Salt = 7;

	// A window of the kitchen's GUI, closed.
	private static T Closed<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	// The dinner's objects in the Christmas kitchen: its manager and modules, two seats, the
	// ordering window and the summary.
	private static void DinnerRoom()
	{
		SpecialModeScene.Add<ChristmasDinnerManager>("Dinner");
		SpecialModeScene.Add<ChristmasDinnerRecipesManager>("Dinner recipes");
		SpecialModeScene.Add<ChristmasDinnerCheckoutManager>("Dinner checkout");
		SpecialModeScene.Add<ChristmasDinnerTimeModule>("Dinner clock");
		var toggle = new GameObject("Filter");
		toggle.AddComponent<Toggle>();
		var window = CareerScene.Make<ChristmasDinnerOrderingWindowUI>("Ordering window",
			("exitButton", SpecialModeScene.Add<Button>("Exit")), ("orderButton", SpecialModeScene.Add<Button>("Order")),
			("preferenceProductIcon", SpecialModeScene.Add<Image>("Preference")), ("guestIcon", SpecialModeScene.Add<Image>("Guest")),
			("preferenceNameText", SpecialModeScene.Add<AutoLocalizedText>("Preference name")),
			("christmasDinnerOrderToggleEventHandler", toggle.AddComponent<ChristmasDinnerOrderToggleEventHandler>()),
			("scrollbar", SpecialModeScene.Add<Scrollbar>("Scrollbar")));
		window.gameObject.SetActive(false);
		CareerScene.Make<ChristmasDinnerOrderingWindowManager>("Ordering", ("christmasDinnerOrderingWindowUI", window), ("christmasDinnerOrderingWindowPanel", SpecialModeScene.Add<RectTransform>("Orders")));
		var summary = CareerScene.Make<ChristmasDinnerSummaryUI>("Summary",
			("dinnerScoreValueText", SpecialModeScene.Add<TextMeshProUGUI>("Dinner score")), ("totalScoreValueText", SpecialModeScene.Add<TextMeshProUGUI>("Total score")),
			("restartButton", SpecialModeScene.Add<Button>("Restart")), ("exitButton", SpecialModeScene.Add<Button>("Exit summary")), ("leaderboardsButton", SpecialModeScene.Add<Button>("Boards")),
			("guestWindows", new List<ChristmasDinnerGuestSummaryUI>()));
		summary.gameObject.SetActive(false);
		CareerScene.Make<ChristmasDinnerUI>("Dinner UI", ("summary", summary), ("defeat", Closed<ChristmasDinnerDefeatUI>("Defeat")));
		CareerScene.Make<ChristmasDinnerFrozenUI>("Frost", ("frozenTexture", SpecialModeScene.Add<Image>("Frost image")));
		SpecialModeScene.Add<SpecialOrderIcon>("Special order icon");
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		GUIKitchen.Me.boxOfStuff = Closed<GUIBoxOfStuff>("Box of stuff");
		GUIKitchen.Me.pauseMenu = Closed<GUIPauseMenu>("Pause menu");
		SpecialModeScene.Notifications();

		// The guests' manager and the seats wake after the other modules (their execution order).
		SpecialModeScene.Add<ChristmasDinnerGuestsManager>("Guests");
		// Each seat stands at the table, its plate's place on the table in front of the guest.
		for (int i = 0; i < 2; i++)
		{
			var seat = new GameObject("Seat " + i);
			seat.SetActive(false);
			seat.transform.position = new Vector3(i * 2f - 1f, 0.3f, 3f);
			var place = SpecialModeScene.Add<SpawnPoint>("Plate place " + i);
			place.gameObject.layer = 9;
			place.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
			place.transform.SetParent(seat.transform);
			place.transform.localPosition = new Vector3(0f, -0.6f, -1f);
			CareerScene.Set(seat.AddComponent<ChristmasDinnerGuestSeat>(), "id", i);
			seat.SetActive(true);
		}
	}

	// The player clicks the thing (or the point of it given) and puts what comes into the hand (of a pile of pieces, the
	// one the look meets first) where the click lands, stepping back out of a context the drop opens.
	private static IMovable Carry(IMovable thing, Component onto, Vector3? at = null)
	{
		PlayerInput.AimAt(at ?? ((Component)thing).GetComponentsInChildren<Collider>().First(c => !c.isTrigger && c.enabled).bounds.center);
		PlayerInput.Click();
		IMovable held = null;
		Assert.True(EngineLoop.StepUntil(() => (held = Player.Me.ActiveMovable) != null && !held.IsMoving, 300));
		PlayerInput.ClickOn(onto);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
		if (ContextStrategyController.Me.IsCurrentContextMode)
		{
			PlayerInput.Click(1);
			Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		}
		return held;
	}

	// The dinner's clock over the kitchen: its label, animator, warning background and controls, with no blink
	// or pulse set.
	private static ChristmasDinnerTimerUI Clock()
	{
		var records = typeof(ChristmasDinnerTimerUI).GetField("blinkDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
		var pulses = typeof(ChristmasDinnerTimerUI).GetField("pulseDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
		var clock = CareerScene.Make<ChristmasDinnerTimerUI>("Clock",
			("timerLabel", SpecialModeScene.Add<Text>("Clock label")), ("timerAnimator", SpecialModeScene.Add<Animator>("Clock animator")),
			("timeWarningImage", SpecialModeScene.Add<Image>("Clock warning")), ("controlsCanvasGroup", SpecialModeScene.Add<CanvasGroup>("Controls")),
			("blinkDataCollection", System.Activator.CreateInstance(records)), ("pulseDataCollection", System.Activator.CreateInstance(pulses)));
		clock.gameObject.SetActive(false);
		return clock;
	}

	[Fact]
	public void TheDinnersClockShowsTheMinutesAndSecondsLeft()
	{
		using var errors = new LoggedErrors();
		Text label = null;
		SpecialModeScene.Start(() =>
		{
			DinnerRoom();
			ChristmasDinnerTimerUI clock = Clock();
			label = SpecialModeScene.Get<Text>(clock, "timerLabel");
			CareerScene.Set(Object.FindObjectOfType<ChristmasDinnerUI>(), "timerUI", clock);
		});
		GameManager.Me.StartChristmasDinner(ChristmasDinnerConfigurationData.Instance.KitchenID, new ChristmasDinnerData(10f, 1, false, false));
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		EngineLoop.Step(3);

		Assert.Matches(@"^(10:00|09:\d\d)$", label.text);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheGuestIsClickedToTakeTheOrderAndIsServedAPlateByClicks()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(DinnerRoom);
		GameManager.Me.StartChristmasDinner(ChristmasDinnerConfigurationData.Instance.KitchenID, new ChristmasDinnerData(10f, 1, false, false));
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		EngineLoop.Step(3);
		ChristmasDinnerGuest guest = ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>().ChristmasDinnerGuests.Single();
		var ordering = ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();

		PlayerInput.ClickOn(guest);
		Assert.True(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
		EngineLoop.Step();
		ChristmasDinnerOrderUI dish = ordering.ChristmasDinnerOrderUIs.First();
		dish.SetChristmasDinnerOrderActive();
		SpecialModeScene.Get<Button>(ordering.ChristmasDinnerOrderingWindowUI, "orderButton").onClick.Invoke();
		Assert.Equal(dish.Recipe.ID, guest.Recipe.ID);
		EngineLoop.Step(10);

		// A plate is taken from the floor and put at the guest's place, and the guest eats.
		Container plate = Career2CheckoutTests.Utensil(100, new Vector3(0f, 0f, 1.5f));
		EngineLoop.Step(2);
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == plate && !plate.IsMoving, 300));
		PlayerInput.ClickOn(guest.Seat.DinnerSpawnPoint);
		var summary = SpecialModeScene.Get<ChristmasDinnerSummaryUI>(ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerUI>(), "summary");
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 600));
		Assert.True(guest.FinishedConsuming);
		summary.CloseWindow();
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TwoGuestsOrderTheShippedWinterDishesAreServedAndTheDinnerIsSummedUp()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(DinnerRoom);

		GameManager.Me.StartChristmasDinner(ChristmasDinnerConfigurationData.Instance.KitchenID, new ChristmasDinnerData(10f, 2, false, false));
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		EngineLoop.Step(3);
		Assert.Equal(GameState.ChristmasDinner, GameManager.Me.GameState);
		var guests = ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>().ChristmasDinnerGuests;
		Assert.Equal(2, guests.Count);
		var ordering = ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();
		Assert.Equal(new[] { 5101, 5102 }, ordering.ChristmasDinnerOrderUIs.Select(o => o.Recipe.ID).OrderBy(id => id));

		// Each guest prefers a main product of a winter dish, and no two guests the same one.
		Assert.Equal(2, guests.Select(g => g.PreferredProductID).Distinct().Count());
		Assert.All(guests, g => Assert.Contains(ordering.ChristmasDinnerOrderUIs, o => o.Recipe.GetRecipeNeededProducts(false).Contains(g.PreferredProductID)));

		// Each guest is clicked, and a winter dish with the guest's preferred product that no guest has ordered yet is
		// ordered (a guest whose product only one dish has orders first).
		System.Func<ChristmasDinnerGuest, IEnumerable<ChristmasDinnerOrderUI>> liked = g => ordering.ChristmasDinnerOrderUIs.Where(o => o.Recipe.GetRecipeNeededProducts(false).Contains(g.PreferredProductID));
		foreach (ChristmasDinnerGuest guest in guests.OrderBy(g => liked(g).Count()))
		{
			PlayerInput.ClickOn(guest);
			Assert.True(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
			EngineLoop.Step();
			ChristmasDinnerOrderUI dish = liked(guest).First(o => !RecipesManager.Me.currentRecipes.Any(r => r.ID == o.Recipe.ID));
			dish.SetChristmasDinnerOrderActive();
			SpecialModeScene.Get<Button>(ordering.ChristmasDinnerOrderingWindowUI, "orderButton").onClick.Invoke();
			Assert.Equal(dish.Recipe.ID, guest.Recipe.ID);
			Assert.False(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
		}
		Assert.Equal(new[] { 5101, 5102 }, RecipesManager.Me.currentRecipes.Select(r => r.ID).OrderBy(id => id));
		EngineLoop.Step(10);

		// The kitchen's utensils before the guests: the cutting board and knife, the baking tray and the hot oven, the pan
		// on a lit burner, the pot, the sink and a second lit burner, the plate, and free places on the counter.
		Container cuttingBoard = Career2CheckoutTests.Utensil(21, new Vector3(-3f, 0f, 6f));
		var knife = (KnifeBetter)Game.KitchenServices.ObjectsFactory.CreateTool(201, new Vector3(-3.6f, 0f, 6f), Quaternion.identity, Vector3.one);
		Container tray = Career2CheckoutTests.Utensil(103, new Vector3(-1.5f, 0f, 6f));
		SpawnPoint oven = CareerNewKitchenTests.Oven(new Vector3(-4.5f, 0f, 7.5f));
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0f, 6f));
		CareerStoveAndFireTests.Flame(new Vector3(0f, -0.06f, 6f), 0.05f).constHeat = 2000f;
		Container pot = Career2CheckoutTests.Utensil(102, new Vector3(1.5f, 0f, 6f));
		var sink = CareerStoveAndFireTests.Sink(new Vector3(3f, 0f, 6f));
		CareerStoveAndFireTests.Flame(new Vector3(1.5f, -0.06f, 7.5f), 0.05f).constHeat = 2000f;
		SpawnPoint burner = CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 7.5f));
		Container plate = Career2CheckoutTests.Utensil(100, new Vector3(0f, -0.5f, 9f));
		SpawnPoint knifePlace = CareerNewKitchenTests.Place(new Vector3(-3.6f, 0f, 4.5f));
		SpawnPoint trayPlace = CareerNewKitchenTests.Place(new Vector3(-1.5f, -0.5f, 9f));
		SpawnPoint bottlePlace = CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 9f));
		SpawnPoint saltPlace = CareerNewKitchenTests.Place(new Vector3(3f, 0f, 9f));
		SpawnPoint[] potatoPlaces = { CareerNewKitchenTests.Place(new Vector3(1.5f, -0.5f, 10.5f)), CareerNewKitchenTests.Place(new Vector3(3f, -0.5f, 10.5f)) };

		// 5102: the oil poured on the tray, two carrots each cut in four on the board and the pieces laid on the oiled tray,
		// and the tray baked in the oven until they are done, then taken out.
		CareerNewKitchenTests.PourOil(tray, 20f, bottlePlace);
		for (int i = 0; i < 2; i++)
		{
			List<ProductPart> pieces = CareerNewKitchenTests.CutOnTheBoard(Carrot, cuttingBoard, knife, 4);
			Carry(knife, knifePlace);
			while (pieces.Count > 0)
			{
				pieces.Remove((ProductPart)Carry(pieces[0], tray));
			}
		}
		Assert.True(EngineLoop.StepUntil(() => tray.Parts.Count(p => p.ID == Carrot) == 8, 120));
		Carry(tray, oven);
		Assert.True(EngineLoop.StepUntil(() => tray.Parts.All(p => p.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBaking) >= 100f), 3000));
		Carry(tray, trayPlace);

		// 5101: the chicken fried in the pan's oil and put on the plate; two potatoes put to boil in the pot filled at the tap.
		Career2CheckoutTests.PutHotOnThePlate(CareerStoveAndFireTests.FryChickenInOil(pan, bottlePlace), plate);
		CareerStoveAndFireTests.FillAtTheTap(pot, sink, burner);
		var potatoes = new List<ProductPart>();
		for (int i = 0; i < 2; i++)
		{
			CareerNewKitchenTests.TakeFromThePantry(Potato);
			potatoes.Add((ProductPart)Player.Me.ActiveMovable);
			PlayerInput.ClickOn(pot);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
		}

		// The potatoes boiled through, each taken out onto a free place and salted with the shaker there, then one put on
		// the plate beside the chicken and one on the tray.
		Assert.True(EngineLoop.StepUntil(() => potatoes.All(p => p.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBoiling) >= 100f), 3000));
		var boiled = new List<ProductPart>();
		foreach (SpawnPoint place in potatoPlaces)
		{
			boiled.Add((ProductPart)Carry(potatoes.Except(boiled).First(), place));
		}
		CareerNewKitchenTests.TakeFromThePantry(Salt);
		foreach (ProductPart potato in boiled)
		{
			CareerPourMixCheckoutTests.Shake(potato, 3f);
			PlayerInput.Click(1);
			Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		}
		PlayerInput.ClickOn(saltPlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
		Carry(boiled[0], plate);
		Carry(boiled[1], tray);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Count == 2 && tray.Parts.Count == 9, 120));

		// Each dish, taken by its near rim that the parts on it leave free, is put at the place of the guest who ordered it.
		var summary = SpecialModeScene.Get<ChristmasDinnerSummaryUI>(ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerUI>(), "summary");
		foreach (ChristmasDinnerGuest guest in guests)
		{
			Container dish = guest.Recipe.ID == 5101 ? plate : tray;
			Vector3 near = Vector3.Scale(Player.Me.transform.position - dish.transform.position, new Vector3(1f, 0f, 1f)).normalized;
			Assert.Same(dish, Carry(dish, guest.Seat.DinnerSpawnPoint, dish.transform.position + near * 0.12f + Vector3.up * 0.025f));
		}
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 600));
		Assert.All(guests, g => Assert.True(g.FinishedConsuming));
		var dishes = SpecialModeScene.Get<List<ChristmasDinnerDishScoreData>>(ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerCheckoutManager>(), "dishesScores");
		Assert.All(dishes, d => Assert.True(d.DishScore > 0));
		// Made as their recipes ask, every part of both dishes tastes right and nothing is missing.
		Assert.All(dishes.SelectMany(d => d.RecipeScoreData.dishComponentsScores), c =>
		{
			Assert.All(c.productsDetails, p => Assert.Equal(1f, p.TasteDetails.Score01, 2));
			Assert.DoesNotContain(c.BadTechincs, t => t.BadTech.MissingProductValue != -1f);
		});
		// Both orders ended with the dinner.
		Assert.Empty(RecipesManager.Me.currentRecipes);
		// The dinner's sum is shown and added to the Christmas leaderboard's total.
		string total = SpecialModeScene.Get<TextMeshProUGUI>(summary, "totalScoreValueText").text;
		Assert.Equal(SpecialModeScene.Get<TextMeshProUGUI>(summary, "dinnerScoreValueText").text, total);
		BC.GamingPlatforms.GPLeaderboard board = null;
		BC.GamingPlatforms.GamingPlatformManager.Leaderboards.LeaderboardRequested += b => board = b;
		BC.GamingPlatforms.GamingPlatformManager.Leaderboards.RequestLeaderboard(new BC.GamingPlatforms.GPLeaderboardRequest { LeaderboardId = LeaderboardsManager.christmasLeaderboardName });
		Assert.True(EngineLoop.StepUntil(() => board != null, 5));
		Assert.Equal(total, board.Scores.Single().Score.ToString());
		summary.CloseWindow();
		Assert.Empty(errors.All);
	}
}
