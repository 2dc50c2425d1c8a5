/*
 * Covers the shelter game beyond the kitchen: the default save's starting state, the stash of
 * limited products, buying from the caravan and delivering its parcel, and a day ending into a
 * quick save that is loaded back. Tests act through buttons, clicks and service calls, step the
 * engine loop until the effect appears, and then check cash, stock, parcels and restored values.
 * Later expectations count from the default cash of 300, and every run must log no errors. Dispose
 * resets the gaming platform manager so the next test starts from a fresh platform.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Parcel;
using Shelter;
using Shelter.GUI.CaravanTrade;
using LanleTix;
using WI;
using Xunit;

[Collection("Engine")]
public class ShelterJobTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheDayOpensOnTheDefaultSaveWithTheFirstFactionAndItsOrders()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();

		Assert.True(GameManager.DuringGame);
		Assert.Equal(GameState.Shelter, GameManager.Me.GameState);
		// The caravan test's 295 and the save test's 255 are both counted from this starting 300.
		Assert.Equal(300f, PlayerStats.Me.Cash);
		Assert.Equal(new[] { 4501, 4502 }, TemporalSingleton<RecipesManager>.Me.knownRecipes.Select(r => r.ID).OrderBy(id => id));
		Assert.True(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4001));
		Assert.False(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4005));
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		Assert.Equal(1, faction.Id);
		Assert.Equal(8, faction.Radiation);
		Assert.False(shelter.FactionsService.GetFaction(2).IsActive);
		Assert.Equal(3, faction.Orders.Count(o => o.State == FactionOrderState.Available));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ANewGamesStashGivesAPotatoAndRatMeatByClicksFromTheDefaultSavesStock()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();

		foreach (int id in new[] { 4001, 4004 })
		{
			// The two stashes get different z positions so they do not overlap. One frame is
			// stepped after each is created, before its stock is read.
			LimitedProduct stash = ShelterKitchen.Stash(id, new UnityEngine.Vector3(-2f, 1f, id == 4001 ? 1f : -1f));
			UnityEngine.EngineLoop.Step();
			Assert.True(shelter.LimitedProductManager.TryGetProductCount(id, out int stock));
			Assert.True(stock > 0);
			Assert.True(stash.GetComponent<UnityEngine.BoxCollider>().enabled);
			// One click takes one item, so the stash's Count falls by one from the stock read
			// before.
			PlayerInput.ClickOn(stash);
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart held && !held.IsMoving, 300));
			var part = (ProductPart)Player.Me.ActiveMovable;
			Assert.Equal(id, part.ID);
			Assert.Equal(stock - 1, stash.Count);
			// Throwing the part empties the hand, so the next stash can be clicked.
			ActionsManager.Me.Throw(part);
			UnityEngine.EngineLoop.Step();
		}
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheCaravanSellsWhatTheCashCoversRefusesTheRestAndItsParcelArrives()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		GUICaravanTradeWindow window = ShelterKitchen.CaravanTradeWindow();
		window.OnSummaryBegin();
		window.OpenWindow();
		// The window counts as ready once a tab is active. Program.MaxFrames is the longest wait
		// allowed.
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => window.Tabs.ActiveTab != null, Program.MaxFrames));
		// Water, 1 a bottle: the first press selects its row, the second opens the quantity popup.
		GUICaravanTradeListElement water = window.GetComponentsInChildren<GUICaravanTradeListElement>()
			.Single(row => row.Data is GUICaravanTradeListElementProductData product && product.ProductId == 4007);
		water.Button.onClick.Invoke();
		water.Button.onClick.Invoke();
		Assert.True(window.QuantityPopup.IsActive);
		UnityEngine.UI.Button more = window.QuantityPopup.transform.Find("increaseValueButton").GetComponent<UnityEngine.UI.Button>();
		// Four presses on top of the popup's starting quantity; the cash falling from 300 to 295
		// shows that five bottles at 1 each were bought.
		for (int i = 0; i < 4; i++)
		{
			more.onClick.Invoke();
		}
		window.QuantityPopup.transform.Find("acceptButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

		Assert.False(window.QuantityPopup.IsActive);
		Assert.Equal(295f, PlayerStats.Me.Cash);
		// Turning the purchases into a parcel empties BoughtItems and adds the parcel to the
		// incoming list.
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();
		// This leaves 0.5 cash, less than one bottle, so the water row can no longer act and
		// pressing it opens no popup.
		PlayerStats.Me.ChangeCash(-294.5f, PlayerStats.CashType.TRADE);
		Assert.False(water.CanPerformAction());
		water.Button.onClick.Invoke();
		Assert.False(window.QuantityPopup.IsActive);
		Assert.Equal(0.5f, PlayerStats.Me.Cash);
		Assert.Empty(shelter.Trade.BoughtItems);
		Assert.Same(parcel, Assert.Single(shelter.Parcels.IncomingParcels));
		// 60 s and 10 s for the one full batch of five items.
		Assert.Equal(70f, parcel.DeliveryDuration);
		// 69 s of day time is one second short of the 70 s delivery, so the parcel stays incoming.
		// The next 2 s carry it past the mark and it becomes pending.
		shelter.ShelterTimeManager.UpdateDayTime(69f);
		Assert.Equal(ParcelState.Incoming, parcel.ParcelState);
		shelter.ShelterTimeManager.UpdateDayTime(2f);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Same(parcel, Assert.Single(shelter.Parcels.PendingParcels));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void InTheSandboxTheCaravanSellsEachPricedLiquidWhichComesInTheBoxAtTheDoorAndPoursIntoAPot()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start(sandbox: true);
		// The door of the parcel chute is where the box of bought items is collected later.
		var door = ShelterKitchen.ParcelChute().GetComponent<CS.InteractableDoor.InteractableDoorController>();
		GUICaravanTradeWindow window = ShelterKitchen.CaravanTradeWindow();
		window.OnSummaryBegin();
		window.OpenWindow();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => window.Tabs.ActiveTab != null, Program.MaxFrames));
		// The expected purchases are every priced id sold in this kitchen under the Liquids tab,
		// sorted so they compare in order.
		int[] liquids = Game.Configurations.Common.Prices.PricesConfigurationData.PriceDataCollection
			.Where(x => x.KitchenIds.Contains("ShelterKitchen") && x.ShopTab == PricesConfigurationData.ShopTab.Liquids)
			.Select(x => x.Id).OrderBy(x => x).ToArray();

		// One bottle of each liquid the tab lists: the first press selects its row, the second asks how many.
		foreach (GUICaravanTradeListElement row in window.GetComponentsInChildren<GUICaravanTradeListElement>()
			.Where(row => row.Data is GUICaravanTradeListElementProductData && row.Data.Ownership == ShopItemOwnership.Caravan))
		{
			// The popup is accepted without changing its quantity, so each row owned by the
			// caravan is bought once.
			row.Button.onClick.Invoke();
			row.Button.onClick.Invoke();
			window.QuantityPopup.transform.Find("acceptButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
		Assert.Equal(liquids, shelter.Trade.BoughtItems.Select(item => item.PriceData.Id).OrderBy(id => id));
		// After the summary ends and two frames pass, clicking the door should hand the player a
		// ParcelBox within 600 frames.
		window.OnSummaryEnd();
		UnityEngine.EngineLoop.Step(2);
		door.OnLeftClick();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ParcelBox, 600));
		var box = (ParcelBox)Player.Me.ActiveMovable;
		ActionsManager.Me.Throw(box);
		UnityEngine.EngineLoop.Step();

		// Each bottle taken out of the box and turned over a pot pours into it.
		var poured = new List<int>();
		// The loop ends only when the box has been destroyed, which Unity's == reports as null, so
		// it relies on the emptied box being removed.
		while (box != null)
		{
			// Away from the box and from the bottles and pots put down before.
			Player.Me.transform.position = new UnityEngine.Vector3(3f + poured.Count, 1f, 3f);
			box.OnLeftClick();
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable is InfiniteFluidProduct held && !held.IsMoving, 300));
			var bottle = (InfiniteFluidProduct)Player.Me.ActiveMovable;
			// The pot is placed half a unit below the bottle's Spout so that the upturned bottle
			// pours straight into it.
			Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, bottle.transform.Find("Spout").position - new UnityEngine.Vector3(0f, 0.5f, 0f),
				UnityEngine.Vector3.one, UnityEngine.Quaternion.identity);
			// A 180 degree turn about x upends the bottle. It is turned upright again once the pot
			// holds 10 units of fluid.
			bottle.transform.rotation = UnityEngine.Quaternion.Euler(180f, 0f, 0f);
			Assert.True(UnityEngine.EngineLoop.StepUntil(() => pot.FluidsQuantity >= 10f, 600));
			bottle.transform.rotation = UnityEngine.Quaternion.identity;
			// Sixty frames pass after the bottle is righted, before the pot's fluid state is
			// compared with the bottle's id.
			UnityEngine.EngineLoop.Step(60);
			Assert.Equal(bottle.ID, pot.GetContainerFluidState());
			poured.Add(bottle.ID);
			ActionsManager.Me.Throw(bottle);
			UnityEngine.EngineLoop.Step();
		}
		Assert.Equal(liquids, poured.OrderBy(id => id));
		Assert.Empty(errors.All);
	}
}

[Collection("Engine")]
public class ShelterSaveTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheDayEndsIntoTheNextWithAQuickSaveThatLoadsBack()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		int day = shelter.ShelterTimeManager.CurrentDay;
		// Cash, faction radiation and meat stock are changed before the day ends, so the reload
		// can show that each one was saved: 300 - 45 = 255.
		PlayerStats.Me.ChangeCash(-45f, PlayerStats.CashType.TRADE);
		shelter.FactionsService.CurrentFaction.Radiation = 6;
		shelter.LimitedProductManager.TryGetProductCount(4004, out int stocked);
		shelter.LimitedProductManager.Add(4004, 3);

		// Any earlier quick save is deleted first, so the file found after the day's end must be
		// the one this day wrote.
		string path = System.IO.Path.Combine(Game.Saves.SavePath, "[Shelter] quicksave");
		if (System.IO.File.Exists(path + Game.SaveLoadManager.SaveFileExtension))
		{
			System.IO.File.Delete(path + Game.SaveLoadManager.SaveFileExtension);
		}

		shelter.DayFlow.EndDay();
		// The day change runs as a coroutine, so the test waits up to 6000 frames for it to finish
		// before reading the new day.
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		// This spend comes after the save. A loaded cash of 255 rather than 155 therefore proves
		// that the values came from the file.
		PlayerStats.Me.ChangeCash(-100f, PlayerStats.CashType.TRADE);

		Assert.True(System.IO.File.Exists(path + Game.SaveLoadManager.SaveFileExtension));
		// Loading leaves the game at first, so DuringGame is false, and it turns true again once
		// the load completes.
		GameManager.Me.LoadGame(path, false);
		Assert.False(GameManager.DuringGame);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => GameManager.DuringGame, Program.MaxFrames));

		// The old service reference belonged to the unloaded game, so the loaded game's service is
		// fetched again.
		shelter = Game.CurrentShelterGameService;
		Assert.Equal(GameState.Shelter, GameManager.Me.GameState);
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		Assert.Equal(255f, PlayerStats.Me.Cash);
		Assert.Equal(6, shelter.FactionsService.CurrentFaction.Radiation);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4004, out int meat));
		Assert.Equal(stocked + 3, meat);
		Assert.Empty(errors.All);
	}
}
