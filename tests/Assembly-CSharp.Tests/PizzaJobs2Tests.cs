/*
 * Exercises pizza kitchen jobs end to end: a slicing cutter and a grating cutter turn shelf
 * products into bemar contents, a level-up pick unlocks a parmesan block that is grated and topped
 * onto a pizza, the sauce machine cooks marinara, and the menu starts a sandbox with everything
 * unlocked. Each test starts the pizza world with a kitchen builder. It then wires machines by
 * hand: the object is left inactive, fields are set by name, and the object is activated. Finally
 * it steps frames with EngineLoop.StepUntil until the job ends and checks LoggedErrors for engine
 * errors.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using Pizza;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the Engine collection run one at a time under xUnit, because they share the same global
/// game state.
/// </summary>
[Collection("Engine")]
public class PizzaJobs2Tests : System.IDisposable
{
	/// <summary>
	/// Product ids used by the tests. Picking Parmesan at a level-up unlocks ParmesanBlock, and
	/// grating ParmesanBlock yields a Parmesan decoration.
	/// </summary>
	private const int MozzarellaBlock = 1500;
	private const int Parmesan = 1051;
	private const int ParmesanBlock = 1501;

	public void Dispose()
	{
		// Runs after every test so gaming platform state left by one test does not carry into the
		// next.
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// A cutter of the kitchen, set to slice or to grate, with the kitchen's empty bemar in its spot.
	/// </summary>
	private static CutterMachine Cutter(BemarInsidesType mode, out BemarBase bemar)
	{
		var cutterObject = new GameObject("Cutter");
		// The object stays inactive while components and fields are wired, so Unity defers the
		// cutter's Awake and OnEnable until every reference below is set.
		cutterObject.SetActive(false);
		CutterMachine cutter = cutterObject.AddComponent<CutterMachine>();
		SpawnPoint spot = PizzaWorld.Part<SpawnPoint>(cutter.transform, "BemarSpot");
		MeshRenderer button = PizzaWorld.Part<MeshRenderer>(cutter.transform, "Button");
		// The button renderer gets a material built from a null shader, so it has a sharedMaterial
		// before it is handed to the cutter.
		button.sharedMaterial = new Material((Shader)null);
		// Fields are set by name, so these strings must match the cutter's field names.
		// productCuttingMode decides whether this cutter slices or grates.
		PizzaWorld.Set(cutter, "productCuttingMode", mode);
		PizzaWorld.Set(cutter, "bemarSpawnPoint", spot);
		PizzaWorld.Set(cutter, "timeText", PizzaWorld.Part<UnityEngine.UI.Text>(cutter.transform, "Time"));
		PizzaWorld.Set(cutter, "buttonRenderer", button);
		PizzaWorld.Set(cutter, "emptyContentButton", PizzaWorld.Part<PushButton>(cutter.transform, "Empty"));
		PizzaWorld.Set(cutter, "startActionButton", PizzaWorld.Part<PushButton>(cutter.transform, "Start"));
		cutterObject.SetActive(true);
		// The bemar is placed only after activation, at the same spot given to the cutter as
		// bemarSpawnPoint. It is returned so the test can read what the job put into it.
		bemar = PizzaKitchen.PlaceBemar(spot);
		return cutter;
	}

	[Fact]
	public void TheCutterSlicesPepperonisAndTheGraterGratesMozzarellaFromTheShelfIntoTheirBemarsOverFrames()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		CutterMachine cutter = Cutter(BemarInsidesType.Sliced, out BemarBase slices);
		CutterMachine grater = Cutter(BemarInsidesType.Grated, out BemarBase cheese);
		ProductPart mozzarella = Career2CheckoutTests.Part(MozzarellaBlock, Vector3.zero);

		// The slicing cutter refuses the mozzarella block, which only the grater takes.
		Assert.False(cutter.CanAddProduct(mozzarella));
		cutter.AddProduct(Career2CheckoutTests.Part(PizzaWorld.Pepperoni, Vector3.zero));
		cutter.AddProduct(Career2CheckoutTests.Part(PizzaWorld.Pepperoni, Vector3.zero));
		grater.AddProduct(mozzarella);
		cutter.Cut();
		grater.Cut();
		// Cut starts a job that runs across frames, so both machines report running right after
		// the calls. StepUntil advances up to 1000 frames and returns false if they have not both
		// stopped.
		Assert.True(cutter.IsRunning && grater.IsRunning);
		Assert.True(EngineLoop.StepUntil(() => !cutter.IsRunning && !grater.IsRunning, 1000));

		Assert.Equal(PizzaWorld.Pepperoni, slices.BemarContains.CurrentContainsID);
		Assert.Equal(BemarInsidesType.Sliced, slices.BemarContains.CurrentInsidesType);
		Assert.Equal(PizzaWorld.SlicedPepperoni, slices.DecorationProductId);
		// After two pepperonis, both the bemar and the cutter report 500 g.
		Assert.Equal(500f, slices.BemarContains.CurrentGramsWeight);
		Assert.Equal(500f, cutter.CurrentProductGramsWeight);
		// The grated bemar keeps the block's id as its contents, while its decoration is plain
		// mozzarella.
		Assert.Equal(PizzaWorld.Mozzarella, cheese.DecorationProductId);
		Assert.Equal(BemarInsidesType.Grated, cheese.BemarContains.CurrentInsidesType);
		Assert.Equal(MozzarellaBlock, cheese.BemarContains.CurrentContainsID);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ParmesanPickedAtTheLevelUpBringsItsBlockWhichIsGratedIntoABemarOfParmesanThatGoesOnAPizza()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, PizzaDayEndTests.DayEndKitchen);
		// The block starts locked and is unlocked by picking Parmesan, not the block itself.
		Assert.False(PizzaProductsManager.Me.IsProductUnlocked(ParmesanBlock));
		service.Progress.PickIngredientsToUnlock(new List<int> { Parmesan });
		Assert.True(PizzaProductsManager.Me.IsProductUnlocked(ParmesanBlock));

		CutterMachine grater = Cutter(BemarInsidesType.Grated, out BemarBase cheese);
		grater.AddProduct(Career2CheckoutTests.Part(ParmesanBlock, Vector3.zero));
		grater.Cut();
		Assert.True(EngineLoop.StepUntil(() => !grater.IsRunning, 1000));
		Assert.Equal(Parmesan, cheese.DecorationProductId);
		Assert.Equal(BemarInsidesType.Grated, cheese.BemarContains.CurrentInsidesType);

		PizzaBase pizza = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 100f);
		// The topping is made from the bemar's decoration id and spawned 0.05 units above the base
		// so it drops onto it.
		pizza.PizzaIngredientsComponent.AddDecorationProduct(service.DecorationProductFactory.CreateProduct(cheese.DecorationProductId, null, pizza.transform.position + Vector3.up * 0.05f, Quaternion.identity));
		// The topping falls onto the base and comes to rest there.
		Assert.True(EngineLoop.StepUntil(() => pizza.PizzaIngredientsComponent.GroupProductsByID().ContainsKey(Parmesan), 600));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheSauceMachineCooksTomatoAndBasilFromTheShelfIntoMarinaraInItsBemar()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start(false, kitchen =>
		{
			PizzaDayEndTests.DayEndKitchen(kitchen);
			PizzaWorld.Part<Hintorial>(kitchen, "Hintorial");
		});
		var machineObject = new GameObject("SauceMachine");
		// Same inactive wiring as the cutter: every field is set before the machine's startup
		// runs.
		machineObject.SetActive(false);
		PizzaSauceMachine machine = machineObject.AddComponent<PizzaSauceMachine>();
		PizzaMachineBemarSpawnPoint spot = PizzaWorld.Part<PizzaMachineBemarSpawnPoint>(machineObject.transform, "BemarSpot");
		PizzaWorld.Set(machine, "bemarSpawnPoint", spot);
		PizzaWorld.Set(machine, "productsContainer", PizzaWorld.Part<PizzaSauceMachineContainer>(machineObject.transform, "Container"));
		PizzaWorld.Set(machine, "machineVisuals", PizzaWorld.Part<PizzaSauceMachineVisuals>(machineObject.transform, "Visuals"));
		PizzaWorld.Set(machine, "transferProductPartsSpawnPoint", PizzaWorld.Part<SpawnPoint>(machineObject.transform, "Inside"));
		machineObject.SetActive(true);
		// The bemar goes to the machine's own spawn point after activation.
		BemarBase bemar = PizzaKitchen.PlaceBemar(spot);
		PizzaSauceStats made = null;
		// MakeSauceEnd fires once the sauce is done. The handler keeps the sauce stats so
		// StepUntil can wait, up to 2000 frames, for a non-null value.
		machine.MakeSauceEnd += (sauce, quantity) => made = sauce;

		// One tomato and two basils go into the container before MakeSauce is called.
		machine.TransferProductPart(Career2CheckoutTests.Part(PizzaWorld.Tomato, Vector3.zero));
		machine.TransferProductPart(Career2CheckoutTests.Part(PizzaWorld.Basil, Vector3.zero));
		machine.TransferProductPart(Career2CheckoutTests.Part(PizzaWorld.Basil, Vector3.zero));
		machine.MakeSauce();
		Assert.True(EngineLoop.StepUntil(() => made != null, 2000));

		Assert.Empty(errors.All);
		Assert.Equal(PizzaWorld.Marinara, made.RecipeID);
		Assert.Equal(PizzaWorld.Marinara, bemar.BemarContains.CurrentContainsID);
		Assert.Equal(BemarInsidesType.Sauce, bemar.BemarContains.CurrentInsidesType);
		// The bemar receives 100 g of marinara, while the container still reports 1100 units,
		// compared to one decimal place.
		Assert.Equal(100f, bemar.BemarContains.CurrentGramsWeight);
		Assert.Equal(1100f, machine.Container.CurrentQuantityUnits, 1);
	}

	[Fact]
	public void ThePizzaSandboxStartsWithEveryProductAndRecipeUnlockedFullCashAndNoQuests()
	{
		using var errors = new LoggedErrors();
		// The career game started here has active quests, unlike the sandbox game started from the
		// menu below.
		PizzaService career = PizzaWorld.Start(false, kitchen => PizzaWorld.Part<SandboxManager>(kitchen, "Sandbox"));
		Assert.NotEmpty(career.QuestsManager.GetActiveQuests());
		bool started = false;

		// Back in the menu, the player picks the pizza kitchen of the sandbox.
		GameManager.Me.StartPizzaSandbox("PizzaKitchen", () => started = true);
		// The wait for the start callback is bounded by Program.MaxFrames.
		Assert.True(EngineLoop.StepUntil(() => started, Program.MaxFrames));
		PizzaService sandbox = Game.CurrentPizzaGameService;

		Assert.Equal(GameState.PizzaSandbox, GameManager.Me.GameState);
		// In the sandbox, cash is 999999, ham is unlocked, garlic sauce is usable, no quests are
		// active and the day is already in pizza time.
		Assert.Equal(999999f, WI.PlayerStats.Me.Cash);
		Assert.True(PizzaProductsManager.Me.IsProductUnlocked(PizzaWorld.Ham));
		Assert.Contains(PizzaWorld.GarlicSauce, sandbox.RecipesManager.GetKnownAndUsableSauceRecipes());
		Assert.Empty(sandbox.QuestsManager.GetActiveQuests());
		Assert.Equal(PizzaDayPhase.PizzaTime, sandbox.PizzaDayFlow.Phase);
		Assert.Empty(errors.All);
	}
}
