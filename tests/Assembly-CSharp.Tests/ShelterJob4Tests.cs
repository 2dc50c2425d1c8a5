/*
 * Plays through the shelter mode after ShelterKitchen.Start: sandbox start, the day clock and its
 * phases, and parcels bought through trade and the fast-delivery radio. It also covers the
 * tutorial, faction quests, the wall clock, mutant lures and a quest requirement's text. Tests
 * drive the game by calling managers and UI button handlers directly and by stepping the engine.
 * Each StepUntil has a frame limit, so a stuck state fails its assertion instead of hanging.
 * Components the tests create are set up through ShelterKitchen.Set on inactive objects and
 * activated last, so their Awake sees those fields. Every test asserts that no errors were logged.
 */
using System.Linq;
using Parcel;
using Shelter;
using Shelter.GUI.CaravanTrade;
using LanleTix;
using WI;
using Xunit;

[Collection("Engine")]
public class ShelterJob4Tests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheSandboxOpensWithEveryShelterRecipeProductBoosterAndPerkAndTheClockStandsStill()
	{
		using var errors = new LoggedErrors();
		// The sandbox start puts the game in the ShelterSandbox state.
		ShelterService shelter = ShelterKitchen.Start(sandbox: true);

		Assert.Equal(GameState.ShelterSandbox, GameManager.Me.GameState);
		Assert.True(GameManager.Me.IsSandboxMode);
		Assert.True(TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(4005));
		Assert.All(Game.Configurations.Common.Recipes.GetRecipesByContentID(new System.Collections.Generic.List<string> { "shelter" }),
			recipe => Assert.Contains(recipe, TemporalSingleton<RecipesManager>.Me.knownRecipes));
		// The sandbox stocks 999 C60 boosters and unlocks the single shelter perk.
		Assert.Equal(999, shelter.Farm.GetBoosterCount(Booster.Types.C60));
		Assert.True(ShelterSkillSystem.Me.GetShelterAvailablePerks().Single().IsUnlock);
		var time = shelter.ShelterTimeManager;
		var before = time.CurrentDateTime;
		// 100 s fed to the clock leave its date and time unchanged in the sandbox.
		time.UpdateDayTime(100f);
		Assert.Equal(before, time.CurrentDateTime);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDayRunsOutIntoCleanupWithTheEndOfDayToastAndThenEndsIntoTheNext()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		int day = shelter.ShelterTimeManager.CurrentDay;
		var toasts = TemporalSingleton<Shelter.GUI.GUIMainMessageToastsController>.Me;

		// 1799 s keep the Regular phase. The next second reaches 1800 s and switches to
		// RegularCleanup, showing a single end-of-day toast.
		shelter.ShelterTimeManager.UpdateDayTime(1799f);
		Assert.Equal(ShelterDayPhase.Regular, shelter.ShelterDayFlowManager.CurrentPhase);
		shelter.ShelterTimeManager.UpdateDayTime(1f);

		Assert.Equal(ShelterDayPhase.RegularCleanup, shelter.ShelterDayFlowManager.CurrentPhase);
		GUIMainMessageToast toast = Assert.Single(toasts.GetComponentsInChildren<GUIMainMessageToast>());
		Assert.Equal("The day is over", toast.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text);
		// The toast fades in, stays and goes.
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => toast == null, 2000));
		// 300 s more run the cleanup out and start the next day; the test then waits up to 6000
		// frames for the next-day coroutine to finish.
		shelter.ShelterTimeManager.UpdateDayTime(300f);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		Assert.Equal(ShelterDayPhase.Regular, shelter.ShelterDayFlowManager.CurrentPhase);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AParcelAtTheDoorPutsAmmoBoostersSeedlingsAndLimitedProductsInStockAndTheRestInABoxInTheHand()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		var chute = ShelterKitchen.ParcelChute();
		var door = chute.GetComponent<CS.InteractableDoor.InteractableDoorController>();
		// Potatoes are kept on a stock shelf, which a new game starts with some on; beans are not.
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4001, out int stocked));
		var prices = Game.Configurations.Common.Prices;
		// Three potatoes go onto the stock shelf; the two beans end up as the only item left in
		// the box.
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4001, AssetBundleType.PRODUCTS), 3);
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4003, AssetBundleType.PRODUCTS), 2);
		// Rifle ammo and the C60 booster are kept as counts, not as things.
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4520, AssetBundleType.VIRTUAL), 10);
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4521, AssetBundleType.VIRTUAL), 2);
		// Potato seedlings go to their box on the farm.
		shelter.Trade.AddBoughtItem(prices.GetPriceData(4101, AssetBundleType.DUMMY), 2);
		// The seedlings spawner is built inactive and given its item ID and use count before it
		// wakes, so the delivered seedlings land on it.
		var seedlingsObject = new UnityEngine.GameObject("PotatoSeedlings");
		seedlingsObject.SetActive(false);
		var seedlings = seedlingsObject.AddComponent<CustomSpawner>();
		ShelterKitchen.Set(seedlings, "itemID", 4101);
		ShelterKitchen.Set(seedlings, "useCount", true);
		seedlingsObject.SetActive(true);
		int boosters = shelter.Farm.GetBoosterCount(Booster.Types.C60);
		// Converting the bought items into a parcel starts its delivery; the door offers no
		// interaction while the parcel travels.
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();
		UnityEngine.EngineLoop.Step(2);
		Assert.False(door.IsAnyInteraction);

		// The delivery duration plus one second passes the arrival, leaving the parcel Pending at
		// the door with its toast shown.
		shelter.ShelterTimeManager.UpdateDayTime(parcel.DeliveryDuration);
		shelter.ShelterTimeManager.UpdateDayTime(1f);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Equal("Your parcel is at the door", TemporalSingleton<Shelter.GUI.GUIMainMessageToastsController>.Me
			.GetComponentInChildren<AutoLocalizedTextMeshProUGUI>().text);
		UnityEngine.EngineLoop.Step(2);
		Assert.Same(chute, door.CurrentAvailableInteraction);
		// Clicking the door receives the parcel, and the box reaches the player's hand within 600
		// frames.
		door.OnLeftClick();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null, 600));

		Assert.Equal(ParcelState.Received, parcel.ParcelState);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4001, out int potatoes));
		// Items kept as counts go where they are tracked: 3 more potatoes, 10 rifle rounds, 2 more
		// boosters and 2 seedlings. Only the beans stay in the box.
		Assert.Equal(stocked + 3, potatoes);
		Assert.Equal(10, shelter.WeaponManager.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(boosters + 2, shelter.Farm.GetBoosterCount(Booster.Types.C60));
		Assert.Equal(2, seedlings.ItemCount);
		var box = Assert.IsType<ParcelBox>(Player.Me.ActiveMovable);
		ParcelElementData beans = Assert.Single(box.ItemsInParcel);
		Assert.Equal(4003, beans.PriceData.Id);
		Assert.Equal(2, beans.Quantity);
		UnityEngine.EngineLoop.Step(1);
		// Once the parcel is taken, the door offers no more interaction.
		Assert.False(door.IsAnyInteraction);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRadioOrdersAnExpressParcelPaidAtOnceAndNoSecondOneUntilItIsTaken()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		Shelter.GUI.GUIFastDelivery window = ShelterKitchen.FastDeliveryWindow();
		var radio = new UnityEngine.GameObject("Radio").AddComponent<FastDeliveryRadio>();

		// Clicking the radio opens the fast delivery window.
		radio.OnLeftClick();
		Assert.True(window.IsActive);
		// Carrots, 2 a piece: the first press selects the row, the second asks how many.
		GUICaravanTradeListElement carrots = window.GetComponentsInChildren<GUICaravanTradeListElement>()
			.Single(row => row.Data is GUICaravanTradeListElementWithPriceData offer && offer.PriceData.Id == 4002);
		carrots.Button.onClick.Invoke();
		carrots.Button.onClick.Invoke();
		UnityEngine.Transform popup = window.transform.Find("QuantityPopup");
		// The quantity starts at 1, so two presses make 3 carrots at 2 each: 6.
		popup.Find("increaseValueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		popup.Find("increaseValueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		popup.Find("acceptButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		// Ten rifle rounds, 2 a round, from the tab of the rest.
		window.transform.Find("MiscTab").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		GUICaravanTradeListElement ammo = window.GetComponentsInChildren<GUICaravanTradeListElement>()
			.Single(row => row.Data is GUICaravanTradeListElementWithPriceData offer && offer.PriceData.Id == 4520);
		ammo.Button.onClick.Invoke();
		ammo.Button.onClick.Invoke();
		// Nine presses from 1 make 10 rounds at 2 each: 20. With the carrots the cart totals 26.
		for (int i = 0; i < 9; i++)
		{
			popup.Find("increaseValueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
		popup.Find("acceptButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.Equal(26f, window.Cart.TotalValue);
		window.transform.Find("Order").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		// Confirming pays at once, taking 26 from the cash to leave 274, and empties the cart.
		window.transform.Find("ConfirmPopup/Confirm").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

		Assert.Equal(274f, PlayerStats.Me.Cash);
		Assert.Empty(window.Cart.Items);
		ParcelData parcel = window.ActiveParcel;
		Assert.Equal(ParcelsManager.SHELTER_FAST_DELIVERY_ID, parcel.SenderId);
		// Quantities keep the order in which they were added: 3 carrots, then 10 rounds.
		Assert.Equal(new[] { 3, 10 }, parcel.ItemsInParcel.Select(item => item.Quantity));
		// 60 s and 10 s for each of the two full batches of five.
		Assert.Equal(80f, parcel.DeliveryDuration);
		// While it is on its way the cart takes no order.
		carrots.Button.onClick.Invoke();
		carrots.Button.onClick.Invoke();
		Assert.Empty(window.Cart.Items);
		// 81 s bring the parcel to the door as Pending; it stays the window's active parcel
		// because it has not been taken.
		shelter.ShelterTimeManager.UpdateDayTime(80f);
		shelter.ShelterTimeManager.UpdateDayTime(1f);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Same(parcel, window.ActiveParcel);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheTutorialRunsItsPhasesFromCheckpointsToItsEnd()
	{
		// The completion flag is cleared so the tutorial is not treated as already done.
		UnityEngine.PlayerPrefs.DeleteKey(Shelter.Tutorial.ShelterTutorialService.TUTORIAL_COMPLETED_PREF);
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start(tutorial: true);
		Shelter.GUI.GUIShelterPopup welcome = Shelter.GUI.GUIShelter.Me.WelcomePopup;
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => welcome.IsActive, 600));

		Assert.True(shelter.Tutorial.IsActive);
		Assert.Equal(1, shelter.Tutorial.CurrentPhaseID);
		// Entering phase 1 writes a checkpoint save named from the play count and phase number in
		// the tutorial's folder.
		Assert.True(Game.SaveLoadManager.SaveExists("ST_" + shelter.Tutorial.CurrentPlayCount + "_1", "/ST"));
		// Closing the welcome popup moves the tutorial on to phase 2.
		welcome.transform.Find("Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => shelter.Tutorial.CurrentPhaseID == 2, 600));
		UnityEngine.EngineLoop.Step(30);
		Assert.False(shelter.Tutorial.Completed);
		// The player waters a pot with a bottle of water, pouring while the click is held.
		Shelter.Farm.PlantPot pot = shelter.Farm.PlantPots.First();
		// Product 4007 is created at the player's main spawn point for the watering step.
		TemporalSingleton<ProductsManager>.Me.CreateProduct(4007, Player.Me.MainSpawnPoint, false);
		UnityEngine.EngineLoop.Step(2);
		ShelterKitchen.Click(pot);
		UnityEngine.Input.SetMouseButton(0, true);

		// The button stays down until watering ends the tutorial, up to 1200 frames; completion
		// sets the player pref to 1.
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.Tutorial.IsActive, 1200));
		UnityEngine.Input.SetMouseButton(0, false);
		Assert.True(pot.IsWatered);
		Assert.True(shelter.Tutorial.Completed);
		Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt(Shelter.Tutorial.ShelterTutorialService.TUTORIAL_COMPLETED_PREF));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheFirstFactionsHuntQuestIsGivenAtTheDaysReviewAndItsTwoRatsEarnItsPerkAndTheNextQuest()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterFaction faction = shelter.FactionsService.CurrentFaction;
		// Every rat is spawned on the first point not meant for flying mutants.
		Shelter.Mutants.MutantSpawnPoint point = UnityEngine.Object.FindObjectsOfType<Shelter.Mutants.MutantSpawnPoint>().First(p => !p.forFlyingMutants);
		void KillRat()
		{
			Shelter.Mutants.Mutant rat = Shelter.Mutants.ShelterMutantSpawnersManager.Me.SpawnMutant(point, Shelter.Mutants.MutantType.MutatedRat);
			UnityEngine.EngineLoop.Step();
			// 1000 damage kills a rat outright.
			rat.GetDamaged(1000f);
			Assert.False(rat.IsAlive);
		}
		// No quest is active until the quests are progressed.
		Assert.Null(faction.ActiveQuest);

		// The world map of the day's review moves the quests on.
		FactionQuest hunt = Assert.Single(shelter.FactionsService.ProgressQuests());
		// The hunt handed out is also the faction's active quest, with its opening dialogue.
		Assert.Same(hunt, faction.ActiveQuest);
		Assert.Equal(new[] { "shelter_quest_dialogueBefore_1_1_1" }, hunt.GetStartDialogueLocIds());
		KillRat();
		// One kill is not enough, so progressing gives nothing new.
		Assert.Empty(shelter.FactionsService.ProgressQuests());
		KillRat();
		// Two kills meet the requirements, yet the perk stays locked until the quests are
		// progressed again.
		Assert.True(hunt.AreAllRequirementsComplete());
		BasicPerk perk = ShelterSkillSystem.Me.GetShelterAvailablePerks().Single();
		Assert.False(perk.IsUnlock);

		// This progression returns two quests. The hunt is then Completed, its perk is unlocked,
		// and quest 2, with a single dish requirement, becomes active.
		Assert.Equal(2, shelter.FactionsService.ProgressQuests().Count);
		Assert.Equal(FactionQuestState.Completed, hunt.State);
		Assert.True(perk.IsUnlock);
		FactionQuest dishes = faction.ActiveQuest;
		Assert.Equal(2, dishes.Id);
		Assert.True(Assert.Single(dishes.Requirements).IsDishRequirement);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheClockEndsTheDayOnlyWhenThePlayerConfirms()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		int day = shelter.ShelterTimeManager.CurrentDay;
		var clockObject = new UnityEngine.GameObject("Clock");
		// The clock is built inactive so its time display is set before it wakes.
		clockObject.SetActive(false);
		var clock = clockObject.AddComponent<ShelterClock>();
		ShelterKitchen.Set(clock, "timeDisplay", ShelterKitchen.Part<TMPro.TextMeshPro>(clockObject, "Display"));
		clockObject.SetActive(true);
		UnityEngine.EngineLoop.Step(2);
		UnityEngine.Transform popup = Shelter.GUI.GUIShelter.Me.SmallPopup.transform;

		// A click asks for confirmation; declining leaves the day running.
		clock.OnLeftClick();
		Assert.True(popup.gameObject.activeSelf);
		popup.Find("Decline").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		UnityEngine.EngineLoop.Step(2);
		Assert.False(shelter.DayFlow.DuringNextDayCoroutine);
		clock.OnLeftClick();
		// Accepting starts the next-day coroutine, and the clock cannot end the day again while it
		// runs.
		popup.Find("Accept").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

		Assert.True(shelter.DayFlow.DuringNextDayCoroutine);
		Assert.False(clock.CanEndDay);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		Assert.Equal(day + 1, shelter.ShelterTimeManager.CurrentDay);
		// 3.5 s into the new day, the display reads 08:01.
		shelter.ShelterTimeManager.UpdateDayTime(3.5f);
		Assert.Equal("08:01", clock.GetComponentInChildren<TMPro.TextMeshPro>().text);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void OnlyTheLureOfAnUnlockedMutantIsSoldAndItArrivesInItsBoxToBeTaken()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		// Only the rat is unlocked, so the rat lure 4301 can be bought and 4302 cannot.
		Shelter.Mutants.ShelterMutantsManager.Me.LoadSavedData(new System.Collections.Generic.Dictionary<Shelter.Mutants.MutantType, bool>
		{
			{ Shelter.Mutants.MutantType.MutatedRat, true },
			{ Shelter.Mutants.MutantType.MutatedArmadillo, false }
		});
		var prices = Game.Configurations.Common.Prices;
		var ratLure = prices.GetPriceData(4301, AssetBundleType.DUMMY);
		Assert.True(shelter.Trade.IsItemAvailable(ratLure));
		Assert.False(shelter.Trade.IsItemAvailable(prices.GetPriceData(4302, AssetBundleType.DUMMY)));
		var luresObject = new UnityEngine.GameObject("RatLures");
		luresObject.SetActive(false);
		// The lure spawner is built inactive and given its item ID, use count and start point
		// before it wakes.
		var lures = luresObject.AddComponent<MutantLureSpawner>();
		ShelterKitchen.Set(lures, "itemID", 4301);
		ShelterKitchen.Set(lures, "useCount", true);
		ShelterKitchen.Set(lures, "startPositionSpawnPoint", ShelterKitchen.Part<SpawnPoint>(luresObject, "Spot"));
		luresObject.SetActive(true);
		var door = ShelterKitchen.ParcelChute().GetComponent<CS.InteractableDoor.InteractableDoorController>();
		shelter.Trade.AddBoughtItem(ratLure, 1);
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();
		shelter.ShelterTimeManager.UpdateDayTime(parcel.DeliveryDuration);
		shelter.ShelterTimeManager.UpdateDayTime(1f);
		UnityEngine.EngineLoop.Step(2);

		// Receiving this parcel puts the lure into the spawner rather than into the player's hand.
		door.OnLeftClick();
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => parcel.ParcelState == ParcelState.Received, 600));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Equal(1, lures.ItemCount);
		// Clicking the spawner takes one lure out and puts it in the hand, set to lure rats.
		lures.OnLeftClick();

		Assert.Equal(0, lures.ItemCount);
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null, 600));
		var lure = Assert.IsType<Shelter.Mutants.MutantsLure>(Player.Me.ActiveMovable);
		Assert.Equal(Shelter.Mutants.MutantType.MutatedRat, lure.MutantToLure);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AQuestsCampRadiationRequirementOfAnExactLevelIsDescribedOnTheChecklist()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		FactionQuest quest = Assert.Single(shelter.FactionsService.ProgressQuests());
		// A radiation requirement of exactly level 3, attached to the quest just handed out.
		var exact = new Shelter.Requirements.RadiationRequirement(quest, 3, Shelter.Requirements.ComparisonType.Equal, -1);

		Assert.StartsWith("Bring the radiation at ", exact.LocalizedDescription);
		// The description opens with fixed text and ends with the level inside a color tag.
		Assert.EndsWith(">3</color>", exact.LocalizedDescription);
		Assert.Empty(errors.All);
	}
}
