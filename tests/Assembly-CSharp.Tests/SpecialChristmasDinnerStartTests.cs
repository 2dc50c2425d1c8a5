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

		// Each guest is clicked, and a winter dish with the guest's preferred product is ordered.
		foreach (ChristmasDinnerGuest guest in guests)
		{
			guest.ChristmasDinnerGuestClickable.OnLeftClick();
			Assert.True(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
			EngineLoop.Step();
			ChristmasDinnerOrderUI dish = ordering.ChristmasDinnerOrderUIs.First(o => o.Recipe.GetRecipeNeededProducts(false).Contains(guest.PreferredProductID));
			dish.SetChristmasDinnerOrderActive();
			SpecialModeScene.Get<Button>(ordering.ChristmasDinnerOrderingWindowUI, "orderButton").onClick.Invoke();
			Assert.Equal(dish.Recipe.ID, guest.Recipe.ID);
			Assert.False(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
		}
		Assert.Equal(2, RecipesManager.Me.currentRecipes.Count);
		EngineLoop.Step(10);

		// Each guest is served the ordered winter dish as its recipe cooks it: every product in its
		// quantity, cooked through the recipe's way and served warm, with the seasoning.
		var summary = SpecialModeScene.Get<ChristmasDinnerSummaryUI>(ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerUI>(), "summary");
		foreach (ChristmasDinnerGuest guest in guests)
		{
			guest.Seat.DinnerSpawnPoint.RegisterMovable(SpecialModeScene.Plate(guest.Recipe));
		}
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 600));
		Assert.All(guests, g => Assert.True(g.FinishedConsuming));
		var dishes = SpecialModeScene.Get<System.Collections.Generic.List<ChristmasDinnerDishScoreData>>(ChristmasDinnerManager.Me.ChristmasDinnerModules.Get<ChristmasDinnerCheckoutManager>(), "dishesScores");
		Assert.All(dishes, d => Assert.True(d.DishScore > 0));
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
