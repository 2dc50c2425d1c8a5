/*
 * Fills a hover panel for either a whole Product or a single ProductPart, optionally merged with
 * other parts. ShowProduct resets the shared blocks and fills header, price and quantities; both
 * Show overloads first call ShowProduct(null) as a reset, then fill the state block, thermal and
 * header tracking, and rebuild spice rows from virtualProductPartStats. Spawned rows live in
 * spawnedSpices and are destroyed by ClearSpices before every rebuild and on Hide. Update clamps
 * the content height, drives the scrollbar, shows input hints, and hides the panel once neither
 * HoveredProduct nor HoveredPart remains. Each show path asks the kitchen hover window to add
 * pipette details while the player holds a Pipette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class GUIHoverProduct : GUIObjectHover
{
	/// <summary>
	/// Kept mutable so that quantities with the same spiceId can be summed in place while several
	/// parts are merged.
	/// </summary>
	public class SpicePart
	{
		public int spiceId;

		public float quantity;
	}

	public GameObject stateBlock;

	public GameObject spiceBlock;

	public GameObject expandArrow;

	public GameObject condenseArrow;

	public GUIHoverProductHeader header;

	public GUIHoverProductThermalState thermal;

	public GUIPriceLabel price;

	public Transform spiceList;

	public Transform spiceGrid;

	public GUIProductIconNameQuantity spiceTemplate;

	public RectTransform spicesContentTransform;

	public LayoutElement contentLayout;

	[SerializeField]
	private Scrollbar spiceScrollbar;

	[SerializeField]
	private CanvasGroup scrollCanvas;

	[SerializeField]
	private Text quantityText;

	[SerializeField]
	private GameObject quantityInShopBlock;

	[SerializeField]
	private Text quantityInShopText;

	/// <summary>
	/// Rows instantiated from spiceTemplate; this component owns them and ClearSpices destroys
	/// them.
	/// </summary>
	private List<GUIProductIconNameQuantity> spawnedSpices = new List<GUIProductIconNameQuantity>();

	/// <summary>
	/// Upper bound for the spice area's preferred height; taller content must be scrolled instead.
	/// </summary>
	[SerializeField]
	private float maxSpiceContentHeight = 191f;

	public ProductPart HoveredPart { get; private set; }

	public Product HoveredProduct { get; private set; }

	public int SpiceCount => spawnedSpices.Count;

	/// <summary>
	/// True only when a current context relation exists and one of its update strategies is named
	/// "PipetteContextStrategy"; false when there is no relation.
	/// </summary>
	public override bool ShouldForceVisible
	{
		get
		{
			if (LanleTix.Singleton<ContextStrategyController>.Me.CurrentContextRelation != null && LanleTix.Singleton<ContextStrategyController>.Me.CurrentContextRelation.UpdateStrategies.Where((ContextStrategies x) => x.Name.Equals("PipetteContextStrategy")).FirstOrDefault() != null)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Passing null only resets the panel: it hides the state, price, shop and spice blocks and
	/// sets HoveredPart and HoveredProduct to null, which both Show overloads rely on.
	/// </summary>
	public void ShowProduct(Product product)
	{
		base.gameObject.SetActive(value: true);
		stateBlock.SetActive(value: false);
		price.gameObject.SetActive(value: false);
		quantityInShopBlock.SetActive(value: false);
		if ((bool)product)
		{
			header.nameLabel.text = "product_" + product.ID;
			thermal.SetTrackedProductPart(null);
			if ((bool)product.group)
			{
				// Price and shop count appear only for template products that are not infinite
				// fluids, while spice and liquid groups show the shop count regardless.
				if (product.Template && !(product is InfiniteFluidProduct))
				{
					price.gameObject.SetActive(value: true);
					quantityInShopBlock.SetActive(value: true);
					price.ShowPrice(product.group);
					quantityInShopText.text = PresentationUtils.GetProductCountString(product, " ");
				}
				header.SetIcon(product.group.icon);
				if (product.group.type.Is(ProductType.Spice) || product.group.type.Is(ProductType.Liquid))
				{
					quantityInShopBlock.SetActive(value: true);
					quantityInShopText.text = PresentationUtils.GetProductCountString(product, " ");
				}
				// Liquids are drawn without the outline contour.
				header.SetContour(!product.group.type.Is(ProductType.Liquid));
			}
			else
			{
				header.SetIcon(null);
			}
			// A whole product carries no tracked heat, so the header is forced into its unheated
			// look.
			header.SetHeat(0f);
			quantityText.text = PresentationUtils.GetProductCountString(product, "\n");
		}
		spiceBlock.SetActive(value: false);
		HoveredPart = null;
		HoveredProduct = product;
		if (Player.Me.ActiveMovable is Pipette pipette)
		{
			GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, LayoutRoot);
		}
	}

	public void Show(ProductPart pp)
	{
		// Reuses ShowProduct as a reset, then overrides the blocks and the hovered fields it
		// cleared.
		ShowProduct(null);
		stateBlock.SetActive(value: true);
		header.nameLabel.text = "product_" + pp.stats.productID;
		thermal.SetTrackedProductPart(pp);
		HoveredPart = pp;
		HoveredProduct = null;
		// The group can be missing; the icon is then hidden and the count string receives a null
		// group.
		ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pp.stats.productID);
		if ((bool)productGroup)
		{
			header.SetIcon(productGroup.icon);
			header.SetContour(!productGroup.type.Is(ProductType.Liquid));
		}
		else
		{
			header.SetIcon(null);
		}
		header.SetTrackedProductPart(pp);
		quantityText.text = PresentationUtils.GetProductCountString(productGroup, pp.GetMass(), "\n");
		ShowSpices(pp);
		if (Player.Me.ActiveMovable is Pipette pipette)
		{
			GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, LayoutRoot);
		}
	}

	/// <summary>
	/// Treats pp and others as one merged portion. The thermal display and the header receive the
	/// full list, and the mass and the spices are summed here.
	/// </summary>
	public void Show(ProductPart pp, List<ProductPart> others)
	{
		ShowProduct(null);
		header.nameLabel.text = "product_" + pp.stats.productID;
		thermal.SetTrackedProductPart(pp, others);
		HoveredPart = pp;
		HoveredProduct = null;
		float totalMass = pp.GetMass();
		// Skips null entries and pp itself; e.g. pp 2 kg with others [pp, X 1 kg, null] gives a
		// total of 3 kg.
		foreach (ProductPart other in others)
		{
			if (other.IsNotNull() && other != pp)
			{
				totalMass += other.GetMass();
			}
		}
		ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pp.stats.productID);
		if ((bool)productGroup)
		{
			header.SetIcon(productGroup.icon);
			header.SetContour(!productGroup.type.Is(ProductType.Liquid));
		}
		else
		{
			header.SetIcon(null);
		}
		header.SetTrackedProductPart(pp, others);
		stateBlock.SetActive(value: true);
		quantityText.text = PresentationUtils.GetProductCountString(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(pp.stats.productID), totalMass, "\n");
		ShowSpices(pp, others);
		if (Player.Me.ActiveMovable is Pipette pipette)
		{
			GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, LayoutRoot);
		}
	}

	/// <summary>
	/// Each virtual stat becomes a row showing its group and quantity; only the list layout is
	/// used, and the grid and the expand/condense arrows stay hidden.
	/// </summary>
	private void ShowSpices(ProductPart pp)
	{
		var list = (from x in pp.virtualProductPartStats
			select new { @group = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(x.productID), quantity = x.quantity }).ToList();
		bool hasSpices = list.Count > 0;
		spiceBlock.SetActive(hasSpices);
		Transform parent = spiceList;
		// Runs before new rows are added, so a repeated show never stacks rows.
		ClearSpices();
		if (hasSpices)
		{
			spiceList.gameObject.SetActive(value: true);
			spiceGrid.gameObject.SetActive(value: false);
			condenseArrow.SetActive(value: false);
			expandArrow.SetActive(value: false);
			for (int i = 0; i < list.Count; i++)
			{
				GUIProductIconNameQuantity gUIProductIconNameQuantity = UnityEngine.Object.Instantiate(spiceTemplate, parent);
				gUIProductIconNameQuantity.SetData(list[i].group, list[i].quantity);
				gUIProductIconNameQuantity.additionalObjects.gameObject.SetActive(value: false);
				spawnedSpices.Add(gUIProductIconNameQuantity);
			}
		}
		// The scroll area is made invisible while freshly spawned rows lay out;
		// ShowGroupAfterFrames is started with a frame count of 2 to restore it.
		scrollCanvas.alpha = 0f;
		StartCoroutine(PresentationUtils.ShowGroupAfterFrames(scrollCanvas, 2));
	}

	/// <summary>
	/// Merges spices by id across pp and every valid other part; e.g. pp {salt 1} with other {salt
	/// 2, pepper 1} yields salt 3 and pepper 1.
	/// </summary>
	private void ShowSpices(ProductPart pp, List<ProductPart> others)
	{
		List<SpicePart> list = (from x in pp.virtualProductPartStats
			select new SpicePart
			{
				spiceId = x.productID,
				quantity = x.quantity
			}).ToList();
		foreach (ProductPart other in others)
		{
			if (!other.IsNotNull() || other == pp)
			{
				continue;
			}
			List<SpicePart> list2 = (from x in other.virtualProductPartStats
				select new SpicePart
				{
					spiceId = x.productID,
					quantity = x.quantity
				}).ToList();
			foreach (SpicePart item in list2)
			{
				// An existing entry for this id gets the quantity added to it; otherwise the
				// part's own SpicePart object joins the list.
				if (list.Any((SpicePart x) => x.spiceId == item.spiceId))
				{
					list.Where((SpicePart x) => x.spiceId == item.spiceId).FirstOrDefault().quantity += item.quantity;
				}
				else
				{
					list.Add(item);
				}
			}
		}
		bool hasSpices = list.Count > 0;
		spiceBlock.SetActive(hasSpices);
		Transform parent = spiceList;
		ClearSpices();
		if (hasSpices)
		{
			spiceList.gameObject.SetActive(value: true);
			spiceGrid.gameObject.SetActive(value: false);
			condenseArrow.SetActive(value: false);
			expandArrow.SetActive(value: false);
			for (int i = 0; i < list.Count; i++)
			{
				GUIProductIconNameQuantity gUIProductIconNameQuantity = UnityEngine.Object.Instantiate(spiceTemplate, parent);
				gUIProductIconNameQuantity.SetData(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(list[i].spiceId), list[i].quantity);
				gUIProductIconNameQuantity.additionalObjects.gameObject.SetActive(value: false);
				spawnedSpices.Add(gUIProductIconNameQuantity);
			}
		}
		scrollCanvas.alpha = 0f;
		StartCoroutine(PresentationUtils.ShowGroupAfterFrames(scrollCanvas, 2));
	}

	/// <summary>
	/// Destroys every spawned row and empties the list, so the count reported by SpiceCount drops
	/// to zero.
	/// </summary>
	private void ClearSpices()
	{
		foreach (GUIProductIconNameQuantity spawnedSpice in spawnedSpices)
		{
			UnityEngine.Object.Destroy(spawnedSpice.gameObject);
		}
		spawnedSpices.Clear();
	}

	protected override void Update()
	{
		base.Update();
		TryDisplayHint();
		// Example: content 250 high with the 191 cap gives 191 and leaves the rest to scrolling;
		// content 120 high keeps 120.
		contentLayout.preferredHeight = Mathf.Clamp(spicesContentTransform.sizeDelta.y, 0f, maxSpiceContentHeight);
		if (spiceScrollbar.isActiveAndEnabled)
		{
			FakeCanvasPointer.ControlVerticalScroll(spiceScrollbar, 1f);
		}
		// The panel closes itself once nothing is hovered any more.
		if (HoveredProduct.IsNull() && HoveredPart.IsNull())
		{
			Hide();
		}
	}

	/// <summary>
	/// InfiniteProduct is tested first and gets the pickup hint; any other Product shows the pickup
	/// hint in sandbox mode and the buy hint otherwise.
	/// </summary>
	protected virtual void TryDisplayHint()
	{
		if (Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteProduct)
		{
			Game.Input.LeftClick.ShowUIHint("tut_pickup");
		}
		else if (Game.KitchenServices.KitchenInput.CurrentHovered is Product)
		{
			Game.Input.LeftClick.ShowUIHint(LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) ? "tut_pickup" : "tut_buyprod");
		}
	}

	public override void Hide()
	{
		// The IsShown guard keeps tracking from being cleared and rows from being destroyed when
		// the panel is already hidden.
		if (IsShown)
		{
			base.Hide();
			header.SetTrackedProductPart(null);
			thermal.SetTrackedProductPart(null);
			ClearSpices();
		}
	}
}
