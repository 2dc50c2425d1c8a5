using System.Linq;
using Shelter;
using Shelter.Farm;
using Shelter.Mutants;
using UnityEngine;
using Xunit;
using Input = UnityEngine.Input;

[Collection("Engine")]
public class ShelterJob6Tests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void EachShelterLiquidTakenFromItsParcelAndClickedOnThePotIsTippedByTheMouseAndThePotGainsWhatTheBottleLost()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		var door = ShelterKitchen.ParcelChute().GetComponent<CS.InteractableDoor.InteractableDoorController>();
		int[] liquids = { 4007, 4008, 4009, 4010 };
		// A bottle of each liquid bought from the caravan comes in a box to the door; the player takes it and puts it down.
		foreach (int liquid in liquids)
		{
			shelter.Trade.AddBoughtItem(Game.Configurations.Common.Prices.GetPriceData(liquid, AssetBundleType.PRODUCTS), 1);
		}
		shelter.ShelterTimeManager.UpdateDayTime(shelter.Trade.ConvertBoughtItemsIntoParcel().DeliveryDuration + 1f);
		PlayerInput.ClickOn(door);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is Parcel.ParcelBox box && !box.IsMoving, 600));
		var parcel = (Parcel.ParcelBox)Player.Me.ActiveMovable;
		CareerHoverTests.Throw();
		var poured = new System.Collections.Generic.List<int>();
		while (poured.Count < liquids.Length)
		{
			// Each bottle taken out of the box is poured into a pot of its own on the floor.
			Container pot = Game.KitchenServices.ObjectsFactory.CreateContainer(4600, new Vector3(-8f + 2.5f * poured.Count, 0f, -4f), Vector3.one, Quaternion.identity);
			// The player turns to the pot, then steps back to the box and takes a bottle out.
			PlayerInput.AimAt(pot);
			PlayerInput.ClickOn(parcel);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is InfiniteFluidProduct held && !held.IsMoving, 300));
			var bottle = (InfiniteFluidProduct)Player.Me.ActiveMovable;
			float stock = bottle.stats.quantity;

			// Clicked on the pot, the bottle is held over it; the held click and the mouse drawn back tip it to pour.
			PlayerInput.ClickOn(pot);
			Assert.True(ContextStrategyController.Me.IsCurrentContextMode);
			Input.SetMouseButton(0, true);
			Input.SetAxis("Mouse Y", -10f);
			EngineLoop.Step(10);
			Input.SetAxis("Mouse Y", 0f);
			Assert.True(EngineLoop.StepUntil(() => pot.FluidsQuantity > 0f, 300));
			Input.SetMouseButton(0, false);
			// The right click sets the bottle upright and ends the pouring.
			PlayerInput.Click(1);
			Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && !bottle.AddingStart, 120));
			Assert.True(EngineLoop.StepUntil(() => Mathf.Abs(stock - bottle.stats.quantity - pot.FluidsQuantity) < 0.001f, 600));
			Assert.Equal(bottle.ID, pot.GetContainerFluidState());
			poured.Add(bottle.ID);
			CareerHoverTests.Throw();
		}
		Assert.Equal(liquids, poured.OrderBy(id => id));
		Assert.Empty(errors.All);
	}

	// A seedling planted in the pot and still cooking under C60 when the next day starts turns into a monster.
	private static Seedling MonsterPlant(ShelterService shelter, PlantPot pot)
	{
		Seedling seedling = ShelterKitchen.PlantSeedling(pot);
		pot.PlantPotBoosters.ApplyBooster(Booster.Types.C60);
		shelter.Farm.OnNewDay();
		Assert.Equal(Seedling.SeedlingState.Monster, seedling.CurrentState);
		return seedling;
	}

	// The player turns to the other pot, away from what was let go of, and comes back to click the dead plant with
	// empty hands: it is taken out and the pot is free again.
	private static void TakeOut(PlantPot pot, Seedling seedling)
	{
		PlayerInput.AimAt(Object.FindObjectsOfType<PlantPot>().First(other => other != pot));
		PlayerInput.ClickOn(seedling.Monster);
		Assert.Equal(PlantPot.PlantPotStates.Empty, pot.CurrentState);
		Assert.Null(pot.Seedling);
	}

	[Fact]
	public void AMonsterPlantClickedWithTheKnifeIsKilledByItsSwingAndTakenOutSoThePotIsFreeAgain()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		PlantPot pot = shelter.Farm.PlantPots.First();
		Seedling seedling = MonsterPlant(shelter, pot);
		ShelterKnifeBetter knife = ShelterKitchen.Knife(new Vector3(0f, 0.2f, -3f));

		PlayerInput.ClickOn(knife);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 300));
		PlayerInput.ClickOn(seedling.Monster);
		// The swing's context ends and gives the kitchen its input back.
		Assert.True(EngineLoop.StepUntil(() => seedling.Monster.IsDead && ContextStrategyController.Me.CurrentContextRelation == null, 300));
		CareerHoverTests.Throw();
		TakeOut(pot, seedling);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AMonsterPlantShotWithTheRifleDiesAndIsTakenOutSoThePotIsFreeAgain()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		PlantPot pot = shelter.Farm.PlantPots.First();
		Seedling seedling = MonsterPlant(shelter, pot);
		Rifle rifle = ShelterJobWeaponTests.RifleOnItsHolder();
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 3);

		// The rifle taken from its holder by a click loads.
		PlayerInput.ClickOn(rifle);
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 3, Program.MaxFrames));
		PlayerInput.AimAt(seedling.Monster);
		PlayerInput.Click();
		Assert.Equal(2, rifle.LoadedAmmo);
		Assert.True(seedling.Monster.IsDead);
		CareerHoverTests.Throw();
		TakeOut(pot, seedling);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheY3BoosterBoughtFromTheCaravanIsTakenFromItsShelfAndPouredOnAPlantedPotWhoseMonsterChanceItClears()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		var door = ShelterKitchen.ParcelChute().GetComponent<CS.InteractableDoor.InteractableDoorController>();
		PlantPot pot = shelter.Farm.PlantPots.First();
		ShelterKitchen.PlantSeedling(pot);
		Assert.True(pot.CurrentChanceToSpawnMonster > 0f);
		// A Y3 bought from the caravan comes with the parcel; taken at the door, it goes onto the boosters' shelf.
		shelter.Trade.AddBoughtItem(Game.Configurations.Common.Prices.GetPriceData(4522, AssetBundleType.VIRTUAL), 1);
		shelter.ShelterTimeManager.UpdateDayTime(shelter.Trade.ConvertBoughtItemsIntoParcel().DeliveryDuration + 1f);
		PlayerInput.ClickOn(door);
		Assert.True(EngineLoop.StepUntil(() => shelter.Farm.GetBoosterCount(Booster.Types.Y3) == 1, 600));

		PlayerInput.ClickOn(Object.FindObjectsOfType<BoosterSpawnSpot>().First(spot => spot.SpotType == Booster.Types.Y3));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is Booster booster && booster.CurrentType == Booster.Types.Y3 && !booster.IsMoving, 300));
		Assert.Equal(0, shelter.Farm.GetBoosterCount(Booster.Types.Y3));
		// Clicked on the pot, the bottle is tipped over it.
		PlayerInput.ClickOn(pot);
		Assert.True(EngineLoop.StepUntil(() => pot.PlantPotBoosters.ActiveBoosters.Count > 0 && !ContextStrategyController.Me.IsCurrentContextMode, 600));

		Assert.Equal(new[] { Booster.Types.Y3 }, pot.PlantPotBoosters.ActiveBoosters);
		Assert.Equal(0f, pot.CurrentChanceToSpawnMonster);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void FactionTwosFirstHuntRewardsTheArmadilloStewWhichUnlocksTheArmadilloAndItsLureAndTheRiflesBiggerMagazine()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterFactionsService factions = shelter.FactionsService;
		// The first faction's two quests, done and handed in at the day's review, unlock the second faction and its hunt.
		ShelterFaction first = factions.CurrentFaction;
		factions.ProgressQuests();
		factions.CompleteQuest(first.ActiveQuest, out _);
		factions.CompleteQuest(first.ActiveQuest, out FactionQuest hunt);
		Assert.Equal(2, hunt.Faction.Id);
		Assert.Equal(new[] { "shelter_quest_dialogueBefore_2_1_1" }, hunt.GetStartDialogueLocIds());
		Rifle rifle = ShelterJobWeaponTests.RifleOnItsHolder();
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 5);
		PlayerInput.ClickOn(rifle);
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 5, Program.MaxFrames));
		var armadilloLure = Game.Configurations.Common.Prices.GetPriceData(4302, AssetBundleType.DUMMY);
		Assert.False(shelter.Trade.IsItemAvailable(armadilloLure));

		// Three rats come out, and the player shoots each from afar.
		MutantSpawnPoint point = Object.FindObjectsOfType<MutantSpawnPoint>().First(p => !p.forFlyingMutants);
		for (int i = 0; i < 3; i++)
		{
			Mutant rat = ShelterMutantSpawnersManager.Me.SpawnMutant(point, MutantType.MutatedRat);
			EngineLoop.Step();
			PlayerInput.AimAt(rat, false);
			PlayerInput.Click();
			Assert.False(rat.IsAlive);
			Assert.True(EngineLoop.StepUntil(() => rifle.CurrentState == Rifle.State.Free, 120));
		}
		Assert.False(ShelterMutantsManager.Me.IsMutantUnlocked(MutantType.MutatedArmadillo));
		factions.ProgressQuests();

		Assert.Equal(FactionQuestState.Completed, hunt.State);
		Assert.Contains(RecipesManager.Me.knownRecipes, recipe => recipe.ID == 4503);
		Assert.True(ShelterMutantsManager.Me.IsMutantUnlocked(MutantType.MutatedArmadillo));
		Assert.False(ShelterMutantsManager.Me.IsMutantUnlocked(MutantType.MutatedVulture));
		Assert.True(shelter.Trade.IsItemAvailable(armadilloLure));
		Assert.True(rifle.HasUpgrade(Rifle.Upgrade.Magazine));
		Assert.Equal(10, rifle.MagazineSize);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheTutorialsWateringPhaseOpensWithItsShippedPopupWhichTheHandbookThenLists()
	{
		UnityEngine.PlayerPrefs.DeleteKey(Shelter.Tutorial.ShelterTutorialService.TUTORIAL_COMPLETED_PREF);
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start(tutorial: true);
		Shelter.GUI.GUIShelterPopup welcome = Shelter.GUI.GUIShelter.Me.WelcomePopup;
		Assert.True(EngineLoop.StepUntil(() => welcome.IsActive, 600));
		var tutorial = Shelter.Tutorial.ShelterTutorialController.Me;
		Assert.False(tutorial.PopupActive);

		welcome.transform.Find("Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => tutorial.PopupActive, 600));
		Transform popup = tutorial.transform.Find("Popup");
		Assert.Equal("Watering", popup.Find("Title").GetComponent<AutoLocalizedTextMeshProUGUI>().text);
		Assert.Equal("Hold a bottle of water over a pot and pour until the soil is wet.", popup.Find("Message").GetComponent<AutoLocalizedTextMeshProUGUI>().text);
		// The handbook lists the tutorials shown so far.
		shelter.Tutorial.GlobalData.GetTutorialsForTutorialWindow(out var listed, shelter.Tutorial.IsActive, shelter.Tutorial.IsActive);
		Assert.Equal(new[] { "shelter_tutorial_watering" }, listed.Select(data => data.TutorialID));
		popup.Find("Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !tutorial.PopupActive, 60));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheHandbooksNewestFirstSortPutsTheLatestUnlockedRecipeFirstAndTheOldestFirstSortTheEarliest()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		var order = shelter.FactionsService.RecipesInUnlockOrder;
		RecipesManager.Me.UnlockRecipe(order[0], false, false, false);
		RecipesManager.Me.UnlockRecipe(order[order.Count - 1], false, false, false);
		var earliest = new Shelter.GUI.Handbook.GUIHandbookRecipesGridElementData(order[0]);
		var latest = new Shelter.GUI.Handbook.GUIHandbookRecipesGridElementData(order[order.Count - 1]);
		var cards = new System.Collections.Generic.List<Shelter.GUI.Handbook.GUIHandbookRecipesGridElementData> { earliest, latest };

		cards.Sort(Shelter.GUI.Handbook.GUIHandbookRecipesGridSort.DateHighestToLowestSort);
		Assert.Same(latest, cards[0]);
		cards.Sort(Shelter.GUI.Handbook.GUIHandbookRecipesGridSort.DateLowestToHighestSort);
		Assert.Same(earliest, cards[0]);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ATutorialStepForACookedPartOnASkewerIsNotMetByACookedPartInTheHand()
	{
		using var errors = new LoggedErrors();
		ShelterKitchen.Start();
		Product potatoes = ProductsManager.Me.CreateProduct(4001, new Vector3(-1f, 0f, -2f), Vector3.one);
		EngineLoop.Step(2);
		potatoes.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart held && !held.IsMoving, 300));
		var potato = (ProductPart)Player.Me.ActiveMovable;
		potato.stats.thermalGoodness.SetAverageValue(GoodnesType.ThermalBoiling, 100f);
		var step = new GameObject("step").AddComponent<Shelter.Tutorial.CSQCShelterConditionProductPartsWithThermalGoodnessOnSkewer>();
		step.productId = potato.ID;
		step.goodnessType = GoodnesType.ThermalBoiling;
		step.thermalGoodness = 50f;
		step.howManyProductsCondition = CS.CookingSchool.RangeCondition.Any;
		step.createQuests = false;

		Assert.Null(potato.OwnerSkewer);
		Assert.False(step.Check());
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ATutorialHintShownToStayIsNotHiddenByTheTimerOfTheTimedHintBeforeIt()
	{
		using var errors = new LoggedErrors();
		ShelterKitchen.Start();
		var tutorial = Shelter.Tutorial.ShelterTutorialController.Me;
		var hint = ShelterKitchen.Part<Shelter.GUI.GUIHintView>(tutorial.gameObject, "Hint");
		ShelterKitchen.Set(hint, "hintTitle", ShelterKitchen.Part<AutoLocalizedTextMeshProUGUI>(hint.gameObject, "Title"));
		ShelterKitchen.Set(hint, "hintMsg", ShelterKitchen.Part<AutoLocalizedTextMeshProUGUI>(hint.gameObject, "Message"));
		ShelterKitchen.Set(tutorial, "fullScreenHintView", hint);

		tutorial.ShowHint("Watering", "shelter_tutorial_watering", false, 1);
		EngineLoop.Step(30);
		tutorial.ShowHint("Watering", "shelter_tutorial_watering", false);
		EngineLoop.Step(90);
		Assert.True(tutorial.HintActive);
		Assert.Empty(errors.All);
	}
}
