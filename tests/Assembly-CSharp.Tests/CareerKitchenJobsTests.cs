/*
 * Engine tests of the kitchen's jobs in a played career or sandbox scene. They cover repairs
 * through RepairMode with the company wheel and its prices, the bin, a skewer, a carried pan,
 * buying and upgrading recipes with cooking points, the day's promoted products, experience levels
 * at the day's change, broken stands across save and load, and an egg's crack speed. Input goes
 * through the Input stub: each key or button is set, a frame is stepped, and it is released. Waits
 * use EngineLoop.StepUntil with a frame limit, and a false result fails the test. Bin, WornStand
 * and Click build scene objects and input in code.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerKitchenJobsTests
{
	private static TrashSpawnPoint Bin()
	{
		// The bin sits on the clickable layer with a default-sized box collider, three units ahead
		// of the origin. The tests call its OnLeftClick directly.
		var bin = CareerScene.Make<TrashSpawnPoint>("Bin");
		bin.gameObject.layer = LayerMask.NameToLayer("Clickable");
		bin.gameObject.AddComponent<BoxCollider>();
		bin.transform.position = new Vector3(0f, 0f, 3f);
		return bin;
	}

	// A kitchen stand worn down to the given condition, on the clickable layer, before the player.
	internal static Repairable WornStand(Vector3 position, float hp)
	{
		// Built inactive so that Unity defers Awake and OnEnable of the added components until the
		// Repairable holds its DestructibleBase and an empty component list. The condition is
		// written only after activation.
		var stand = new GameObject("Stove") { layer = LayerMask.NameToLayer("Clickable"), tag = "Repairable" };
		stand.SetActive(false);
		stand.transform.position = position;
		stand.AddComponent<BoxCollider>();
		var condition = stand.AddComponent<DestructibleBase>();
		var repairable = stand.AddComponent<Repairable>();
		repairable.destructibleBase = condition;
		repairable.destructibleComponents = new List<DestructibleComponent>();
		stand.SetActive(true);
		condition.CurrentHP = hp;
		return repairable;
	}

	private static void Click()
	{
		// The button is held for one stepped frame and released in the next, so the press and the
		// release each fall in a frame of their own.
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	[Fact]
	public void ARepairIsPaidToTheChosenShippedCompanyAndRefusedWhenTheCashIsShort()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The stands are placed one unit ahead of the main camera, three units apart sideways, so
		// shifting the camera by three aims it at another stand.
		Transform eye = Camera.main.transform;
		Repairable stove = WornStand(eye.position + new Vector3(0f, 0f, 1f), 5000f);
		Repairable oven = WornStand(eye.position + new Vector3(3f, 0f, 1f), 5000f);
		Repairable grill = WornStand(eye.position + new Vector3(-3f, 0f, 1f), 5000f);
		float cash = PlayerStats.Me.Cash;
		RepairMode.Me.TurnOn();
		EngineLoop.Step(2);

		// The stove, at half its condition, is repaired by the first company.
		var paid = new List<float>();
		Click();
		paid.Add(cash - PlayerStats.Me.Cash);

		// Before the oven, the next company is chosen with the wheel.
		eye.position += new Vector3(3f, 0f, 0f);
		EngineLoop.Step(2);
		Input.SetAxis("Mouse ScrollWheel", -1f);
		EngineLoop.Step();
		Input.SetAxis("Mouse ScrollWheel", 0f);
		EngineLoop.Step(20);
		Click();
		// The second price is the drop in cash since the start, less the 250 already paid for the
		// stove.
		paid.Add(cash - paid[0] - PlayerStats.Me.Cash);

		// The cash left cannot pay for the grill.
		eye.position -= new Vector3(6f, 0f, 0f);
		EngineLoop.Step(2);
		Click();
		Assert.Empty(errors.All);

		// 50 % missing at 5 per percent, times each company's price.
		Assert.Equal(new[] { 250f, 375f }, paid);
		Assert.True(stove.DuringRepair);
		Assert.True(oven.DuringRepair);
		Assert.Equal(2, RepairCompanyList.Me.SelectedToHire.ID);
		Assert.Equal(RepairMode.IconMode.CantAfford, RepairMode.Me.iconMode);
		Assert.False(grill.DuringRepair);
		// Both payments together, 250 + 375 = 625, are gone from the starting cash. The refused
		// grill cost nothing.
		Assert.Equal(cash - 625f, PlayerStats.Me.Cash);
	}

	[Fact]
	public void InTheSandboxAStandRepairedAgainByAnotherCompanyFreesThatCompanysRepairSlot()
	{
		using var errors = new LoggedErrors();
		CareerScene.Sandbox();
		Transform eye = Camera.main.transform;
		Repairable stove = WornStand(eye.position + new Vector3(0f, 0f, 1f), 5000f);
		RepairMode.Me.TurnOn();
		EngineLoop.Step(2);

		// The first company repairs the stove at once.
		Click();
		// In the sandbox the repair is complete as soon as the click has been stepped. The
		// condition is back at MaxHP without any waiting.
		Assert.Equal(stove.destructibleBase.MaxHP, stove.destructibleBase.CurrentHP);

		// Worn down again, it is repaired by the next company, chosen with the wheel.
		stove.destructibleBase.CurrentHP = 5000f;
		EngineLoop.Step(2);
		Input.SetAxis("Mouse ScrollWheel", -1f);
		EngineLoop.Step();
		Input.SetAxis("Mouse ScrollWheel", 0f);
		EngineLoop.Step(20);
		Click();

		Assert.Equal(2, RepairCompanyList.Me.SelectedToHire.ID);
		Assert.Equal(stove.destructibleBase.MaxHP, stove.destructibleBase.CurrentHP);
		// Every company's CountOfRepair reads zero afterwards, the first company's included, even
		// though it repaired this stand earlier.
		Assert.All(RepairMode.Me.CountOfRepair, count => Assert.Equal(0, count));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AProductInHandClickedOnTheBinIsThrownAway()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		TrashSpawnPoint bin = Bin();
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(-1f, 0f, 0f));
		EngineLoop.Step(2);
		// The tomato is picked through ActionsManager instead of a click, so no aiming is
		// involved. The wait lasts until it is the active movable and has stopped moving.
		Assert.True(ActionsManager.Me.Pick(tomato));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)tomato && !tomato.IsMoving, 200));

		bin.OnLeftClick();

		// A destroyed Unity object compares equal to null, so this waits for the tomato to be
		// destroyed.
		Assert.True(EngineLoop.StepUntil(() => tomato == null, 200));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void APanInHandClickedOnTheBinIsEmptiedIntoItAndStaysInHand()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		TrashSpawnPoint bin = Bin();
		// Container 101 is the one the catalogue test loads. The chicken part is put into it
		// before the pan is picked.
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f));
		Career2CheckoutTests.Put(pan, chicken);
		Assert.True(ActionsManager.Me.Pick(pan));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pan && !pan.IsMoving, 200));

		bin.OnLeftClick();

		Assert.True(EngineLoop.StepUntil(() => chicken == null, 300));
		Assert.Empty(pan.Parts);
		// Only the pan's contents go into the bin. The chicken is destroyed and Parts is empty,
		// while the pan remains the active movable.
		Assert.Same(pan, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ATomatoTakenOffTheSkewerInHandWithTheSpecialActionIsPutOnTheCounter()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// A skewer on the counter with a tomato on it, and a free counter.
		var root = new GameObject("Skewer") { layer = LayerMask.NameToLayer("Clickable") };
		// Built inactive and activated only after its Skewer has the attach and glide points,
		// which are set through CareerScene.Set.
		root.SetActive(false);
		root.transform.position = new Vector3(-1f, 0f, 2f);
		root.AddComponent<Rigidbody>();
		// A thin solid box serves as the skewer's body, next to a second, trigger box of default
		// size.
		root.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.02f);
		root.AddComponent<BoxCollider>().isTrigger = true;
		root.AddComponent<MovablePhysics>();
		var skewer = root.AddComponent<Skewer>();
		CareerScene.Set(skewer, "attachPoint", new GameObject("AttachPoint").transform);
		CareerScene.Set(skewer, "productGlidePoint", new GameObject("GlidePoint").AddComponent<SpawnPoint>());
		root.SetActive(true);
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(-1f, 0.2f, 2f));
		EngineLoop.Step(2);
		skewer.InstantAttachProductPart(tomato);
		TableSpawnPoint counter = CareerScene.Make<TableSpawnPoint>("Counter");
		counter.gameObject.layer = LayerMask.NameToLayer("Clickable");
		counter.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
		counter.transform.position = new Vector3(1f, 0f, 2f);

		Assert.True(ActionsManager.Me.Pick(skewer));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)skewer && !skewer.IsMoving, 300));
		// Aimed at the counter, the special action takes the tomato off onto it.
		PlayerInput.AimAt(counter);
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);

		// The special action's move is over once ActionsManager reports that nothing is moving.
		// Only then are the skewer, the tomato's owner and its place checked.
		Assert.True(EngineLoop.StepUntil(() => !ActionsManager.Me.SomethingIsMoving, 300));
		Assert.Empty(skewer.AttachedProducts);
		Assert.Null(tomato.OwnerSkewer);
		Assert.True(Vector3.Distance(counter.transform.position, tomato.transform.position) < 0.5f);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AShippedPanWithAProductIsCarriedOnACloneOfItsBodyAndPutDownOnACounterKeepsIt()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// A bare SpawnPoint with no collider or layer, reached through OnLeftClick rather than by
		// aiming.
		SpawnPoint counter = CareerScene.Make<SpawnPoint>("Counter");
		counter.transform.position = new Vector3(0f, 0f, 3f);
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f));
		Career2CheckoutTests.Put(pan, chicken);
		Assert.True(ActionsManager.Me.Pick(pan));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pan && !pan.IsMoving, 200));

		// Held, the pan's body colliders are cloned, and what is in the pan rides on the clone.
		Assert.True(EngineLoop.StepUntil(() => chicken.transform.parent != null && chicken.transform.parent.name == "Body(Clone)", 10));
		GameObject body = chicken.transform.parent.gameObject;
		Assert.NotNull(body.GetComponent<BoxCollider>());
		Vector3 held = pan.transform.position;
		// Moving the player moves the held pan. The clone follows the pan's position exactly, and
		// the chicken stays parented to the clone.
		Player.Me.transform.position += new Vector3(1f, 0f, 1f);
		EngineLoop.Step(2);
		Assert.NotEqual(held, pan.transform.position);
		Assert.Equal(pan.transform.position, body.transform.position);
		Assert.Same(body.transform, chicken.transform.parent);

		counter.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => counter.spawn == (IMovable)pan && !pan.IsMoving, 300));
		// Once the pan is on the counter, the clone is destroyed within ten frames and the chicken
		// is back among the pan's parts.
		Assert.True(EngineLoop.StepUntil(() => body == null, 10));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Contains(chicken, pan.Parts);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ALockedRecipeIsBoughtInTheCookbookOnceTheCookingPointsPayItsShippedCost()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Recipe friedPotatoes = RecipesManager.Me.GetRecipeTemplate(950);
		Assert.Contains(friedPotatoes, RecipesManager.Me.lockedRecipes);
		BuyRecipeButton buy = CareerScene.Make<BuyRecipeButton>("Buy", ("recipe", friedPotatoes));
		// 15 points are not enough, and Buy leaves the recipe locked. With 10 more, 25 in all, the
		// purchase goes through and 5 remain, so the cost is 20.
		PlayerStats.Me.AddCookingPoints(15);

		buy.Buy();
		Assert.Contains(friedPotatoes, RecipesManager.Me.lockedRecipes);

		PlayerStats.Me.AddCookingPoints(10);
		buy.Buy();
		Assert.Contains(friedPotatoes, RecipesManager.Me.knownRecipes);
		Assert.DoesNotContain(friedPotatoes, RecipesManager.Me.lockedRecipes);
		Assert.Equal(5, PlayerStats.Me.cookingPoints);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AKnownRecipeIsUpgradedInTheCookbookAndItsRunningOrderBecomesTheUpgrade()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Recipe chickenWithTomato = RecipesManager.Me.GetRecipeTemplate(1);
		// Starting the recipe puts it among the running ones, so the upgrade can be seen replacing
		// it in currentRecipes.
		RecipesManager.Me.StartRecipe(chickenWithTomato, -1, false);
		BuyRecipeButton upgrade = CareerScene.Make<BuyRecipeButton>("Upgrade", ("recipe", chickenWithTomato));
		// Exactly 30 points, and the upgrade spends all of them, leaving 0.
		PlayerStats.Me.AddCookingPoints(30);

		upgrade.Upgrade();

		Assert.Contains(chickenWithTomato, RecipesManager.Me.upgradedRecipes);
		// Recipe 1 moves to upgradedRecipes, and recipe 952 takes its place among the known
		// recipes and the running ones, with a profit of 55.
		Assert.Contains(952, RecipesManager.Me.knownRecipes.Select(r => r.ID));
		Assert.DoesNotContain(chickenWithTomato, RecipesManager.Me.knownRecipes);
		Assert.Equal(0, PlayerStats.Me.cookingPoints);
		Assert.Equal(new[] { 952 }, RecipesManager.Me.currentRecipes.Select(r => r.ID));
		Assert.Equal(55f, RecipesManager.Me.currentRecipes[0].Profit);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDaysMenuPromotesThreeShippedProductsAndOtherOnesTheNextDay()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		RecipeMenu.MenuItemsManager menu = Game.CurrentClassicGameService.MenuService.MenuItemsManager;
		int minimum = Game.Configurations.MenuSelectionSettings.MinAvailablePromotedProducts;

		// Two draws in a row stand for today and the next day. Today's draw holds three different
		// product ids, every id from both draws maps to a product group, and no id appears in
		// both.
		List<int> today = menu.DrawRandomPromotedProducts(minimum);
		List<int> tomorrow = menu.DrawRandomPromotedProducts(minimum);

		Assert.Equal(3, today.Distinct().Count());
		Assert.All(today.Concat(tomorrow), id => Assert.NotNull(ProductsManager.Me.GetProductGroup(id)));
		Assert.Empty(today.Intersect(tomorrow));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADayWhoseExperienceReachesTheNextLevelEarnsAPerkToChooseSkillPointsAndItsDecoration()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		int skillPoints = SkillSystem.Me.SkillPoints;
		Assert.False(DecorationManager.Me.IsDecorationUnlocked(302));
		// The 1000 experience is added as dish stars before the day closes. NextDay then raises
		// the level to 1.
		stats.AddExperience(1000, PlayerStats.ExperienceType.Dish_Stars);

		stats.NextDay();

		// The level-up gives one perk point and the skip reward in skill points. It unlocks
		// decoration 302 but not 303.
		Assert.Equal(1, stats.expLevel);
		Assert.Equal(1, SkillSystem.Me.PerkPoints);
		Assert.Equal(skillPoints + SkillSystem.Me.SkillPointsRewardOnSkip, SkillSystem.Me.SkillPoints);
		Assert.True(DecorationManager.Me.IsDecorationUnlocked(302));
		Assert.False(DecorationManager.Me.IsDecorationUnlocked(303));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AStandThatWearBreaksIsSavedBrokenAndAnIntactOneStaysOffTheBrokenListOnLoad()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Transform eye = Camera.main.transform;
		// The worn stand starts at 1 condition with DamagePerSecond 100 and CountOfActive 1, and
		// it must break within 600 frames. The intact stand starts at 5000 with neither set, and
		// the IDs below tell the two apart.
		ActionDestructable worn = WornStand(eye.position + new Vector3(0f, 0f, 1f), 1f).gameObject.AddComponent<ActionDestructable>();
		ActionDestructable intact = WornStand(eye.position + new Vector3(3f, 0f, 1f), 5000f).gameObject.AddComponent<ActionDestructable>();
		worn.ID = 1;
		intact.ID = 2;
		worn.DamagePerSecond = 100f;
		worn.CountOfActive = 1;

		Assert.True(EngineLoop.StepUntil(() => worn.destructibleBase.IsDestroyed, 600));
		Assert.Contains(worn.gameObject, Game.KitchenServices.Stands.BrokenStands);
		// Besides being listed in BrokenStands, the broken stand's save record has isBreak set.
		Assert.True(((ActionDestructable.ActionDestructableSave)worn.SaveYourself()).isBreak);

		// The intact stand's own save record is applied back to it. Afterwards it is still not
		// destroyed and stays off BrokenStands.
		intact.SaveYourself().AfterLoad();
		Assert.False(intact.destructibleBase.IsDestroyed);
		Assert.DoesNotContain(intact.gameObject, Game.KitchenServices.Stands.BrokenStands);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADayWhoseExperienceLandsExactlyOnTheTopLevelsMinimumReachesTheTopLevel()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		Constants.LevelsInfo top = Constants.Me.ExperienceLevelsThreshold.Last();
		// The daily bonus is counted as 0 on a skipped day, and the added amount leaves room for
		// exactly that bonus. With experience E, top minimum T and bonus D, NextDay ends at E + (T
		// - E - D) + D = T.
		int daily = LanleTix.Singleton<EventsManager>.Me.DaySkipped ? 0 : Constants.Me.DailyExperience;
		stats.AddExperience(top.LevelMinExp - stats.experience - daily, PlayerStats.ExperienceType.Dish_Stars);

		stats.NextDay();

		Assert.Equal(top.LevelMinExp, stats.experience);
		Assert.Equal(top.Level, stats.expLevel);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnEggThrownGentlyAgainstTheWallStaysWholeAndBreaksWhenThrownHardAtItLater()
	{
		CareerScene.Play();
		// A boiled egg lying on the counter, and a wall a little further on. The kitchen ships no egg
		// products, so what the egg breaks into is not looked at.
		var root = new GameObject("Egg");
		root.SetActive(false);
		root.transform.position = new Vector3(0f, 0f, 2f);
		root.AddComponent<Rigidbody>();
		root.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.06f, 0.05f);
		root.AddComponent<MovablePhysics>();
		var egg = root.AddComponent<Egg>();
		// The egg is set to its Coagulated state through CareerScene.Set before the object is
		// activated.
		CareerScene.Set(egg, "CurrentState", Egg.EggState.Coagulated);
		root.SetActive(true);
		var wall = new GameObject("Wall");
		wall.transform.position = new Vector3(0f, 0f, 4f);
		wall.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
		EngineLoop.Step(2);

		// Tossed softly, it reaches the wall slower than an egg breaks at.
		ActionsManager.Me.Throw(egg, Vector3.forward, true, egg.SpeedNeededToCrack / 2f);
		root.transform.position = wall.transform.position;
		EngineLoop.Step(2);
		// Under Unity's null comparison, not null here means the egg was not destroyed.
		Assert.True(egg != null);
		// Put back on the counter, so the second throw starts from the same spot as the first.
		root.transform.position = new Vector3(0f, 0f, 2f);
		EngineLoop.Step(2);

		// Thrown hard, it breaks on the wall.
		ActionsManager.Me.Throw(egg, Vector3.forward, true, egg.SpeedNeededToCrack * 2f);
		root.transform.position = wall.transform.position;
		EngineLoop.Step(2);
		Assert.True(egg == null);
	}
}
