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
	private static T Add<T>(string name) where T : Component
	{
		return SpecialModeScene.Add<T>(name);
	}

	// A scene object whose serialized fields are set before it wakes.
	private static T Make<T>(string name, params (string field, object value)[] fields) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		foreach (var (field, value) in fields)
		{
			SpecialModeScene.Set(component, field, value);
		}
		go.SetActive(true);
		return component;
	}

	// The dinner's objects in the Christmas kitchen: its manager and modules, two seats, the
	// ordering window and the summary.
	private static void DinnerRoom()
	{
		Add<ChristmasDinnerManager>("Dinner");
		Add<ChristmasDinnerRecipesManager>("Dinner recipes");
		Add<ChristmasDinnerCheckoutManager>("Dinner checkout");
		Add<ChristmasDinnerTimeModule>("Dinner clock");
		var toggle = new GameObject("Filter");
		toggle.AddComponent<Toggle>();
		var window = Make<ChristmasDinnerOrderingWindowUI>("Ordering window",
			("exitButton", Add<Button>("Exit")), ("orderButton", Add<Button>("Order")),
			("preferenceProductIcon", Add<Image>("Preference")), ("guestIcon", Add<Image>("Guest")),
			("preferenceNameText", Add<AutoLocalizedText>("Preference name")),
			("christmasDinnerOrderToggleEventHandler", toggle.AddComponent<ChristmasDinnerOrderToggleEventHandler>()),
			("scrollbar", Add<Scrollbar>("Scrollbar")));
		window.gameObject.SetActive(false);
		Make<ChristmasDinnerOrderingWindowManager>("Ordering", ("christmasDinnerOrderingWindowUI", window), ("christmasDinnerOrderingWindowPanel", Add<RectTransform>("Orders")));
		var summary = Make<ChristmasDinnerSummaryUI>("Summary",
			("dinnerScoreValueText", Add<TextMeshProUGUI>("Dinner score")), ("totalScoreValueText", Add<TextMeshProUGUI>("Total score")),
			("restartButton", Add<Button>("Restart")), ("exitButton", Add<Button>("Exit summary")), ("leaderboardsButton", Add<Button>("Boards")));
		summary.gameObject.SetActive(false);
		Make<ChristmasDinnerUI>("Dinner UI", ("summary", summary));
		// The guests' manager and the seats wake after the other modules (their execution order).
		Add<ChristmasDinnerGuestsManager>("Guests");
		for (int i = 0; i < 2; i++)
		{
			var seat = new GameObject("Seat " + i);
			seat.SetActive(false);
			Add<TableSpawnPoint>("Plate place " + i).transform.SetParent(seat.transform);
			SpecialModeScene.Set(seat.AddComponent<ChristmasDinnerGuestSeat>(), "id", i);
			seat.SetActive(true);
		}
	}

	[Fact]
	public void TheDinnerOpensInItsKitchenWithTwoGuestsWhoChooseAmongTheShippedWinterDishes()
	{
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
		guests[0].ChristmasDinnerGuestClickable.OnLeftClick();
		Assert.True(ordering.ChristmasDinnerOrderingWindowUI.IsActive);
	}
}
