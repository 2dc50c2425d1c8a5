using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using CS.GUI.Popups;
using CS.GUI.ScreenUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerPourMixCheckoutTests
{
	private const int Tomato = 1;
	private const int OliveOil = 6;
	private const int Salt = 7;
	private const int Plate = 100;
	private const int FryingPan = 101;

	// A bottle bought from the pantry into the hand, the player standing away from the pantry's shelf.
	private static InfiniteProduct Bottle(int id)
	{
		Player.Me.transform.position = new Vector3(3f, 1f, 3f);
		var bottle = (InfiniteProduct)ProductsManager.Me.CreateProduct(id, Player.Me.MainSpawnPoint, true);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bottle && !bottle.IsMoving, 300));
		return bottle;
	}

	private static Vector3 Below(InfiniteProduct bottle)
	{
		return bottle.transform.position - new Vector3(0f, 0.5f, 0f);
	}

	[Fact]
	public void TheOliveOilBottleTurnedOverAPanPoursDropsIntoItAndThePouringMonitorShowsThem()
	{
		CareerScene.Play();
		InfiniteProduct oil = Bottle(OliveOil);
		Container pan = Career2CheckoutTests.Utensil(FryingPan, Below(oil));
		float stock = oil.stats.quantity;

		// Turned over in the hand, its spout below it: the bottle starts pouring by itself.
		oil.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		Assert.True(EngineLoop.StepUntil(() => pan.FluidsQuantity > 0f, 300));

		Assert.True(oil.AddingStart);
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, pan.GetFluid().productID);
		// What left the bottle is in the pan.
		Assert.Equal(stock - oil.stats.quantity, pan.FluidsQuantity, 3);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(pan, window.TargetContainer);
		Assert.True(window.Visible);

		// Set upright again, it stops.
		oil.transform.rotation = Quaternion.identity;
		EngineLoop.Step(2);
		Assert.False(oil.AddingStart);
	}

	[Fact]
	public void TheSaltShakenOverAProductSeasonsItAndThePouringMonitorShowsTheProduct()
	{
		CareerScene.Play();
		InfiniteSpiceProduct salt = (InfiniteSpiceProduct)Bottle(Salt);
		ProductPart tomato = Career2CheckoutTests.Part(Tomato, Below(salt));
		salt.transform.rotation = Quaternion.Euler(180f, 0f, 0f);

		// A shake, as the tilt strategy's click makes it.
		salt.StartAddAmount(salt.quantityPerSphere);
		Assert.True(EngineLoop.StepUntil(() => tomato.virtualProductPartStats.Any(s => s.productID == Salt), 300));

		Assert.True(tomato.virtualProductPartStats.First(s => s.productID == Salt).quantity > 0f);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(tomato, window.Target);
		Assert.Null(window.TargetContainer);
	}

	private static T Part<T>(string name, Transform parent) where T : Component
	{
		return (T)CareerScene.Widget(typeof(T), name, parent);
	}

	// The kitchen's counter checkout: its plate slot, the tablet with the orders, the dumbwaiter's door
	// and lift, and the GUI's result window.
	private static CheckoutSpawnPoint Checkout(Vector3 position)
	{
		new GameObject("Dishes").AddComponent<DishesSetMenager>();
		new GameObject("Special orders").AddComponent<SpecialOrderIcon>();
		var root = new GameObject("Checkout");
		root.SetActive(false);
		root.transform.position = position;
		var counter = new GameObject("Counter").AddComponent<CheckoutSpawnPoint>();
		counter.transform.SetParent(root.transform, false);
		var slot = new GameObject("Slot").AddComponent<SpawnPoint>();
		slot.transform.SetParent(counter.transform, false);
		counter.spawnPoints = new List<SpawnPoint> { slot };
		var lift = new GameObject("Lift").transform;
		lift.SetParent(root.transform, false);
		lift.localPosition = new Vector3(0f, 1f, 0f);
		var stand = root.AddComponent<CheckoutStand>();
		stand.cameraPoint = Part<Transform>("Camera point", root.transform);
		stand.spawnPoints = new List<SpawnPoint> { counter };
		stand.SpawnPoint = counter;
		stand.Door = Part<CheckoutDumpwaiterDoor>("Door", root.transform);
		stand.Transporter = Part<CheckoutTranporter>("Transporter", root.transform);
		stand.Transporter.paths = new List<TransportPath> { new TransportPath { steps = new List<TransportStep> { new TransportStep { point = lift, time = 0.5f } } } };
		stand.Tablet = Part<CheckoutStandTablet>("Tablet", root.transform);
		// An order's button (a prefab, out of the scene) and the result window name the dish with a
		// localized text; the button's ribbon takes one of four pictures.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var button = Part<TabletGUIRecipeChoiceButton>("Order button", prefabs.transform);
		CareerScene.Set(button, "nameText", Part<AutoLocalizedText>("Name", button.transform));
		button.spritesToUse = new Sprite[4];
		Object.DestroyImmediate(stand.Tablet.GUI.recipeChoice.transform.Find("buttonTemplate").gameObject);
		CareerScene.Set(stand.Tablet.GUI.recipeChoice, "buttonTemplate", button);
		stand.PhotoMode = Part<CheckoutPhotoMode>("Photo mode", root.transform);
		// Photo mode's sharing window, closed.
		var twitter = Part<GUIPhotoModeTwitter>("Twitter", root.transform);
		twitter.gameObject.SetActive(false);
		CareerScene.Set(stand, "PhotoModeTwitter", twitter);
		GUIKitchen.Me.finalWindow = Part<GUIFinalWindow>("Final window", GUIKitchen.Me.transform);
		CareerScene.Set(GUIKitchen.Me.finalWindow, "dishName", Part<AutoLocalizedText>("Dish name", GUIKitchen.Me.finalWindow.transform));
		GUIKitchen.Me.finalWindow.gameObject.SetActive(false);
		GUIKitchen.Me.dishAnalyzerWindow = Part<GUIDishAnalyzer>("Dish analyzer", GUIKitchen.Me.transform);
		GUIKitchen.Me.dishAnalyzerWindow.gameObject.SetActive(false);
		root.SetActive(true);
		return counter;
	}

	[Fact]
	public void APlateHandedOverAtTheCounterCheckoutForAnOrderIsTakenAwayAndPaid()
	{
		CareerScene.Play();
		CheckoutSpawnPoint counter = Checkout(new Vector3(-3f, 0f, -3f));
		Recipe order = RecipesManager.Me.StartRecipe(RecipesManager.Me.GetRecipeTemplate(1), -1, false);
		Container plate = Game.KitchenServices.ObjectsFactory.CreateContainer(Plate, Player.Me.MainSpawnPoint, false, true);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveContainer == plate && !plate.IsMoving, 300));
		Career2CheckoutTests.Put(plate, Career2CheckoutTests.Part(Tomato, new Vector3(2f, 0f, 0f)));
		Recipes.RecipeScoreData score = null;
		System.Action<Recipes.RecipeScoreData> brought = s => score = s;
		CheckoutStand.OnBringOutOrder += brought;

		// The plate put on the counter: the tablet comes up with the orders, and one is chosen for it.
		counter.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => CheckoutStand.Me.Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player && !CheckoutStand.Me.LockedAction, 300));
		CheckoutStand.Me.Tablet.GUI.ShowRecipeChoice();
		EngineLoop.Step(1);
		CheckoutStand.Me.Tablet.GUI.recipeChoice.GetComponentsInChildren<TabletGUIRecipeChoiceButton>().Single().Click();
		Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.finalWindow.IsActive, 600));
		CheckoutStand.OnBringOutOrder -= brought;

		Assert.NotNull(score);
		Assert.DoesNotContain(order, RecipesManager.Me.currentRecipes);
		Assert.True(plate == null);
		// The result window's buttons: no refund, then OK pays the order.
		float cash = PlayerStats.Me.Cash;
		GUIKitchen.Me.finalWindow.DontRefund();
		GUIKitchen.Me.finalWindow.OK();
		Assert.Equal(cash + score.containerCost + Mathf.RoundToInt(score.profit - score.tip) + score.tip, PlayerStats.Me.Cash, 3);
		Assert.True(score.profit > 0f);
		Assert.False(CheckoutStand.Me.DuringCheckout);
	}
}
