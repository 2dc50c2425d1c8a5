using System.Collections.Generic;
using BC.GamingPlatforms;
using CS.GUI;
using Pizza;
using Pizza.GUI.DaySummary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PizzaWorld;

[Collection("Engine")]
public class PizzaDayEndTests : System.IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	private static TMPro.TextMeshProUGUI Label(Transform parent)
	{
		return Part<TMPro.TextMeshProUGUI>(parent);
	}

	/// <summary>
	/// What the kitchen scene holds for the day's end: the managers it reaches, the wall clock, and
	/// the kitchen GUI with its pause menu, fade, skip-day window and day summary.
	/// </summary>
	public static void DayEndKitchen(Transform kitchen)
	{
		Part<RecipesManager>(kitchen);
		Part<ActionsManager>(kitchen);
		Part<ContextStrategyController>(kitchen);
		Part<PhotoModeEffects>(kitchen);
		Part<AchievementsManager>(kitchen);
		Camera camera = kitchen.GetComponentInChildren<Camera>();
		camera.tag = "MainCamera";
		var fpsObject = new GameObject("FpsCamera");
		fpsObject.SetActive(false);
		fpsObject.transform.SetParent(kitchen);
		var fps = fpsObject.AddComponent<FpsCamera>();
		fps.normalCamera = camera;
		fps.PostProcessSettings = fpsObject.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		fps.PostProcessSettings.profile = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
		fps.uiCamera = Part<Camera>(kitchen);
		fps.overlayEffectsCamera = Part<Camera>(kitchen);
		fpsObject.SetActive(true);
		Part<EventsManager>(kitchen);
		Part<PizzaUI>(kitchen);
		Part<PizzaClock>(kitchen);
		var player = new GameObject("Player");
		player.SetActive(false);
		player.transform.SetParent(kitchen);
		var playerStand = player.AddComponent<Player>();
		playerStand.enabled = false;
		PizzaWorld.Set(playerStand, "spawnPoints", new List<SpawnPoint> { Part<PlayerHandSpawnPoint>(player.transform) });
		playerStand.m_MouseLook = new MouseLook();
		playerStand.playerDefaultPosition = Part<Transform>(kitchen);
		PizzaWorld.Set(playerStand, "cameraPoint", Part<Transform>(player.transform));
		player.SetActive(true);

		var gui = new GameObject("GUIKitchen");
		gui.SetActive(false);
		gui.transform.SetParent(kitchen);
		var kitchenGui = gui.AddComponent<GUIKitchen>();
		kitchenGui.enabled = false;
		kitchenGui.pauseMenu = Part<GUIPauseMenu>(gui.transform);
		kitchenGui.FadeController = Part<FadeController>(gui.transform);
		var skipDay = Part<GUIPizzaSkipDay>(gui.transform, ("acceptButton", Part<Button>(gui.transform)), ("declineButton", Part<Button>(gui.transform)));
		PizzaWorld.Set(skipDay, "rectTransform", skipDay.gameObject.AddComponent<RectTransform>());
		var keyElements = new GUIPizzaCustomMenu.KeyUIElements { SelectedRecipesHolder = Part<RectTransform>(gui.transform, "Selected"), AvailableRecipesHolder = Part<RectTransform>(gui.transform, "Available") };
		PizzaWorld.Set(kitchenGui, "customMenu", Part<GUIPizzaCustomMenu>(gui.transform, ("finalizeMenuButton", Part<Button>(gui.transform)), ("recipeButtonPrefab", RecipeButton(kitchen)), ("keyUIElements", keyElements)));
		var summaryObject = new GameObject("DaySummary");
		summaryObject.SetActive(false);
		summaryObject.transform.SetParent(gui.transform);
		Transform s = summaryObject.transform;
		var scroll = Part<ScrollRect>(s);
		scroll.content = Part<RectTransform>(s);
		var summary = summaryObject.AddComponent<PizzaDaySummaryView>();
		summaryObject.AddComponent<Animator>();
		foreach (string label in new[] { "DayCountTxt", "TotalExpTxt", "EarnedExpTxt", "QuestDoneTxt", "TotalCashTxt", "EarnedCashTxt", "SpentCashTxt", "PizzaSoldTxt" })
		{
			PizzaWorld.Set(summary, label, Label(s));
		}
		PizzaWorld.Set(summary, "closeButton", Part<Button>(s));
		PizzaWorld.Set(summary, "contentParent", s);
		PizzaWorld.Set(summary, "daySummaryCanvasGroup", summaryObject.AddComponent<CanvasGroup>());
		PizzaWorld.Set(summary, "CashIncomeSummary", Part<PizzaDaySummaryCashSummary>(s, ("summaryText", Label(s))));
		var element = new GameObject("PizzaElement");
		element.SetActive(false);
		element.AddComponent<PizzaDaySummaryPizzaElement>();
		PizzaWorld.Set(summary, "detailsPrefab", element);
		summaryObject.SetActive(true);
		gui.SetActive(true);
	}

	/// <summary>
	/// The custom menu's recipe button template, kept under an inactive holder as a prefab: its name,
	/// add and remove buttons, highlight, dough, sauce and two ingredient icons with their tooltips,
	/// and its info tooltip.
	/// </summary>
	private static GUIPizzaCustomMenuRecipeButton RecipeButton(Transform kitchen)
	{
		var templates = new GameObject("Templates");
		templates.SetActive(false);
		templates.transform.SetParent(kitchen);
		var buttonObject = new GameObject("RecipeButton", typeof(RectTransform));
		buttonObject.transform.SetParent(templates.transform);
		Transform b = buttonObject.transform;
		GUIPizzaCustomMenuRecipeButton button = buttonObject.AddComponent<GUIPizzaCustomMenuRecipeButton>();
		var tooltips = new List<GUITooltipHandlerTextDisplayer>();
		for (int i = 0; i < 4; i++)
		{
			tooltips.Add(Part<GUITooltipHandlerTextDisplayer>(b, ("content", Part<RectTransform>(b, "Tooltip").gameObject), ("text", Part<AutoLocalizedTextMeshProUGUI>(b))));
		}
		PizzaWorld.Set(button, "recipeName", Part<AutoLocalizedTextMeshProUGUI>(b));
		PizzaWorld.Set(button, "addRecipeButton", Part<Button>(b));
		PizzaWorld.Set(button, "removeRecipeButton", Part<Button>(b));
		PizzaWorld.Set(button, "highlightImage", Part<Image>(b));
		PizzaWorld.Set(button, "infoTooltipHandler", Part<GUIPizzaCustomMenuButtonTooltipHandler>(b));
		PizzaWorld.Set(button, "doughIcon", Part<Image>(b));
		PizzaWorld.Set(button, "sauceIcon", Part<Image>(b));
		PizzaWorld.Set(button, "ingredientIcons", new List<Image> { Part<Image>(b), Part<Image>(b) });
		PizzaWorld.Set(button, "doughTooltip", tooltips[0]);
		PizzaWorld.Set(button, "sauceTooltip", tooltips[1]);
		PizzaWorld.Set(button, "tooltipHandlers", tooltips.GetRange(2, 2));
		PizzaWorld.Set(button, "tooltipHolderGO", Part<RectTransform>(b, "InfoTooltip").gameObject);
		return button;
	}

	[Fact]
	public void TheClockEndsTheDayThroughTheSummaryThenTheNextDayStartsSavedAndLoadsBackWithThePizzaLeftInTheKitchen()
	{
		using var errors = new LoggedErrors();
		PizzaService service = PizzaWorld.Start(false, DayEndKitchen);
		service.PlayerStats.AddPrestige(40);
		int day = service.PizzaTime.CurrentDay;
		service.PizzaDayFlow.NextPhase();
		// A rolled pizza with marinara, pepperoni and mozzarella is still in the kitchen at the day's end.
		PizzaBase pizza = PizzaWorld.Pizza(PizzaWorld.NapoliDough(), 2, 0f);
		pizza.PizzaIngredientsComponent.SetPizzaSauceStats(PizzaHelpers.CreateSauce(new Dictionary<int, float> { { PizzaWorld.Tomato, 80f }, { PizzaWorld.Basil, 20f } }, out _));
		pizza.PizzaIngredientsComponent.AddDecorationProduct(service.DecorationProductFactory.CreateProduct(PizzaWorld.SlicedPepperoni, null, pizza.transform.position + new Vector3(0.05f, 0.05f, 0f), Quaternion.identity));
		pizza.PizzaIngredientsComponent.AddDecorationProduct(service.DecorationProductFactory.CreateProduct(PizzaWorld.Mozzarella, null, pizza.transform.position + new Vector3(0f, 0.05f, 0f), Quaternion.identity));
		Assert.True(EngineLoop.StepUntil(() => pizza.PizzaIngredientsComponent.GroupProductsByID().Count == 2, 600));

		Object.FindObjectOfType<PizzaClock>().OnLeftClick();
		Get<Button>(Object.FindObjectOfType<GUIPizzaSkipDay>(), "acceptButton").onClick.Invoke();
		Assert.True(service.PizzaDayFlow.DuringNextDayCoroutine);
		PizzaDaySummaryView summary = Game.KitchenServices.ObjectContainer.GetObject<PizzaDaySummaryView>();
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 600));
		Assert.Equal("40", Get<TMPro.TextMeshProUGUI>(summary, "EarnedExpTxt").text);
		// The player reads the summary while it fades in, then closes it.
		float shown = Time.time;
		Assert.True(EngineLoop.StepUntil(() => Time.time > shown + 2f, 600));
		summary.GetComponentInChildren<Button>().onClick.Invoke();
		// Enough pizzas are on offer for the custom menu: it opens after the summary, showing each
		// order's dough and sauce, and is finalized.
		Assert.True(GUIKitchen.Me.PizzaCustomMenu.IsActive);
		GUIPizzaCustomMenuRecipeButton napoli = System.Linq.Enumerable.Single(Object.FindObjectsOfType<GUIPizzaCustomMenuRecipeButton>(), button => button.OrderTemplate.OrderID == 1001);
		Assert.NotNull(Get<Image>(napoli, "doughIcon").sprite);
		Assert.NotNull(Get<Image>(napoli, "sauceIcon").sprite);
		// The pepperoni pizza asks for any cheese, and its ingredient's tooltip says so.
		GUIPizzaCustomMenuRecipeButton pepperoni = System.Linq.Enumerable.Single(Object.FindObjectsOfType<GUIPizzaCustomMenuRecipeButton>(), button => button.OrderTemplate.OrderID == 1002);
		Assert.Contains("Any cheese", System.Linq.Enumerable.Select(Get<List<GUITooltipHandlerTextDisplayer>>(pepperoni, "tooltipHandlers"), tooltip => Get<string>(tooltip, "desiredText")));
		Get<Button>(GUIKitchen.Me.PizzaCustomMenu, "finalizeMenuButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !service.PizzaDayFlow.DuringNextDayCoroutine, 1200));

		Assert.Equal(day + 1, service.PizzaTime.CurrentDay);
		Assert.Equal(PizzaDayPhase.PizzaTime, service.PizzaDayFlow.Phase);
		Assert.Equal(0, service.PlayerStats.DailyPrestige);

		// The save is read at once: the save folder is this machine's, shared with other runs.
		CookingSave save = Game.SaveLoadManager.Load(Game.Saves.SavePath + "/[Pizza] quicksave", false);
		PizzaService next = PizzaWorld.Start(false, DayEndKitchen);
		Assert.Equal(day, next.PizzaTime.CurrentDay);
		save.ApplyLoad();

		Assert.Equal(day + 1, next.PizzaTime.CurrentDay);
		Assert.Equal(40, next.PlayerStats.Prestige);
		Assert.Equal(PizzaDayPhase.PizzaTime, next.PizzaDayFlow.Phase);
		PizzaBase loaded = Object.FindObjectOfType<PizzaBase>();
		Assert.Equal(PizzaSize.Medium, loaded.PizzaSize);
		Assert.Equal(PizzaWorld.Napoli, loaded.PizzaDoughStats.RecipeID);
		Assert.Equal(PizzaWorld.Marinara, loaded.PizzaIngredientsComponent.PizzaSauceStats.RecipeID);
		Assert.Equal(new[] { PizzaWorld.SlicedPepperoni, PizzaWorld.Mozzarella }, System.Linq.Enumerable.OrderBy(loaded.PizzaIngredientsComponent.GroupProductsByID().Keys, id => id));
		Assert.Empty(errors.All);
	}
}
