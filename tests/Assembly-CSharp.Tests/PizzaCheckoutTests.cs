/*
 * Builds the kitchen scene that the checkout needs and tests handing a plated pizza out through
 * the checkout hatch. CheckoutKitchen adds a phone with an orders app and a quests app, plus the
 * checkout window, on top of the day's-end kitchen. Every private field the components need is
 * filled by name through Set, and each object is kept inactive until it is wired, then switched
 * on. The tests drop a plate on the hatch, press the order's deliver button on the phone and step
 * the engine loop. They then check the payment, the order history, the scores, and the dough popup
 * text in two languages.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using Baking.GUI.PhoneUI;
using CS.GUI;
using Pizza;
using Pizza.GUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PizzaWorld;

[Collection("Engine")]
public class PizzaCheckoutTests : System.IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// Creates a view as a child of the app object. RectTransform and CanvasGroup are added before
	/// the view component so the view finds them already on its object. The extra name and value
	/// pairs are then written into the view's fields in the order given.
	/// </summary>
	private static T View<T>(Transform app, params (string name, object value)[] fields) where T : MobileAppView
	{
		var viewObject = new GameObject(typeof(T).Name);
		viewObject.transform.SetParent(app);
		viewObject.AddComponent<RectTransform>();
		viewObject.AddComponent<CanvasGroup>();
		T view = viewObject.AddComponent<T>();
		Set(view, "staticContent", Part<RectTransform>(viewObject.transform));
		Set(view, "movableContent", Part<RectTransform>(viewObject.transform));
		foreach ((string name, object value) in fields)
		{
			Set(view, name, value);
		}
		return view;
	}

	/// <summary>
	/// What the kitchen scene holds for the checkout: the day's-end kitchen, the phone with its
	/// orders app and views, and the checkout hatch with its spawn point, door and plate path.
	/// </summary>
	public static void CheckoutKitchen(Transform kitchen)
	{
		// The checkout needs everything the day's-end kitchen already holds, so that kitchen is
		// built first and the phone and hatch are added to it.
		PizzaDayEndTests.DayEndKitchen(kitchen);
		Part<UnityEngine.EventSystems.EventSystem>(kitchen);

		var phoneObject = new GameObject("Phone");
		// The phone stays inactive until it is activated further down, so its components start up
		// only once all their fields are set.
		phoneObject.SetActive(false);
		phoneObject.transform.SetParent(kitchen);
		phoneObject.AddComponent<Canvas>();
		phoneObject.AddComponent<CanvasGroup>();
		phoneObject.AddComponent<GraphicRaycaster>();
		Transform p = phoneObject.transform;
		OrdersApp app = App<OrdersApp>(p);
		Transform a = app.transform;
		PizzaQuestsApp questsApp = App<PizzaQuestsApp>(p);
		BattlePassBar bar = Part<BattlePassBar>(questsApp.transform);
		QuestsView quests = View<QuestsView>(questsApp.transform, ("battlePassBar", bar));
		// barFill is the only field of the four that takes an Image; the other three take text
		// labels.
		foreach (string label in new[] { "barFill", "currentLevelText", "nextLevelText", "progressText" })
		{
			Set(bar, label, label == "barFill" ? Part<Image>(questsApp.transform) : Part<TMPro.TextMeshProUGUI>(questsApp.transform));
		}
		Set(quests, "expValue", Part<TMPro.TextMeshProUGUI>(questsApp.transform));
		Set(quests, "rerollRemainingValue", Part<TMPro.TextMeshProUGUI>(questsApp.transform));
		foreach (string hint in new[] { "mainHintGameObject", "hintsGameObjects", "rerollHintGameObject" })
		{
			Set(quests, hint, new GameObject(hint));
		}
		Set(questsApp, "defaultAppView", quests);
		Set(questsApp, "allAppViews", new List<MobileAppView> { quests });
		// Passing null for deliverButton makes Row fill that field with a new Button on the row.
		DeliveryOrderElement rowTemplate = Row<DeliveryOrderElement>(("deliverButton", null));
		OrdersView orders = View<OrdersView>(a);
		var tabs = Part<GUIButtonGroup>(orders.transform);
		var tabButtons = new List<GUISelectionAnimatorLocker>();
		// Two tab buttons are made, and the first one is the group's default element.
		for (int i = 0; i < 2; i++)
		{
			Button tab = Part<Button>(orders.transform);
			tabButtons.Add(tab.gameObject.AddComponent<GUISelectionAnimatorLocker>());
		}
		Set(tabs, "buttons", tabButtons);
		tabs.DefaultElement = tabButtons[0].GetComponent<Button>();
		Set(orders, "tabs", tabs);
		ActiveOrdersPanel active = Panel<ActiveOrdersPanel>(orders.transform, "activeOrders", Row<ActiveOrderElement>(("rerollButton", null), ("bottomPanel", new GameObject())));
		Set(orders, "activeOrders", active);
		ArchivedOrdersPanel archived = Panel<ArchivedOrdersPanel>(orders.transform, "archivedOrders", Row<ArchivedOrderElement>());
		Set(orders, "archivedOrders", archived);
		Set(orders, "rerollPanel", new GameObject("Reroll"));
		Set(orders, "rerollLabel", Part<TMPro.TextMeshProUGUI>(orders.transform));
		OrderDeliveryView delivery = View<OrderDeliveryView>(a);
		// availableOrders is an object that the view already holds. Its parent, row template and
		// content parent are filled in place, in the same way Panel fills its lists.
		object list = Get<object>(delivery, "availableOrders");
		Set(list, "parentBehaviour", delivery);
		Set(list, "objectPrefab", rowTemplate);
		Set(list, "contentParent", Part<RectTransform>(delivery.transform));
		OrderDeliveryDetailsView details = View<OrderDeliveryDetailsView>(a);
		ArchivedOrderSummaryView summary = View<ArchivedOrderSummaryView>(a, ("archivedOrderElement", Row<ArchivedOrderElement>()));
		// The popup that a result shows while the pointer is on it.
		HoverPopup popup = Part<HoverPopup>(summary.transform);
		Set(popup, "titleLabel", Part<AutoLocalizedTextMeshProUGUI>(popup.transform));
		Set(popup, "descriptionLabel", Part<AutoLocalizedTextMeshProUGUI>(popup.transform));
		Set(summary, "hoverPopup", popup);
		// Results activates each of these four simple panels because it gets a parent transform.
		foreach (string panel in new[] { "doughInfo", "sauceInfo", "cheeseInfoSmall", "cuttingInfo" })
		{
			Set(summary, panel, Results<OrderResultPanelSimple>(summary.transform));
		}
		// Results leaves multi panels inactive. Each one is wired here (rows list, row template,
		// expand controls) and activated only at the end of the loop.
		foreach (string panel in new[] { "cheeseInfoBig", "otherIngredientsInfo" })
		{
			OrderResultPanelMulti multi = Results<OrderResultPanelMulti>(summary.transform);
			object rows = Get<object>(multi, "resultsList");
			Set(rows, "parentBehaviour", multi);
			// With a null parent, Results leaves this inner panel inactive. It serves only as the
			// row template for the multi panel's results list.
			OrderResultPanelInner inner = Results<OrderResultPanelInner>(null);
			Set(inner, "productNameLabel", Part<AutoLocalizedTextMeshProUGUI>(inner.transform));
			Set(inner, "Separator", new GameObject("Separator"));
			Set(rows, "objectPrefab", inner);
			Set(rows, "contentParent", Part<RectTransform>(multi.transform));
			Set(multi, "expandButton", Part<Button>(multi.transform));
			Set(multi, "expandArrow", Part<RectTransform>(multi.transform));
			Set(multi, "content", Part<RectTransform>(multi.transform));
			Set(summary, panel, multi);
			multi.gameObject.SetActive(true);
		}
		Set(app, "defaultAppView", orders);
		Set(app, "allAppViews", new List<MobileAppView> { orders, delivery, details, summary });
		Set(app, "pinnedViewAnimator", app.gameObject.AddComponent<Animator>());
		// The app button is built inactive because the phone uses it only as a prefab for its
		// buttons.
		var buttonObject = new GameObject("AppButton");
		buttonObject.SetActive(false);
		MobileAppButton button = buttonObject.AddComponent<MobileAppButton>();
		button.button = buttonObject.AddComponent<Button>();
		Set(button, "image", buttonObject.AddComponent<Image>());
		PhoneController phone = phoneObject.AddComponent<PhoneController>();
		Set(phone, "appButtonPrefab", button);
		Set(phone, "contentParent", Part<RectTransform>(p));
		Set(phone, "allAppButtons", new List<MobileAppButton>());
		// Both apps are listed so that GetView<OrdersApp, ...> in the tests can find the orders
		// views.
		Set(phone, "apps", new List<MobileApp> { app, questsApp });
		Set(phone, "phoneAnimator", phoneObject.AddComponent<Animator>());
		Set(phone, "phoneUIPivot", Part<RectTransform>(p));
		Set(phone, "arrowFillMask", Part<Image>(p));
		RectTransform cursor = Part<RectTransform>(p);
		Set(phone, "virtualCursor", cursor.gameObject.AddComponent<WorldSpaceVirtualCursor>());
		Set(phone.VirtualCursor, "cursorImageTransform", Part<Image>(cursor).transform);
		// The phone is activated here, after all of its fields and children are set.
		phoneObject.SetActive(true);

		var windowObject = new GameObject("CheckoutWindow");
		// The checkout window is built inactive in the same way, until its spawn point, door and
		// plate path are assigned.
		windowObject.SetActive(false);
		windowObject.transform.SetParent(kitchen);
		PizzaCheckoutWindow window = windowObject.AddComponent<PizzaCheckoutWindow>();
		PizzaCheckoutSpawnpoint spawnpoint = Part<PizzaCheckoutSpawnpoint>(windowObject.transform, ("owner", window));
		Set(window, "checkoutSpawnpoint", spawnpoint);
		Set(window, "pizzaCheckoutDoor", new PizzaCheckoutDoor { Door = Part<Transform>(windowObject.transform) });
		Set(window, "movePlatePathPoints", new List<Transform> { Part<Transform>(windowObject.transform) });
		windowObject.SetActive(true);
	}

	/// <summary>
	/// A result panel of the order summary: its three result icons and its overall stars.
	/// </summary>
	private static T Results<T>(Transform view) where T : OrderResultPanelSimple
	{
		// A panel is built inactive while its three result elements are created, each with good,
		// warning and bad images, plus a one-star overall score.
		var panelObject = new GameObject(typeof(T).Name);
		panelObject.SetActive(false);
		panelObject.transform.SetParent(view);
		T panel = panelObject.AddComponent<T>();
		var results = new PizzaOrderResultElement[3];
		for (int i = 0; i < results.Length; i++)
		{
			results[i] = Part<PizzaOrderResultElement>(panelObject.transform, ("resultGood", Part<Image>(panelObject.transform)), ("resultWarning", Part<Image>(panelObject.transform)), ("resultBad", Part<Image>(panelObject.transform)));
		}
		Set(panel, "resultInfo", Part<PizzaOrderResultSet>(panelObject.transform, ("resultsSet", results), ("overallScore", Score(panelObject.transform))));
		// Multi panels stay inactive so the caller can wire them first. Any other panel is
		// activated only when it has a parent view; a parentless panel stays off as a template.
		if (!(panel is OrderResultPanelMulti))
		{
			panelObject.SetActive(view != null);
		}
		return panel;
	}

	/// <summary>
	/// Makes a star rating with count star images, one by default. Row templates ask for five.
	/// </summary>
	private static PizzaScoreUI Score(Transform parent, int count = 1)
	{
		var stars = new Image[count];
		for (int i = 0; i < count; i++)
		{
			stars[i] = Part<Image>(parent);
		}
		return Part<PizzaScoreUI>(parent, ("stars", stars));
	}

	private static T App<T>(Transform phone) where T : MobileApp
	{
		var appObject = new GameObject(typeof(T).Name);
		appObject.transform.SetParent(phone);
		appObject.AddComponent<RectTransform>();
		appObject.AddComponent<CanvasGroup>();
		T app = appObject.AddComponent<T>();
		// Each app gets its own fresh MobileAppData instance.
		Set(app, "appData", ScriptableObject.CreateInstance<MobileAppData>());
		return app;
	}

	/// <summary>
	/// A row template of an order list: its name, reward and time labels and its buttons.
	/// </summary>
	private static T Row<T>(params (string name, object value)[] fields) where T : Component
	{
		// Builds an inactive row template. Fields passed with a null value get a new Button, and
		// Try then fills only the fields that this row type actually declares.
		var row = new GameObject(typeof(T).Name);
		row.SetActive(false);
		T element = row.AddComponent<T>();
		foreach ((string name, object value) in fields)
		{
			Set(element, name, value ?? Part<Button>(row.transform));
		}
		Try(element, "infoButton", () => Part<Button>(row.transform));
		Try(element, "infoBtn", () => Part<Button>(row.transform));
		Try(element, "orderNameLabel", () => Part<AutoLocalizedTextMeshProUGUI>(row.transform));
		Try(element, "rewardObject", () => new GameObject("Reward"));
		Try(element, "rewardValueLabel", () => Part<TMPro.TextMeshProUGUI>(row.transform));
		Try(element, "rewardStyleSheet", () => ScriptableObject.CreateInstance<GUIStylesheet>());
		Try(element, "scorePanel", () => Score(row.transform, 5));
		Try(element, "timeCounter", () => Part<Pizza.GUI.TimeCounterAscendentUI>(row.transform, ("timeValueLabel", Part<TMPro.TextMeshProUGUI>(row.transform))));
		return element;
	}

	/// <summary>
	/// Looks for a private field on the runtime type and on each of its base types. This walk is
	/// needed because a non-public lookup does not return private fields declared on a base class.
	/// The value factory runs only when the field is found, so nothing is created for row types
	/// that lack the field. The first class that declares the field wins.
	/// </summary>
	private static void Try(object target, string member, System.Func<object> value)
	{
		for (System.Type type = target.GetType(); type != null; type = type.BaseType)
		{
			if (type.GetField(member, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null)
			{
				Set(target, member, value());
				return;
			}
		}
	}

	/// <summary>
	/// An orders tab: its list with the row template, scroll view and no-orders panel.
	/// </summary>
	private static T Panel<T>(Transform view, string list, Component rowTemplate) where T : Component
	{
		// Builds an inactive orders tab. The list field named by list is an object inside the
		// panel, and its parent, row template and content parent are filled in place. It also gets
		// a scroll view and a no-orders panel.
		var panelObject = new GameObject(typeof(T).Name);
		panelObject.SetActive(false);
		panelObject.transform.SetParent(view);
		T panel = panelObject.AddComponent<T>();
		object content = Get<object>(panel, list);
		Set(content, "parentBehaviour", panel);
		Set(content, "objectPrefab", rowTemplate);
		Set(content, "contentParent", Part<RectTransform>(panelObject.transform));
		Set(panel, "scrollView", new GameObject("Scroll"));
		Set(panel, "noOrdersPanel", new GameObject("NoOrders"));
		return panel;
	}

	/// <summary>
	/// A plate as the kitchen holds it: a container with its body's colliders and its spawn point
	/// for the pizza.
	/// </summary>
	private static PizzaPlate Plate()
	{
		// Builds the plate inactive so that its Rigidbody, body collider with MovableBackup, and
		// pizza spawn point are all in place before it starts up.
		var plateObject = new GameObject("PizzaPlate");
		plateObject.SetActive(false);
		plateObject.AddComponent<Rigidbody>();
		PizzaPlate plate = plateObject.AddComponent<PizzaPlate>();
		plate.normalBody = Part<BoxCollider>(plateObject.transform).gameObject;
		plate.normalBody.AddComponent<MovableBackup>();
		Part<SpawnPoint>(plateObject.transform);
		plateObject.SetActive(true);
		return plate;
	}

	[Fact]
	public void APizzaOnAPlatePutOnTheCheckoutIsDeliveredForAnOrderChosenOnThePhoneThenScoredAndPaid()
	{
		using var errors = new LoggedErrors();
		// The kitchen is built through CheckoutKitchen so that the phone and hatch exist before
		// the test runs.
		PizzaService service = PizzaWorld.Start(false, CheckoutKitchen);
		PizzaOrderTemplate bianca = Game.Configurations.Pizza.Orders.GetOrderByID(1003);
		// The order is started from template 1003 with Napoli dough, Marinara sauce and no other
		// ingredients.
		PizzaOrder order = service.OrdersManager.StartOrder(bianca, new List<int> { PizzaWorld.Napoli }, new List<int> { PizzaWorld.Marinara }, new List<int>(), false);
		PizzaPlate plate = Plate();
		// The plate's containment trigger takes the pizza laid on it.
		Assert.True(plate.MovableAttached(PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 100f)));
		// Cash is read before the checkout so the asserted gain is exactly the reward: cash + 35.
		float cash = WI.PlayerStats.Me.Cash;
		PizzaCheckoutWindow window = Object.FindObjectOfType<PizzaCheckoutWindow>();
		PizzaOrder checkedOut = null;
		window.PizzaCheckedOut += (o, p) => checkedOut = o;

		// The plate is put down on the hatch: the phone opens on the orders to deliver, and the
		// player delivers this one.
		ActionsManager.Me.Drop(window.CheckoutSpawnpoint, null, false, plate);
		// Dropping the plate on the hatch's spawn point starts the checkout process within 600
		// steps.
		Assert.True(EngineLoop.StepUntil(() => window.IsInCheckoutProcess, 600));
		OrderDeliveryView delivery = PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>();
		Assert.True(delivery.Active);
		// Single requires exactly one delivery row for this order; pressing its deliver button is
		// what hands the pizza out.
		System.Linq.Enumerable.Single(delivery.GetComponentsInChildren<DeliveryOrderElement>(), row => row.Order == order).DeliveryButton.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => checkedOut != null, 2000));

		Assert.Same(order, checkedOut);
		Assert.False(window.IsInCheckoutProcess);
		// A well-baked pizza earns the order's whole reward, and its score shows on the phone.
		Assert.Equal(35f, order.Reward);
		Assert.Equal(cash + 35f, WI.PlayerStats.Me.Cash);
		Assert.True(PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>().Active);
		Assert.Same(order, Assert.Single(service.OrdersManager.OrdersHistory));
		// The first entry of GetHistory(1) is expected to give this order a Gold dough score.
		Assert.Equal(OrderSummaryData.ScoreType.Gold, service.OrdersSummaryManager.GetHistory(1)[0].GetScoreForSource(OrderSummaryData.ScoreSourceType.Dough));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ARawABurntAndASpoiledPizzaHandedOutShowWhyTheirDoughFailedOnThePhonesOrderSummaryInEnglishAndPolish()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, CheckoutKitchen);
		PizzaOrderTemplate bianca = Game.Configurations.Pizza.Orders.GetOrderByID(1003);
		// This pizza starts with 115 heat and is baked twice more, so its dough burns.
		PizzaBase burnt = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 115f);
		PizzaWorld.Bake(burnt, 10f);
		PizzaWorld.Bake(burnt, 70f);
		PizzaCheckoutWindow window = Object.FindObjectOfType<PizzaCheckoutWindow>();
		ArchivedOrderSummaryView summary = PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>();
		var shown = new List<string>();
		// Localization.language is static, so the finally block puts English back even when an
		// assertion fails, and later tests still see English text.
		try
		{
			// The order here is raw (0 heat), burnt, then a dough mixed from 85, 15 and 10. It
			// matches the expected list: two strings per pizza, English first.
			foreach (PizzaBase pizza in new[] { PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 0f), burnt, PizzaWorld.Pizza(PizzaWorld.Dough(85f, 15f, 10f), 2, 100f) })
			{
				// Handed out on a plate through the checkout for an order chosen on the phone, which then shows its summary.
				PizzaOrder order = service.OrdersManager.StartOrder(bianca, new List<int> { PizzaWorld.Napoli }, new List<int> { PizzaWorld.Marinara }, new List<int>(), false);
				PizzaPlate plate = Plate();
				Assert.True(plate.MovableAttached(pizza));
				ActionsManager.Me.Drop(window.CheckoutSpawnpoint, null, false, plate);
				Assert.True(EngineLoop.StepUntil(() => window.IsInCheckoutProcess, 600));
				System.Linq.Enumerable.Single(PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>().GetComponentsInChildren<DeliveryOrderElement>(), row => row.Order == order).DeliveryButton.onClick.Invoke();
				// The test waits both for the checkout to end and for the summary view to be
				// shown, since the popup text is read from that view.
				Assert.True(EngineLoop.StepUntil(() => !window.IsInCheckoutProcess && summary.Active, 2000));
				// The pointer on the first result of the dough's row.
				PizzaOrderResultElement result = Get<OrderResultPanelSimple>(summary, "doughInfo").ResultInfo.ResultsSet[0];
				foreach (string language in new[] { "English", "Polish" })
				{
					Localization.language = language;
					// Entering the first dough result fills the summary's hover popup again for
					// the current language.
					result.OnPointerEnter(null);
					// Each entry is stored as "title: description", the same form used in the
					// expected list below.
					shown.Add(Get<AutoLocalizedTextMeshProUGUI>(summary.HoverPopup, "titleLabel").text + ": " + Get<AutoLocalizedTextMeshProUGUI>(summary.HoverPopup, "descriptionLabel").text);
				}
			}
		}
		finally
		{
			Localization.language = "English";
		}

		Assert.Equal(new[]
		{
			"Raw dough: The base went out raw: it hardly took any heat in the oven.", "Surowe ciasto: Spód wyszedł surowy: prawie nie nagrzał się w piecu.",
			"Burnt dough: The base burnt in the oven.", "Spalone ciasto: Spód spalił się w piecu.",
			"Spoiled dough: The dough was spoiled by a wrong mix.", "Zepsute ciasto: Ciasto zepsuły złe proporcje składników."
		}, shown);
		Assert.Empty(errors.All);
	}
}
