using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using Recipes.Scoring;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerNewKitchenTests
{
	private const int Tomato = 1;
	private const int ChickenBreast = 3;
	private const int Carrot = 4;
	private const int FryingPan = 101;
	private const int OliveOil = 6;
	private const int Salt = 7;
	private const int CuttingBoard = 21;
	private const int Plate = 100;
	private const int BakingTray = 103;
	private const int MixingBowl = 104;

	[Fact]
	public void ANewCareerTakesItsFirstOrderWithNoPlateAndGoesBankruptAtAnOrderOnlyOnceItCannotBuyOne()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// No plate lies in the kitchen; the plate stack sells one for less than the cash.
		Assert.Equal(0, PlateCounter.Me.PlatesCount);

		SpecialModeScene.PassPreparation();
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > 0, 3000));
		EngineLoop.Step(2);
		Assert.False(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.False(BankruptAnimation.Me.gameObject.activeSelf);

		// With the cash below a plate's price, the next order bankrupts the kitchen.
		PlayerStats.Me.ForceSetCash(Game.Configurations.Common.Prices.GetPrice(Plate, AssetBundleType.CONTAINERS) - 1f);
		int orders = RecipesManager.Me.currentRecipes.Count;
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > orders, 20000));
		Assert.True(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.True(BankruptAnimation.Me.gameObject.activeSelf);
		Assert.Empty(errors.All);
	}

	// The player holds the knife over the cutting board: the context moves it with the arrow keys (or the mouse) and
	// the special action (F) brings it down through what lies on the board.
	[Fact]
	public void FourCutsWithTheKnifeOnTheCuttingBoardSliceATomatoIntoPiecesThatTomatoSlicesScoresPerfect()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		KnifeBetter knife = SliceATomato();

		List<ProductPart> pieces = Object.FindObjectsOfType<ProductPart>().Where(p => p.ID == Tomato).ToList();
		Assert.Equal(5, pieces.Count);
		Assert.Equal(120f, pieces.Sum(p => p.stats.quantity), 1);
		DishComponentQualityRequirements slices = Game.Configurations.Common.Recipes.FindRecipe(1).components.Single(c => c.name == "TomatoSlices").qualityRequirements.Single(r => r.productID == Tomato);
		Assert.All(pieces, p => Assert.Equal(ProductScoreOutcomeType.Perfect, p.stats.GetTechnicalScore(slices, out _, out _).ScoreOutcomeType));
		Assert.Same(knife, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	// A tomato from the pantry sliced on the cutting board with the knife, which is returned in hand.
	private static KnifeBetter SliceATomato()
	{
		// The cutting board, sold among the utensils, and the knife lie on the counter before the player.
		Container board = Game.KitchenServices.ObjectsFactory.CreateContainer(CuttingBoard, new Vector3(0f, 0f, 3f), Vector3.one, Quaternion.identity);
		KnifeBetter knife = (KnifeBetter)Game.KitchenServices.ObjectsFactory.CreateTool(201, new Vector3(0.6f, 0f, 3f), Quaternion.identity, Vector3.one);
		Assert.IsType<SliceContainer>(board);

		// Four cuts, a fifth of the tomato apart.
		CutOnTheBoard(Tomato, board, knife, 5);
		return knife;
	}

	// A product from the pantry onto the board, then the knife in hand and a click on the board, and the part cut into
	// equal pieces; the right click takes the knife back into the hand, and the pieces are returned.
	internal static List<ProductPart> CutOnTheBoard(int id, Container board, KnifeBetter knife, int pieces)
	{
		TakeFromThePantry(id);
		var part = (ProductPart)Player.Me.ActiveMovable;
		PlayerInput.ClickOn(board);
		Assert.True(EngineLoop.StepUntil(() => board.Parts.Contains(part) && !part.IsMoving, 300));
		PlayerInput.ClickOn(knife);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 300));
		PlayerInput.ClickOn(board);
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.CurrentStrategy?.Context is ControlSquareStrategy, 300));

		Bounds whole = part.GetComponent<MeshCollider>().bounds;
		var cuts = new List<ProductPart>();
		KnifeBetter.OnCut += cuts.Add;
		try
		{
			for (int k = 1; k < pieces; k++)
			{
				float z = whole.min.z + whole.size.z * k / pieces;
				float way = Mathf.Sign(z - knife.transform.position.z);
				Input.SetAxis("Mouse Y", 0.25f * way);
				Assert.True(EngineLoop.StepUntil(() => (knife.transform.position.z - z) * way >= 0f, 600));
				Input.SetAxis("Mouse Y", 0f);
				Input.SetKey(KeyCode.F, true);
				EngineLoop.Step();
				Input.SetKey(KeyCode.F, false);
				Assert.True(EngineLoop.StepUntil(() => cuts.Count == k && ContextStrategyController.Me.CurrentStrategy?.Context is ControlSquareStrategy, 300));
			}
		}
		finally
		{
			KnifeBetter.OnCut -= cuts.Add;
		}
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		return knife.cuttedParts.Where(p => p != null).ToList();
	}

	// The hot oven: a free place in its baking chamber.
	internal static SpawnPoint Oven(Vector3 position)
	{
		SpawnPoint ovenPlace = Place(position);
		var oven = new GameObject("Oven");
		oven.SetActive(false);
		oven.transform.position = position;
		var chamber = oven.AddComponent<BoxCollider>();
		chamber.isTrigger = true;
		chamber.size = new Vector3(0.5f, 0.4f, 0.5f);
		HeatTrigger heat = oven.AddComponent<HeatTrigger>();
		CareerScene.Set(heat, "thermalGoodnesType", GoodnesType.ThermalBaking);
		heat.constHeat = 2000f;
		oven.SetActive(true);
		return ovenPlace;
	}

	// Olive oil from the pantry poured into the utensil by a click and the mouse's tilt until the grams are in, and the
	// bottle put down on its place.
	internal static void PourOil(Container into, float grams, SpawnPoint bottlePlace)
	{
		TakeFromThePantry(OliveOil);
		PlayerInput.ClickOn(into);
		Input.SetAxis("Mouse Y", -10f);
		EngineLoop.Step(10);
		Input.SetAxis("Mouse Y", 0f);
		Assert.True(PlayerInput.Hold(0, () => into.FluidsQuantity >= grams, 600));
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PlayerInput.ClickOn(bottlePlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));
	}

	// A product taken from the pantry: the player clicks it on its shelf and has it in hand.
	internal static void TakeFromThePantry(int id)
	{
		PlayerInput.ClickOn(Object.FindObjectsOfType<Product>().First(p => p.ID == id));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null && !Player.Me.ActiveMovable.IsMoving, 300));
	}

	// A free place on the counter, where the player puts what is in hand.
	internal static SpawnPoint Place(Vector3 position)
	{
		var place = new GameObject("Counter place").AddComponent<SpawnPoint>();
		place.gameObject.layer = LayerMask.NameToLayer("Clickable");
		place.transform.position = position;
		place.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.3f);
		return place;
	}

	[Fact]
	public void TheMixingBowlIsFilledAndTakenByClicksAndRecipe3IsBakedWithItsOilPouredOnTheTrayAndServedWithTheOilCounted()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The checkout, the baking tray on the counter, the hot oven with a free place in it, the mixing bowl and two
		// free places on the counter.
		CheckoutSpawnPoint checkout = Career2CheckoutTests.Counter(new Vector3(-1.5f, 0f, 3f));
		Container tray = Game.KitchenServices.ObjectsFactory.CreateContainer(BakingTray, new Vector3(0f, 0f, 3f), Vector3.one, Quaternion.identity);
		SpawnPoint ovenPlace = Oven(new Vector3(0f, 0f, 4.5f));
		Container bowl = Game.KitchenServices.ObjectsFactory.CreateContainer(MixingBowl, new Vector3(3f, 0f, 3f), Vector3.one, Quaternion.identity);
		SpawnPoint bowlPlace = Place(new Vector3(1.5f, 0f, 3f));
		SpawnPoint bottlePlace = Place(new Vector3(1.5f, 0f, 4f));

		// A tomato clicked into the mixing bowl; the bowl with it taken in hand and put down.
		TakeFromThePantry(Tomato);
		PlayerInput.ClickOn(bowl);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && bowl.Parts.Any(p => p.ID == Tomato && !p.IsMoving), 300));
		PlayerInput.ClickOn(bowl);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bowl && !bowl.IsMoving, 300));
		PlayerInput.ClickOn(bowlPlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !bowl.IsMoving, 300));
		Assert.Contains(bowl.Parts, p => p.ID == Tomato);

		// Recipe 3: two carrots onto the tray, then the olive oil poured over it until 20 g are in, and the bottle put down.
		Recipe order = RecipesManager.Me.StartRecipe(RecipesManager.Me.GetRecipeTemplate(3), -1, false);
		order.currentTime = 60f;
		for (int i = 0; i < 2; i++)
		{
			TakeFromThePantry(Carrot);
			PlayerInput.ClickOn(tray);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && tray.Parts.Count(p => p.ID == Carrot && !p.IsMoving) == i + 1, 300));
		}
		PourOil(tray, 20f, bottlePlace);

		// The tray with its carrots and oil carried into the oven, baked through there, where its oil heats, and taken
		// to the checkout for the order.
		PlayerInput.ClickOn(tray);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == tray && !tray.IsMoving, 300));
		PlayerInput.ClickOn(ovenPlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !tray.IsMoving, 300));
		Assert.True(EngineLoop.StepUntil(() => tray.Parts.All(p => p.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalBaking) >= 100f), 3000));
		Assert.All(tray.Parts, p => Assert.Equal(0f, p.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying)));
		Assert.True(tray.FluidsTemperature > 50f);
		PlayerInput.ClickOn(tray);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == tray && !tray.IsMoving, 300));
		Recipes.RecipeScoreData score = null;
		System.Action<Recipes.RecipeScoreData> brought = s => score = s;
		CheckoutStand.OnBringOutOrder += brought;
		PlayerInput.ClickOn(checkout);
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player && !CheckoutStand.Me.LockedAction, 300));
		CheckoutStand.Me.Tablet.GUI.ShowRecipeChoice();
		EngineLoop.Step();
		CheckoutStand.Me.Tablet.GUI.recipeChoice.GetComponentsInChildren<CS.GUI.ScreenUI.TabletGUIRecipeChoiceButton>().Single().Click();
		Assert.True(EngineLoop.StepUntil(() => score != null, 600));
		CheckoutStand.OnBringOutOrder -= brought;

		// The oil is scored as the recipe's oil: the poured mixture, its olive oil taste as asked. The hot oil and the
		// carrots have taken each other's taste, which the recipe itself brings together: no taste of either is unwanted.
		ProductDetailedScore oil = score.dishComponentsScores.Single().productsDetails.Single(d => d.ProductID == Constants.Me.fluidInfos.MixtureID);
		Assert.InRange(oil.ProductQuantity, 20f, 25f);
		Assert.Equal(1f, oil.TasteDetails.GetTasteValue(OliveOil));
		Assert.DoesNotContain(oil.TasteDetails.Tastes, t => t.ScoreOutcomeType == ProductScoreOutcomeType.Unwanted);
		ProductDetailedScore[] carrots = score.dishComponentsScores.Single().productsDetails.Where(d => d.ProductID == Carrot).ToArray();
		Assert.Equal(2, carrots.Length);
		Assert.All(carrots, c => Assert.DoesNotContain(c.TasteDetails.Tastes, t => t.ScoreOutcomeType == ProductScoreOutcomeType.Unwanted));
		Assert.All(carrots, c => Assert.Equal(1f, c.TasteDetails.Score01));
		// Baked as the recipe asks, the carrots' and the oil's heat carries no unwanted share.
		Assert.All(carrots, c => Assert.Equal(1f, c.ThermalDetails.Score01));
		Assert.DoesNotContain(oil.ThermalDetails.Thermals, t => t.ScoreOutcomeType == ProductScoreOutcomeType.Unwanted);
		Assert.Equal(1f, oil.ThermalDetails.Score01);
		Assert.Empty(score.mistakes.unwantedProductsIDs);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheFirstPickUpInANewCareerShowsTakingThings()
	{
		// A player who has seen no hint yet; the kitchen's GUI holds the hint window, which it starts (the scene's GUI
		// itself stays off).
		PlayerPrefs.DeleteKey("Hintorial_" + HintorialType.Start);
		PlayerPrefs.DeleteKey("Hintorial_" + HintorialType.FirstPick);
		using var errors = new LoggedErrors();
		GUIHintorialWindow hint = null;
		CareerScene.Play(kitchenExtras: () =>
		{
			hint = GUIKitchen.Me.hintorial = (GUIHintorialWindow)CareerScene.Widget(typeof(GUIHintorialWindow), "Hintorial", GUIKitchen.Me.transform);
			hint.Init();
		});

		// The welcome hint comes first; the right click closes it.
		Assert.Equal("Welcome to your kitchen", hint.Title);
		Assert.True(hint.IsActive);
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !hint.IsActive, 100));

		// A frying pan on the counter, taken in hand.
		Container pan = Game.KitchenServices.ObjectsFactory.CreateContainer(FryingPan, new Vector3(0f, 0f, 3f), Vector3.one, Quaternion.identity);
		PlayerInput.ClickOn(pan);
		Assert.True(EngineLoop.StepUntil(() => hint.IsActive, 100));
		Assert.Equal("Taking things", hint.Title);
		PlayerInput.Click(1);
		Assert.False(hint.IsActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ARightClickWhileTheHintFadesInLeavesItOpenAndTheGamePaused()
	{
		PlayerPrefs.DeleteKey("Hintorial_" + HintorialType.Start);
		GUIHintorialWindow hint = null;
		CareerScene.Play(kitchenExtras: () =>
		{
			hint = GUIKitchen.Me.hintorial = (GUIHintorialWindow)CareerScene.Widget(typeof(GUIHintorialWindow), "Hintorial", GUIKitchen.Me.transform);
			hint.FadeIn = true;
			hint.fadeInTime = 60f;
			hint.Init();
		});

		// The welcome hint is still fading in when the right click comes: it stays, and so does the pause.
		Assert.True(hint.IsActive);
		PlayerInput.Click(1);
		Assert.True(hint.IsActive);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void AHintLeftOpenWhenTheKitchenGoesToTheMenuBlocksNoInputAfterIt()
	{
		PlayerPrefs.DeleteKey("Hintorial_" + HintorialType.Start);
		using var errors = new LoggedErrors();
		GUIHintorialWindow hint = null;
		CareerScene.Play(kitchenExtras: () =>
		{
			hint = GUIKitchen.Me.hintorial = (GUIHintorialWindow)CareerScene.Widget(typeof(GUIHintorialWindow), "Hintorial", GUIKitchen.Me.transform);
			// The hint holds the input while it is open.
			hint.blockInput = true;
			hint.Init();
		});
		Assert.True(hint.IsActive);
		Assert.True(GUIGenericWindow.AnyWindowActive);

		// The kitchen is left for the main menu with the welcome hint still open: the hint goes with the kitchen.
		GUIKitchen.Me.QuitToMenu();
		Assert.True(EngineLoop.StepUntil(() => hint == null, 2000));
		Assert.False(GUIGenericWindow.AnyWindowActive);
		// Nothing is logged but the analytics manager's report, as the kitchen is left, that the kitchen's GUI went before
		// the recipe menu's service that it lets go of.
		Assert.All(errors.All, error => Assert.StartsWith("GUIMenuSelection singleton is null", error));
	}

	// The player takes the plate, puts it on the counter and picks the order on the tablet that comes up (a timed run,
	// Superhot or the leaderboards', sends the plate out for its one recipe without the tablet).
	internal static Recipes.RecipeScoreData Serve(Container plate)
	{
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == plate && !plate.IsMoving, 300));
		Recipes.RecipeScoreData score = null;
		System.Action<Recipes.RecipeScoreData> brought = s => score = s;
		CheckoutStand.OnBringOutOrder += brought;
		PlayerInput.ClickOn(CheckoutStand.Me.SpawnPoint);
		if (!GameManager.Me.GameState.HasFlag(GameState.SuperhotMode) && !GameManager.Me.GameState.HasFlag(GameState.Leaderboards))
		{
			Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player && !CheckoutStand.Me.LockedAction, 300));
			CheckoutStand.Me.Tablet.GUI.ShowRecipeChoice();
			EngineLoop.Step();
			CheckoutStand.Me.Tablet.GUI.recipeChoice.GetComponentsInChildren<CS.GUI.ScreenUI.TabletGUIRecipeChoiceButton>().Single().Click();
		}
		Assert.True(EngineLoop.StepUntil(() => plate == null || score != null, 600));
		CheckoutStand.OnBringOutOrder -= brought;
		return score;
	}

	[Fact]
	public void EachUtensilAndProductTakenInHandIsPutOnACounterByAClick()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The utensils, then a tomato, the oil bottle and the salt taken from the pantry.
		foreach (int id in new[] { Plate, FryingPan, 102, BakingTray, MixingBowl, CuttingBoard, Tomato, OliveOil, Salt })
		{
			TableSpawnPoint counter = CareerScene.Make<TableSpawnPoint>("Counter");
			counter.gameObject.layer = LayerMask.NameToLayer("Clickable");
			counter.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
			counter.transform.position = new Vector3(1.5f, 0f, 3f);
			if (id == Tomato || id == OliveOil || id == Salt)
			{
				TakeFromThePantry(id);
			}
			else
			{
				Container utensil = Career2CheckoutTests.Utensil(id, new Vector3(0f, 0f, 3f));
				PlayerInput.ClickOn(utensil);
				Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)utensil && !utensil.IsMoving, 300));
			}
			IMovable held = Player.Me.ActiveMovable;
			PlayerInput.ClickOn(counter);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !held.IsMoving, 300), "item " + id);
			Assert.Same(counter, held.OwnerSpawnPoint);
			Object.Destroy(held.gameObject);
			Object.Destroy(counter.gameObject);
			EngineLoop.Step(2);
		}
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ATomatoClickedOntoAPlateThatHoldsAChickenBreastStaysOnItWithIt()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Career2CheckoutTests.Counter(new Vector3(-1.5f, 0f, 3f));
		RecipesManager.Me.StartRecipe(RecipesManager.Me.GetRecipeTemplate(1), -1, false);
		Container plate = Career2CheckoutTests.Utensil(Plate, new Vector3(0f, 0f, 2f));
		SpawnPoint knifePlace = Place(new Vector3(1.5f, 0f, 3f));
		// What is in hand clicked onto the plate, and the right click out of the plate's context.
		void OntoThePlate(IMovable held)
		{
			PlayerInput.ClickOn(plate);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !held.IsMoving, 300));
			PlayerInput.Click(1);
			Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		}

		// A chicken breast onto the plate; then a tomato sliced on the board, the knife put down and the slices taken
		// one by one (whichever lies under the look) onto the plate, where each is put down on the pile.
		TakeFromThePantry(ChickenBreast);
		OntoThePlate(Player.Me.ActiveMovable);
		KnifeBetter knife = SliceATomato();
		PlayerInput.ClickOn(knifePlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !knife.IsMoving, 300));
		List<IMovable> slices = Object.FindObjectsOfType<ProductPart>().Where(p => p.ID == Tomato).ToList<IMovable>();
		var moved = new List<IMovable>();
		while (slices.FirstOrDefault(s => !moved.Contains(s)) is IMovable next)
		{
			PlayerInput.ClickOn(next.gameObject.transform);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart && !Player.Me.ActiveMovable.IsMoving, 300));
			moved.Add(Player.Me.ActiveMovable);
			Assert.Contains(Player.Me.ActiveMovable, slices);
			OntoThePlate(Player.Me.ActiveMovable);
		}
		EngineLoop.Step(60);
		Assert.Equal(new[] { Tomato, Tomato, Tomato, Tomato, Tomato, ChickenBreast }, plate.Parts.Select(p => p.ID).OrderBy(id => id));

		// Served for the order, the dish is scored with every slice.
		Recipes.RecipeScoreData score = Serve(plate);
		Assert.Equal(120f, score.dishComponentsScores.SelectMany(c => c.productsDetails).Where(d => d.ProductID == Tomato).Sum(d => d.ProductQuantity), 1);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void InPelneLorAnEmptyPlateAndThenADishBothGoThroughTheCounter()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(SpecialJobs2Tests.PelneLorRoom);
		GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.PELNELOR_DLC_NAME, true);
		GameManager.Me.StartPelneLor("PelneLorKitchen", 10, 10, false, false);
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me != null && RecipesManager.Me.currentRecipes.Count > 0, 2000));

		// An empty plate put on the counter ends the order.
		Recipe first = RecipesManager.Me.currentRecipes.Single();
		Assert.Null(Serve(Career2CheckoutTests.Utensil(Plate, new Vector3(0f, 0f, 2f))));
		Assert.DoesNotContain(first, RecipesManager.Me.currentRecipes);
		Assert.True(EngineLoop.StepUntil(() => !CheckoutStand.Me.DuringCheckout && Stand.LockedStand == Player.Me && !Player.Me.locking, 300));

		// The next order's dish, a chicken breast on a plate, goes through the counter and is scored.
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > 0, 600));
		Container plate = Career2CheckoutTests.Utensil(Plate, new Vector3(0f, 0f, 2f));
		TakeFromThePantry(ChickenBreast);
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && plate.Parts.Any(p => !p.IsMoving), 300));
		// The plate's context stays open after the drop until the right click steps back out of it.
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		Recipes.RecipeScoreData score = Serve(plate);
		Assert.True(score.stars > 0);
		Assert.True(EngineLoop.StepUntil(() => PelneLorUI.Me.CheckoutWindow.IsActive, 600));
		Assert.Empty(errors.All);
	}
}
