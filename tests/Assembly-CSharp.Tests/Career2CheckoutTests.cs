using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using CS.GUI.Popups;
using CS.GUI.ScreenUI;
using Recipes;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class Career2CheckoutTests
{
	private const int ChickenWithTomato = 1;
	private const int SaltedBoiledPotatoes = 2;
	private const int Tomato = 1;
	private const int ChickenBreast = 3;
	private const int OliveOil = 6;
	private const int Plate = 100;
	private const int FryingPan = 101;

	// A shipped product bought into the kitchen gives its part (Product.InstantiateTemplate).
	internal static ProductPart Part(int id, Vector3 position)
	{
		Product product = ProductsManager.Me.CreateProduct(id, new Vector3(5f, 0f, 0f), Vector3.one);
		var part = (ProductPart)product.InstantiateTemplate();
		part.transform.position = position;
		return part;
	}

	internal static Container Utensil(int id, Vector3 position)
	{
		return Game.KitchenServices.ObjectsFactory.CreateContainer(id, position, Vector3.one, Quaternion.identity);
	}

	// Put down over the container: its contents trigger attaches what lands in it.
	internal static void Put(Container container, ProductPart part)
	{
		part.transform.position = new Vector3(-3f, 0f, 0f);
		EngineLoop.Step(2);
		part.transform.position = container.transform.position + new Vector3(0f, 0.04f + part.PhysicsController.myContainsTrigger.bounds.extents.y, 0f);
		Assert.True(EngineLoop.StepUntil(() => container.Parts.Contains(part), 10));
	}

	private static Recipe Order(int id)
	{
		return RecipesManager.Me.StartRecipe(RecipesManager.Me.GetRecipeTemplate(id), -1, false);
	}

	private static T Widget<T>(string name, Transform parent) where T : Component
	{
		return (T)CareerScene.Widget(typeof(T), name, parent);
	}

	// A result window's mistakes panel: three columns in each segment, drawn in the GUI's stylesheet.
	internal static void Mistakes(GUIMistakesV2 mistakes)
	{
		foreach (string name in new[] { "tasteSegment", "technicalSegment", "temperatureSegment" })
		{
			var segment = SpecialModeScene.Get<GUIMistakesSegment>(mistakes, name);
			CareerScene.Set(segment, "stylesheet", ScriptableObject.CreateInstance<GUIStylesheet>());
			CareerScene.Set(segment, "mistakeElements", new[] { 1, 2, 3 }.Select(i => Widget<GUIMistakeElement>("Mistake " + i, segment.transform)).ToArray());
		}
	}

	// The kitchen's counter checkout: its plate slot, the tablet with the orders, the dumbwaiter's door
	// and lift, and the GUI's result window.
	internal static CheckoutSpawnPoint Counter(Vector3 position)
	{
		new GameObject("Dishes").AddComponent<DishesSetMenager>();
		var root = new GameObject("Checkout");
		root.SetActive(false);
		root.transform.position = position;
		var counter = new GameObject("Counter").AddComponent<CheckoutSpawnPoint>();
		counter.transform.SetParent(root.transform, false);
		// The counter's top, where the player puts a plate.
		counter.gameObject.layer = LayerMask.NameToLayer("Clickable");
		counter.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
		var slot = new GameObject("Slot").AddComponent<SpawnPoint>();
		slot.transform.SetParent(counter.transform, false);
		counter.spawnPoints = new List<SpawnPoint> { slot };
		var lift = new GameObject("Lift").transform;
		lift.SetParent(root.transform, false);
		lift.localPosition = new Vector3(0f, 1f, 0f);
		var stand = root.AddComponent<CheckoutStand>();
		stand.cameraPoint = Widget<Transform>("Camera point", root.transform);
		stand.spawnPoints = new List<SpawnPoint> { counter };
		stand.SpawnPoint = counter;
		stand.Door = Widget<CheckoutDumpwaiterDoor>("Door", root.transform);
		stand.Transporter = Widget<CheckoutTranporter>("Transporter", root.transform);
		stand.Transporter.paths = new List<TransportPath> { new TransportPath { steps = new List<TransportStep> { new TransportStep { point = lift, time = 0.5f } } } };
		stand.Tablet = Widget<CheckoutStandTablet>("Tablet", root.transform);
		// An order's button (a prefab, out of the scene) and the result window name the dish with a
		// localized text; the button's ribbon takes one of four pictures.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var button = Widget<TabletGUIRecipeChoiceButton>("Order button", prefabs.transform);
		CareerScene.Set(button, "nameText", Widget<AutoLocalizedText>("Name", button.transform));
		button.spritesToUse = new Sprite[4];
		Object.DestroyImmediate(stand.Tablet.GUI.recipeChoice.transform.Find("buttonTemplate").gameObject);
		CareerScene.Set(stand.Tablet.GUI.recipeChoice, "buttonTemplate", button);
		stand.PhotoMode = Widget<CheckoutPhotoMode>("Photo mode", root.transform);
		// Photo mode's sharing window, closed.
		var twitter = Widget<GUIPhotoModeTwitter>("Twitter", root.transform);
		twitter.gameObject.SetActive(false);
		CareerScene.Set(stand, "PhotoModeTwitter", twitter);
		GUIKitchen.Me.finalWindow = Widget<GUIFinalWindow>("Final window", GUIKitchen.Me.transform);
		CareerScene.Set(GUIKitchen.Me.finalWindow, "dishName", Widget<AutoLocalizedText>("Dish name", GUIKitchen.Me.finalWindow.transform));
		Mistakes(SpecialModeScene.Get<GUIMistakesV2>(GUIKitchen.Me.finalWindow, "mistakesUI"));
		GUIKitchen.Me.finalWindow.gameObject.SetActive(false);
		GUIKitchen.Me.dishAnalyzerWindow = Widget<GUIDishAnalyzer>("Dish analyzer", GUIKitchen.Me.transform);
		GUIKitchen.Me.dishAnalyzerWindow.gameObject.SetActive(false);
		root.SetActive(true);
		return counter;
	}

	// The player takes the plate, puts it on the counter with a click and picks the order on the tablet that
	// comes up; the plate goes out and the dish's result window opens.
	internal static RecipeScoreData Serve(CheckoutSpawnPoint counter, Container plate, GUIGenericWindow result)
	{
		plate.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == plate && !plate.IsMoving, 300));
		RecipeScoreData score = null;
		System.Action<RecipeScoreData> brought = s => score = s;
		CheckoutStand.OnBringOutOrder += brought;
		counter.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player && !CheckoutStand.Me.LockedAction, 300));
		CheckoutStand.Me.Tablet.GUI.ShowRecipeChoice();
		EngineLoop.Step(1);
		CheckoutStand.Me.Tablet.GUI.recipeChoice.GetComponentsInChildren<TabletGUIRecipeChoiceButton>().Single().Click();
		Assert.True(EngineLoop.StepUntil(() => result.IsActive, 600));
		CheckoutStand.OnBringOutOrder -= brought;
		Assert.True(plate == null);
		return score;
	}

	// Served at the counter, and the result window's OK taken without a refund.
	private static RecipeScoreData ServeAndPay(CheckoutSpawnPoint counter, Container plate)
	{
		RecipeScoreData score = Serve(counter, plate, GUIKitchen.Me.finalWindow);
		GUIKitchen.Me.finalWindow.DontRefund();
		GUIKitchen.Me.finalWindow.OK();
		Assert.False(CheckoutStand.Me.DuringCheckout);
		return score;
	}

	[Fact]
	public void AFriedAndACutProductServedAtTheCounterArePaidWithScoreFameAndExperienceAndAnEmptyPlateIsNot()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		CheckoutSpawnPoint counter = Counter(new Vector3(-3f, 0f, -3f));
		Recipe order = Order(ChickenWithTomato);
		order.currentTime = 60f;
		Container plate = Utensil(Plate, new Vector3(1f, 0f, 0f));

		// The chicken breast fries in the pan on a lit burner until it is done through.
		CareerStoveAndFireTests.Flame(Vector3.zero, 0.05f).constHeat = 2000f;
		Container pan = Utensil(FryingPan, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Part(ChickenBreast, new Vector3(2f, 0f, 0f));
		Put(pan, chicken);
		Assert.True(EngineLoop.StepUntil(() => chicken.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) >= 100f, 2000));
		Put(plate, chicken);
		Assert.DoesNotContain(chicken, pan.Parts);

		// The tomato is cut in four slices of about 30 g.
		ProductPart tomato = Part(Tomato, new Vector3(-1f, 0f, 0f));
		EngineLoop.Step(2);
		var slices = new List<ProductPart>();
		List<ProductPart> halves = tomato.KnifeCut(tomato.Sliceable.GetPlaneInLocalSpace(tomato.transform.position, Vector3.right));
		EngineLoop.Step(2);
		foreach (ProductPart half in halves)
		{
			slices.AddRange(half.KnifeCut(half.Sliceable.GetPlaneInLocalSpace(half.transform.TransformPoint(half.GetComponent<MeshFilter>().sharedMesh.bounds.center), Vector3.right)));
		}
		Assert.Equal(4, slices.Count);
		slices.ForEach(s => Put(plate, s));

		float cash = stats.Cash;
		int fame = stats.fame;
		RecipeScoreData score = ServeAndPay(counter, plate);

		Assert.Empty(score.mistakes.unwantedProductsIDs);
		Assert.True(score.stars >= 7);
		Assert.Equal(40f, score.dishIncome);
		Assert.Equal(stats.GetRecipeTip(40f, score.stars, null, Constants.Me.GetFameLevelInfo(0)), score.tip);
		Assert.Equal(cash + 40f + score.tip + score.containerCost, stats.Cash);
		Assert.Equal(fame + stats.GetFameDelta(order, score.stars), stats.fame);
		Assert.True(stats.fame > fame);
		RecipeHistory history = stats.recipesHistory.Last();
		Assert.Equal(ChickenWithTomato, history.ID);
		// Two stars or more earn the recipe's experience (4), counted into the day's experience.
		Assert.Equal(4, history.expDelta);
		Assert.DoesNotContain(order, RecipesManager.Me.currentRecipes);

		// The next order served on an empty plate.
		Order(ChickenWithTomato).currentTime = 60f;
		cash = stats.Cash;
		fame = stats.fame;
		RecipeScoreData empty = ServeAndPay(counter, Utensil(Plate, new Vector3(1f, 0f, 0f)));

		Assert.True(empty.stars < score.stars);
		Assert.True(stats.Cash - cash < 40f + score.tip + score.containerCost);
		Assert.True(stats.fame - fame < stats.GetFameDelta(order, score.stars));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnOrderPickedAfterTheDishAnalyzersListWasLeftWithBackGoesOutAndIsScored()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The dish analyzer among the career's perks (with an ID of its own), bought; the tablet's
		// button for it has its picture.
		var analyzer = SkillSystem.Me.gameObject.AddComponent<DishAnalyzerPerk>();
		analyzer.ID = 2;
		SpecialModeScene.Get<Dictionary<System.Type, BasicPerk>>(SkillSystem.Me, "perksByType").Add(typeof(DishAnalyzerPerk), analyzer);
		analyzer.Unlock();
		CheckoutSpawnPoint counter = Counter(new Vector3(-3f, 0f, -3f));
		var analyzerButton = SpecialModeScene.Get<UnityEngine.UI.Button>(CheckoutStand.Me.Tablet.GUI, "dishAnalyzerBtn");
		analyzerButton.image = analyzerButton.gameObject.AddComponent<UnityEngine.UI.Image>();
		Mistakes(SpecialModeScene.Get<GUIMistakesV2>(GUIKitchen.Me.dishAnalyzerWindow, "mistakes"));
		Order(ChickenWithTomato).currentTime = 60f;
		Container plate = Utensil(Plate, new Vector3(1f, 0f, 0f));
		plate.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == plate && !plate.IsMoving, 300));
		counter.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player && !CheckoutStand.Me.LockedAction, 300));

		// The player opens the dish analyzer's list of orders and leaves it with Back, unused.
		Assert.True(analyzerButton.interactable);
		analyzerButton.onClick.Invoke();
		EngineLoop.Step(1);
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.GUI.CurrentMode == TabletGUI.Mode.MainMenu, 300));

		// The order then picked on the tablet goes out and is scored; the analyzer stays unused.
		CheckoutStand.Me.Tablet.GUI.ShowRecipeChoice();
		EngineLoop.Step(1);
		CheckoutStand.Me.Tablet.GUI.recipeChoice.GetComponentsInChildren<TabletGUIRecipeChoiceButton>().Single().Click();
		Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.finalWindow.IsActive, 600));
		Assert.True(plate == null);
		Assert.False(GUIKitchen.Me.dishAnalyzerWindow.IsActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AChickenFriedByThePlayerStopsAtAHundredDegreesAsTheOilDoesAndServedAtOnceIsScoredByItsHeat()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Counter(new Vector3(-1.5f, 0f, 3f));
		Order(ChickenWithTomato).currentTime = 60f;
		Container plate = Utensil(Plate, new Vector3(1.5f, 0f, 4f));
		Container pan = Utensil(FryingPan, new Vector3(0f, 0f, 3f));
		CareerStoveAndFireTests.Flame(new Vector3(0f, -0.06f, 3f), 0.05f).constHeat = 2000f;
		ProductPart chicken = CareerStoveAndFireTests.FryChickenInOil(pan, CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 3f)));

		// Left in the hot oil, the chicken heats no further than the oil.
		EngineLoop.Step(30);
		Assert.Equal(100f, pan.FluidsTemperature);
		Assert.Equal(100f, chicken.PhysicsController.Temperature);

		// The player takes the hot chicken from the pan onto the plate and serves it at once: it is scored by its temperature.
		PutHotOnThePlate(chicken, plate);
		RecipeScoreData score = CareerNewKitchenTests.Serve(plate);
		Recipes.Scoring.ProductDetailedScore fried = score.dishComponentsScores.SelectMany(c => c.productsDetails).Single(d => d.ProductID == ChickenBreast);
		Assert.True(fried.TemperatureDetails.Score > 0f);
		// The chicken tastes of the oil it was fried in, a taste its recipe allows: no taste of it is unwanted, it
		// tastes right, and the dish scores more than half.
		Assert.True(chicken.stats.CondenseTastes()[OliveOil] > 0f);
		Assert.DoesNotContain(fried.TasteDetails.Tastes, t => t.ScoreOutcomeType == Recipes.Scoring.ProductScoreOutcomeType.Unwanted);
		Assert.True(fried.TasteDetails.Score > 0f);
		Assert.True(score.finalScore > 0.5f);
		Assert.Empty(errors.All);
	}

	// With the heat-proof gloves unlocked as the perks screen unlocks a chosen perk (its list needs input icons that no
	// data ships), the player takes the hot part in hand, puts it on the plate and steps back out of the plate's context.
	internal static void PutHotOnThePlate(ProductPart hot, Container plate)
	{
		Assert.True(SkillSystem.TryGetPerkStatic(out HeatProofGloves gloves));
		gloves.Unlock();
		SkillSystem.Me.SaveBoughtPerkID(gloves.ID);
		PlayerInput.ClickOn(hot);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == hot && !hot.IsMoving, 300));
		PlayerInput.ClickOn(plate);
		Assert.True(EngineLoop.StepUntil(() => plate.Parts.Contains(hot) && !hot.IsMoving, 300));
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
	}

	[Fact]
	public void AFailedOrderEarnsNothingAndLosesTheMostFame()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		stats.fame = 100;
		float cash = stats.Cash;
		Recipe order = Order(SaltedBoiledPotatoes);

		RecipeScoreData score = RecipesManager.Me.EndRecipe(order, true);
		score.Process();

		Assert.Equal(0, score.stars);
		Assert.Equal(0f, score.profit);
		Assert.Equal(cash, stats.Cash);
		// fameAdd[0] of fame level 0 is -5, times the recipe's base fame gain of 8.
		Assert.Equal(60, stats.fame);
		Assert.True(stats.recipesHistory.Last().failed);
		Assert.Empty(errors.All);
	}
}
