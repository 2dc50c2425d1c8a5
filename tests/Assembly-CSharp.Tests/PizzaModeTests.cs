/*
 * Checks the pizza mode from startup to serving: loading without the DLC call, the bell starting
 * an order, per-day product usability, dough division and rolling, saving and loading a day,
 * level-up offers, topping scoring, and quest and battle pass progress. Most tests start the pizza
 * world through PizzaWorld.Start with a lambda that adds kitchen parts and sets their fields by
 * name. They then step frames with EngineLoop until an asynchronous job reports done. Topped
 * builds sauced, topped bases for the scoring tests, and Dispose resets the gaming platform
 * manager after each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BC.GamingPlatforms;
using Pizza;
using Pizza.GUI.PhoneUI;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs this collection one test at a time against shared global game state.
/// </summary>
[Collection("Engine")]
public class PizzaModeTests : System.IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void WithoutTheDlcCallThePizzaConfigurationStaysUninitializedAndItsBundlesUnloaded()
	{
		// Program.Main runs from a reset platform and engine loop. It must return 0 and load the
		// common configurations, while the pizza configuration is expected to stay uninitialized.
		GamingPlatformManager.Reset();
		EngineLoop.Reset();

		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		// Configurations load across frames, so the test waits for them up to Program.MaxFrames.
		Assert.True(EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));

		Assert.False(Game.Configurations.Pizza.Initialized);
		// The pizza kitchen is still listed in the common kitchens, but flour is absent from the
		// common products and the pizza_products bundle is not loaded.
		Assert.NotNull(Game.Configurations.Common.Kitchens.GetKitchenData("PizzaKitchen"));
		Assert.DoesNotContain(Game.Configurations.Common.Products.AllProducts, product => product.id == PizzaWorld.Flour);
		Assert.False(Game.AssetBundles.IsAssetBundleLoaded("pizza_products"));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDayOpensAndTheBellStartsAnOrderDrawnFromTheShippedTemplates()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, kitchen =>
		{
			Bell bell = PizzaWorld.Part<Bell>(kitchen, "Bell");
			// The bell is given its own transform as movingPart before it is clicked.
			PizzaWorld.Set(bell, "movingPart", bell.transform);
		});

		Assert.Equal(PizzaDayPhase.PizzaTime, service.PizzaDayFlow.Phase);
		// The click is made by calling OnLeftClick during pizza time, which must leave exactly one
		// current order.
		Object.FindObjectOfType<Bell>().OnLeftClick();

		PizzaOrder order = Assert.Single(service.OrdersManager.CurrentOrders);
		PizzaOrderTemplate template = Game.Configurations.Pizza.Orders.GetOrderByID(order.OrderId);
		// The drawn order must be one of templates 1001 to 1003 and use Napoli dough. It must pay
		// the reward its template gives for its size and use only unlocked, usable ingredients.
		Assert.Contains(order.OrderId, new[] { 1001, 1002, 1003 });
		Assert.Equal(PizzaWorld.Napoli, order.DoughRecipe);
		Assert.Equal(template.GetReward(order.Size), order.Reward);
		Assert.All(order.Ingredients, id => Assert.True(PizzaProductsManager.Me.IsProductUnlockedAndUsable(id)));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheProductsUnlockedAtTheStartAreUsableOnTheFirstDayAndALaterUnlockFromTheNextDay()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		PizzaProductsManager products = PizzaProductsManager.Me;

		Assert.True(products.IsProductUnlockedAndUsable(PizzaWorld.SlicedPepperoni));
		Assert.True(products.IsProductUnlockedAndUsable(PizzaWorld.Mozzarella));
		// Ham is unlocked but marked not usable, so it counts as unlocked yet fails the usable
		// check until a new day.
		products.UnlockProductsButSetNotUsable(new List<int> { PizzaWorld.Ham });
		Assert.True(products.IsProductUnlocked(PizzaWorld.Ham));
		Assert.False(products.IsProductUnlockedAndUsable(PizzaWorld.Ham));

		// The new day is run as PrepareDay followed by StartDay, after which the ham is usable.
		service.PizzaDayFlow.PrepareDay();
		service.PizzaDayFlow.StartDay();

		Assert.True(products.IsProductUnlockedAndUsable(PizzaWorld.Ham));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDoughMachineDividesAMixIntoGradedDoughsThatTheRollingPinRollsIntoBasesOfTheirSize()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, kitchen =>
		{
			PizzaDoughMachine machine = PizzaWorld.Part<PizzaDoughMachine>(kitchen, "DoughMachine");
			// The dough machine needs its belt, dough start point and dividing lamp wired. The
			// rolling pin gets an Animator and an empty clip to play.
			PizzaWorld.Set(machine, "conveyorBelt", PizzaWorld.Part<PizzaDoughMachineConveyorBelt>(machine.transform, "Belt"));
			PizzaWorld.Set(machine, "doughStartTransform", PizzaWorld.Part<Transform>(machine.transform, "DoughStart"));
			MeshRenderer lamp = PizzaWorld.Part<MeshRenderer>(machine.transform, "DividingLamp");
			lamp.sharedMaterial = new Material((Shader)null);
			PizzaWorld.Set(machine, "dividingControlLampRenderer", lamp);
			RollingPin rollingPin = PizzaWorld.Part<RollingPin>(kitchen, "RollingPin");
			PizzaWorld.Set(rollingPin, "animator", rollingPin.gameObject.AddComponent<Animator>());
			PizzaWorld.Set(rollingPin, "rollingAnimation", new AnimationClip());
		});
		PizzaDoughMachine doughMachine = Object.FindObjectOfType<PizzaDoughMachine>();
		var doughs = new List<PizzaDough>();
		// Doughs are collected in the order they come off the machine, so they can be rolled
		// afterwards in that order.
		doughMachine.DoughMade += doughs.Add;
		var mix = new Dictionary<int, float> { { PizzaWorld.Flour, 300f }, { PizzaWorld.Water, 200f }, { PizzaWorld.Salt, 50f } };
		bool divided = false;

		// DividingLoop is a coroutine started on the machine itself. The list {2, 1} gives the
		// volume levels of the doughs to cut, in order, and the callback marks the end.
		doughMachine.StartCoroutine(doughMachine.DividingLoop(mix, false, new List<int> { 2, 1 }, () => divided = true));
		Assert.True(EngineLoop.StepUntil(() => divided, 1000));
		RollingPin pin = Object.FindObjectOfType<RollingPin>();
		var rolled = new List<PizzaSize>();
		System.Action<int, PizzaSize> onRolled = (recipe, size) => rolled.Add(size);
		// PizzaRolled is static, so the handler is removed in finally; otherwise it would stay
		// attached and keep adding to this list in later tests.
		RollingPin.PizzaRolled += onRolled;
		try
		{
			foreach (PizzaDough dough in doughs)
			{
				bool done = false;
				// Each dough is rolled alone, and the test waits for its callback before starting
				// the next.
				pin.StartCoroutine(pin.RollCoroutine(dough, () => done = true));
				Assert.True(EngineLoop.StepUntil(() => done, 1000));
			}
		}
		finally
		{
			RollingPin.PizzaRolled -= onRolled;
		}
		List<PizzaBase> bases = Object.FindObjectsOfType<PizzaBase>().ToList();

		Assert.Empty(errors.All);
		// Volume level 2 rolls to Medium and level 1 to Small, so the rolled sizes follow the
		// dough order. FindObjectsOfType returns bases in no set order, so they are sorted before
		// comparing.
		Assert.Equal(new[] { 2, 1 }, doughs.Select(dough => dough.VolumeLevel));
		Assert.All(doughs, dough => Assert.Equal(PizzaWorld.Napoli, dough.PizzaDoughStats.RecipeID));
		Assert.All(doughs, dough => Assert.Equal(PizzaDoughState.Perfect, dough.PizzaDoughStats.DoughState));
		Assert.Equal(new[] { PizzaSize.Medium, PizzaSize.Small }, rolled);
		Assert.Equal(2, bases.Count);
		Assert.Equal(new[] { PizzaSize.Small, PizzaSize.Medium }, bases.Select(pizza => pizza.PizzaSize).OrderBy(size => size));
		// Rolling destroys each dough, and Unity's overloaded == reports a destroyed object as
		// null.
		Assert.All(doughs, dough => Assert.True(dough == null));
		// Every base records its dough type as the string "1001" and is still raw.
		Assert.All(bases, pizza => Assert.Equal("1001", pizza.PizzaDoughStats.DoughType));
		Assert.All(bases, pizza => Assert.True(pizza.PizzaHeatTakerComponent.IsRaw));
	}

	[Fact]
	public void APizzeriaDayIsSavedAndLoadedBackWithItsPrestigeAndDay()
	{
		using var errors = new LoggedErrors();
		// The kitchen of the day's end, whose cameras and recipes manager the save's picture and thumbnail are taken from.
		PizzaService service = PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		// 60 prestige and a move to the next phase make a state unlike a fresh start, and in that
		// phase the day can end.
		service.PlayerStats.AddPrestige(60);
		service.PizzaDayFlow.NextPhase();
		int day = service.PizzaTime.CurrentDay;
		Assert.True(service.PizzaDayFlow.CanEndDay);

		// After QuickSave, a new world starts with 0 prestige, so the values read after loading
		// can only come from the save.
		Game.SaveLoadManager.QuickSave();
		PizzaService next = PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		Assert.Equal(0, next.PlayerStats.Prestige);
		// The quicksave is found by name under the save path, and Load's result takes effect only
		// through ApplyLoad.
		Game.SaveLoadManager.Load(Path.Combine(Game.Saves.SavePath, "[Pizza] quicksave"), false).ApplyLoad();

		Assert.Equal(60, next.PlayerStats.Prestige);
		Assert.Equal(day, next.PizzaTime.CurrentDay);
		Assert.Equal(PizzaDayPhase.FreeTime, next.PizzaDayFlow.Phase);
	}

	[Fact]
	public void ALevelUpOffersTheShippedIngredientsAndTheKitchensPerksThenUnlocksItsRecipe()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, kitchen =>
		{
			// The perks object stays inactive while perks 31 and 32 and a skill system are added,
			// so the system's startup sees its lists already set.
			GameObject perks = PizzaWorld.Part<Transform>(kitchen, "Perks").gameObject;
			perks.SetActive(false);
			RerollQuestPizzaPerk reroll = perks.AddComponent<RerollQuestPizzaPerk>();
			reroll.ID = 31;
			MaxIngredientsScorePizzaPerk chefKnowsBest = perks.AddComponent<MaxIngredientsScorePizzaPerk>();
			chefKnowsBest.ID = 32;
			PizzaSkillSystem skills = perks.AddComponent<PizzaSkillSystem>();
			PizzaWorld.Set(skills, "perks", new List<BasicPerk> { reroll, chefKnowsBest });
			PizzaWorld.Set(skills, "skills", new List<BasicSkill>());
			// perkDataCollection's type is nonpublic, so the list is created by reflection from
			// the field's own type. Each element is built from the list's generic argument with
			// nonpublic constructors allowed, and it points at one perk.
			var perkData = (System.Collections.IList)System.Activator.CreateInstance(typeof(PizzaSkillSystem).GetField("perkDataCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType);
			foreach (BasicPerk perk in new BasicPerk[] { reroll, chefKnowsBest })
			{
				object data = System.Activator.CreateInstance(perkData.GetType().GetGenericArguments()[0], true);
				PizzaWorld.Set(data, "targetPerk", perk);
				perkData.Add(data);
			}
			PizzaWorld.Set(skills, "perkDataCollection", perkData);
			perks.SetActive(true);
		});
		var offers = new List<string>();
		// Each offer is recorded as "level: ingredients / perks", so a whole offer can be compared
		// as one string.
		service.Progress.Unlocking += (level, ingredients, perks) => offers.Add(level.Level + ": " + string.Join(",", ingredients) + " / " + string.Join(",", perks));

		// 100 prestige reaches level 1. One frame later, the offer lists two ingredients and the
		// perks 31 and 32 set up above.
		service.PlayerStats.AddPrestige(100);
		EngineLoop.Step();
		Assert.Equal(new[] { "1: 1044,1051 / 31,32" }, offers);
		// Garlic sauce is not yet known before the level-up pick.
		Assert.False(service.RecipesManager.GetKnownAndUsableSauceRecipes().Contains(PizzaWorld.GarlicSauce));

		// After picking ham and perk 32, two frames pass before the unlock is checked. Ham is then
		// unlocked, only perk 32 is unlocked, and garlic sauce becomes a known recipe.
		service.Progress.PickIngredientsToUnlock(new List<int> { PizzaWorld.Ham });
		service.Progress.PickPerkToUnlock(32);
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.True(PizzaProductsManager.Me.IsProductUnlocked(PizzaWorld.Ham));
		Assert.True(Object.FindObjectOfType<MaxIngredientsScorePizzaPerk>().IsUnlock);
		Assert.False(Object.FindObjectOfType<RerollQuestPizzaPerk>().IsUnlock);
		Assert.Contains(PizzaWorld.GarlicSauce, service.RecipesManager.GetKnownSauceRecipes());
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// Builds a Napoli base with the given sauce and spawns each topping 0.05 units above it,
	/// shifted 0.05 along x per index; for example, the second topping starts at (0.05, 0.05, 0)
	/// from the base. The toppings lie on the base only after they fall, so callers step frames
	/// before reading them.
	/// </summary>
	private static PizzaBase Topped(PizzaService service, PizzaSauceStats sauce, params int[] toppings)
	{
		PizzaBase pizza = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 100f);
		pizza.PizzaIngredientsComponent.SetPizzaSauceStats(sauce);
		for (int i = 0; i < toppings.Length; i++)
		{
			Vector3 above = pizza.transform.position + new Vector3(0.05f * i, 0.05f, 0f);
			pizza.PizzaIngredientsComponent.AddDecorationProduct(service.DecorationProductFactory.CreateProduct(toppings[i], null, above, Quaternion.identity));
		}
		return pizza;
	}

	[Fact]
	public void SauceAndTwoSetsOfToppingsGoOnTheBasesAndAreScoredAgainstTheOrderedOnes()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		// Sauces are built from ingredient weights: tomato with basil gives marinara, and tomato
		// with garlic gives the garlic sauce, as asserted below.
		PizzaSauceStats marinara = PizzaHelpers.CreateSauce(new Dictionary<int, float> { { PizzaWorld.Tomato, 80f }, { PizzaWorld.Basil, 20f } }, out _);
		PizzaSauceStats garlic = PizzaHelpers.CreateSauce(new Dictionary<int, float> { { PizzaWorld.Tomato, 90f }, { PizzaWorld.Garlic, 10f } }, out _);
		var pepperoniOrder = new PizzaOrder(1002, 0, PizzaSize.Medium, PizzaWorld.Napoli, PizzaWorld.Marinara, new List<int> { PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella }, 40f, 6);

		PizzaBase pepperoni = Topped(service, marinara, PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella);
		PizzaBase mushroom = Topped(service, garlic, PizzaWorld.SlicedMushroom, PizzaWorld.Basil);
		// The toppings fall onto the bases and come to rest there.
		Assert.True(EngineLoop.StepUntil(() => pepperoni.PizzaIngredientsComponent.GroupProductsByID().Count == 2 && mushroom.PizzaIngredientsComponent.GroupProductsByID().Count == 2, 600));
		// GetScore's result is cast to the ingredient score cell so per-ingredient results can be
		// read.
		var rightToppings = (PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell)new PizzaIngredientsScoring(pepperoni).GetScore(pepperoniOrder);
		var wrongToppings = (PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell)new PizzaIngredientsScoring(mushroom).GetScore(pepperoniOrder);

		Assert.Equal(new[] { PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella }, pepperoni.PizzaIngredientsComponent.GroupProductsByID().Keys.OrderBy(id => id));
		Assert.Equal(new[] { PizzaWorld.Basil, PizzaWorld.SlicedMushroom }, mushroom.PizzaIngredientsComponent.GroupProductsByID().Keys.OrderBy(id => id));
		Assert.Equal(PizzaWorld.Marinara, pepperoni.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		Assert.Equal(PizzaWorld.GarlicSauce, mushroom.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		// Matching toppings score Gold, and the wrong set scores None. The wrong set's scores are
		// keyed by the toppings on that pizza, not by the ordered ones.
		Assert.Equal(OrderSummaryData.ScoreType.Gold, rightToppings.Score);
		Assert.True(rightToppings.ingredientScores[PizzaWorld.SlicedPepperoni][0].Value);
		Assert.Equal(OrderSummaryData.ScoreType.None, wrongToppings.Score);
		Assert.Equal(new[] { PizzaWorld.Basil, PizzaWorld.SlicedMushroom }, wrongToppings.ingredientScores.Keys.OrderBy(id => id));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnOrderedToppingLeftOffThePizzaFailsTheToppingsPresenceStage()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start();
		PizzaSauceStats marinara = PizzaHelpers.CreateSauce(new Dictionary<int, float> { { PizzaWorld.Tomato, 80f }, { PizzaWorld.Basil, 20f } }, out _);
		// This order adds sliced mushroom to the toppings the pizza will carry.
		var order = new PizzaOrder(1002, 0, PizzaSize.Medium, PizzaWorld.Napoli, PizzaWorld.Marinara, new List<int> { PizzaWorld.SlicedPepperoni, PizzaWorld.SlicedMushroom, PizzaWorld.Mozzarella }, 40f, 6);

		// The mushrooms are left off.
		PizzaBase pizza = Topped(service, marinara, PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella);
		Assert.True(EngineLoop.StepUntil(() => pizza.PizzaIngredientsComponent.GroupProductsByID().Count == 2, 600));
		var score = (PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell)new PizzaIngredientsScoring(pizza).GetScore(order);

		Assert.True(score.ingredientScores[PizzaWorld.SlicedPepperoni][0].Value);
		Assert.False(score.ingredientScores[PizzaWorld.SlicedMushroom][0].Value);
		// The first stage fails because an ordered topping is missing, even though the other
		// toppings are present.
		Assert.False(score.StagesResult[0].Value);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AServedOrderCompletesTheFirstQuestAndItsPrestigeMovesTheBattlePassBar()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, kitchen =>
		{
			BattlePassBar bar = PizzaWorld.Part<BattlePassBar>(kitchen, "BattlePass");
			PizzaWorld.Set(bar, "barFill", PizzaWorld.Part<UnityEngine.UI.Image>(bar.transform, "Fill"));
		});
		BattlePassBar battlePass = Object.FindObjectOfType<BattlePassBar>();
		// The bar is initialised before its progress is read.
		battlePass.Init();
		var completed = new List<int>();
		// Completed quest ids are collected in order.
		service.QuestsManager.QuestCompleted += quest => completed.Add(quest.Id);
		// Order 1001 is started from its template, with lists holding Napoli and marinara and an
		// empty third list.
		PizzaOrder order = service.OrdersManager.StartOrder(Game.Configurations.Pizza.Orders.GetOrderByID(1001), new List<int> { PizzaWorld.Napoli }, new List<int> { PizzaWorld.Marinara }, new List<int>(), false);

		Assert.Equal(0f, battlePass.Progress);
		// Serving a plain Napoli base completes quest 1001 and awards 30 prestige. This moves the
		// bar's progress to 0.3, within three decimal places.
		Assert.True(service.OrdersManager.EndOrder(order, PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 100f)));

		Assert.Equal(new[] { 1001 }, completed);
		Assert.Equal(30, service.PlayerStats.Prestige);
		Assert.Equal(0.3f, battlePass.Progress, 3);
		// The Image found is expected to be the bar's fill, showing the same 0.3.
		Assert.Equal(0.3f, Object.FindObjectOfType<UnityEngine.UI.Image>().fillAmount, 3);
		Assert.Empty(errors.All);
	}
}
