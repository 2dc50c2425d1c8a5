using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class CareerHoverTests
{
	private static T Part<T>(string name, Transform parent) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The kitchen GUI's hover window with its product panel, as the kitchen scene holds it.
	private static GUIHoverProduct HoverWindow()
	{
		var window = new GameObject("HoverWindow", typeof(RectTransform));
		window.SetActive(false);
		window.transform.SetParent(GUIKitchen.Me.transform);
		var panel = new GameObject("ProductHover", typeof(RectTransform));
		panel.SetActive(false);
		panel.transform.SetParent(window.transform);
		GUIHoverProduct product = panel.AddComponent<GUIHoverProduct>();
		CareerScene.Set(product, "layoutRoot", panel.GetComponent<RectTransform>());
		var header = Part<GUIHoverProductHeader>("Header", panel.transform);
		header.nameLabel = Part<AutoLocalizedTextMeshProUGUI>("Name", header.transform);
		header.productIcon = Part<Image>("Icon", header.transform);
		header.separator = Part<Image>("Separator", header.transform);
		header.nameBackground = Part<Image>("NameBackground", header.transform);
		header.backgroundRim = Part<Image>("Rim", header.transform);
		header.burntBackground = Part<Image>("Burnt", header.transform);
		CareerScene.Set(header, "greenBar", Part<Image>("Green", header.transform));
		CareerScene.Set(header, "redBar", Part<Image>("Red", header.transform));
		product.header = header;
		product.thermal = Part<GUIHoverProductThermalState>("Thermal", panel.transform);
		product.thermal.productTemperatureImage = Part<Image>("Temperature", product.thermal.transform);
		product.contentLayout = Part<LayoutElement>("Content", panel.transform);
		product.spicesContentTransform = Part<RectTransform>("SpicesContent", panel.transform);
		CareerScene.Set(product, "spiceScrollbar", Part<Scrollbar>("SpiceScroll", panel.transform));
		product.price = Part<GUIPriceLabel>("Price", panel.transform);
		CareerScene.Set(product.price, "costLabel", Part<Text>("Cost", product.price.transform));
		CareerScene.Set(product.price, "moneyIcon", Part<Image>("Money", product.price.transform));
		product.stateBlock = new GameObject("State");
		product.spiceBlock = new GameObject("Spices");
		CareerScene.Set(product, "quantityText", Part<Text>("Quantity", panel.transform));
		CareerScene.Set(product, "quantityInShopBlock", new GameObject("InShop"));
		CareerScene.Set(product, "quantityInShopText", Part<Text>("InShopQuantity", panel.transform));
		GUIHoverWindow hover = window.AddComponent<GUIHoverWindow>();
		CareerScene.Set(hover, "productWindow", product);
		CareerScene.Set(hover, "canvasGroup", window.AddComponent<CanvasGroup>());
		GUIKitchen.Me.hoverWindow = hover;
		GUIKitchen.Me.photoMode = Part<GUIPhotoModeBase>("PhotoMode", GUIKitchen.Me.transform);
		window.SetActive(true);
		EngineLoop.Step(1);
		return product;
	}

	[Fact]
	public void AHoveredProductShowsItsNameAndItsShippedPrice()
	{
		CareerScene.Play();
		GUIHoverProduct panel = HoverWindow();
		Product chicken = ProductsManager.Me.ProductsInScene.First(p => p.ID == 3);

		chicken.OnHover(true, false);
		EngineLoop.Step(2);

		Assert.True(panel.gameObject.activeSelf);
		Assert.Same(chicken, panel.HoveredProduct);
		Assert.Equal("product_3", panel.header.nameLabel.TextLocID);
		Assert.Equal(Localization.Get("product_3"), panel.header.nameLabel.text);
		Assert.Equal(6f, panel.price.DisplayedPrice);
		Assert.Equal("6", panel.GetComponentsInChildren<Text>(true).First(t => t.name == "Cost").text);
	}

	[Fact]
	public void AShippedProductAimedAtAndClickedIsTakenInHand()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Product tomato = ProductsManager.Me.ProductsInScene.First(p => p.ID == 1);

		PlayerInput.AimAt(tomato);
		Assert.Same(tomato, Game.KitchenServices.KitchenInput.CurrentHovered);
		PlayerInput.Click();

		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart part && part.ID == 1 && !part.IsMoving, 300));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AProductInHandIsPutIntoAShippedPanAimedAtAndClicked()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Container pan = Game.KitchenServices.ObjectsFactory.CreateContainer(101, new Vector3(0f, 0f, 3f), Vector3.one, Quaternion.identity);
		PlayerInput.ClickOn(ProductsManager.Me.ProductsInScene.First(p => p.ID == 3));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart part && !part.IsMoving, 300));
		var chicken = (ProductPart)Player.Me.ActiveMovable;

		PlayerInput.ClickOn(pan);

		Assert.True(EngineLoop.StepUntil(() => pan.Parts.Contains(chicken) && !chicken.IsMoving, 300));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}

	// The player throws what is in hand (G); the kitchen takes keys again the frame after a move.
	internal static void Throw()
	{
		EngineLoop.Step(2);
		Input.SetKey(KeyCode.G, true);
		EngineLoop.Step(5);
		Input.SetKey(KeyCode.G, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null, 300));
	}

	// Aimed at, the object is hovered; clicked, it is taken in hand; then the player throws it to free the hand.
	internal static void HoverTakeAndThrow(Component thing)
	{
		var movable = (IMovable)thing;
		PlayerInput.AimAt(thing);
		Assert.Same(thing, Game.KitchenServices.KitchenInput.CurrentHovered);
		PlayerInput.Click();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == movable && !movable.IsMoving, 300), thing.name);
		Throw();
	}

	[Fact]
	public void AShippedPartPanAndKnifeLyingInReachAreHoveredAndTakenInHandThroughTheRay()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(1f, 0f, 2f));
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(-1f, 0f, 2f));
		Tool knife = Game.KitchenServices.ObjectsFactory.CreateTool(201, new Vector3(0f, 0f, -1.5f), Quaternion.identity, Vector3.one);

		foreach (Component thing in new Component[] { tomato, pan, knife })
		{
			HoverTakeAndThrow(thing);
		}
		Assert.Empty(errors.All);
	}
}
