/*
 * Shows a hover window that lists a container's contents as rows. When stacked there is one row
 * per product ID; when unstacked there is one row per physical part; custom virtual products get
 * rows of their own. Show and RefreshView first mark every pooled row free. They then rebuild the
 * rows through PrepareProductsToShow, which groups amounts with GetIngredientsAndCounts and fills
 * each row with PrepareRow. The window is sized at end of frame in UpdateWindowSize. The static
 * ShowStacked flag is flipped by input in Update and refreshes the last displayed container hover.
 * Update also hides the window when ShouldHideHover says so, unless ShouldForceVisible holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace CS.GUI {
	/// <summary>
	/// GUI element which represent a Product aligned by (Gameplay - Product) system.
	/// </summary>
	public class GUIHoverInfoContainer : GUIObjectHover {
		/// <summary>
		/// Amount of rows visible at the same time.
		/// </summary>
		[Header("Window size")]
		[Range(1, 10)]
		public int MaxViewportSize;

		/// <summary>
		/// Width of the entire window (calculated).
		/// </summary>
		[SerializeField, ReadOnly]
		private float WindowWidth;

		/// <summary>
		/// Height of the viewport (calculated).
		/// </summary>
		[SerializeField, ReadOnly]
		private float ContentHeight;

		/// <summary>
		/// Width of the "Amount" part of each row (calculated).
		/// </summary>
		[SerializeField, ReadOnly]
		private float ProductBarWidth;

		/// <summary>
		/// Pairs a product ID with a virtual quantity copied from
		/// container.virtualProductPartStats. GetIngredientsAndCounts adds that quantity into the
		/// first mass entry for the ID.
		/// </summary>
		public class ProductQuantityPair {
			public int productID;
			public float quantity;

			public ProductQuantityPair(int productId, float quantity) {
				this.productID = productId;
				this.quantity = quantity;
			}
		}

		/// <summary>
		/// In stacked mode there is one entry per product ID, with part left null and mass summed.
		/// In unstacked mode there is one entry per physical part with that part's own mass.
		/// </summary>
		public class ProductPartMassPair {
			public ProductPart part;
			public float mass;
		}

		/// <summary>
		/// Prefab which replicates while expanding and when the product is not already available in the Window.
		/// </summary>
		[Header("Window data - products")]
		[SerializeField]
		private GUIHoverWindowElement productPrefab;

		/// <summary>
		/// Product GUI elements currently available for re-use.
		/// </summary>
		[SerializeField]
		protected List<GUIHoverWindowElement> spawnedProducts;

		#region Window management

		[Header("Window management")]
		[SerializeField]
		private RectTransform windowTransform;

		[SerializeField]
		private RectTransform headerTransform;

		[SerializeField]
		private RectTransform headerContent;

		[SerializeField]
		private Scrollbar contentScrollbar;

		[SerializeField]
		protected RectTransform scrollRectTransform;

		[SerializeField]
		protected RectTransform contentTransform;

		[SerializeField]
		private VerticalLayoutGroup contentLayoutGroup;

		[SerializeField]
		private CanvasGroup myCanvas;

		[SerializeField]
		private GameObject arrowDown;

		[SerializeField]
		private GameObject arrowUp;

		/// <summary>
		/// Height of one Product element, based on the prefab.
		/// </summary>
		private float ProductHeight {
			get {
				// With no rows in use the height is 0, so ViewportHeight reduces to spacing and
				// padding alone.
				if(visibleProducts.Count == 0) {
					return 0.0f;
				}

				// Reads the first visible row's height and treats every row as that tall.
				return (visibleProducts.First().transform as RectTransform).sizeDelta.y;
			}
		}

		/// <summary>
		/// Height of the viewport, based on MaxViewportSize.
		/// </summary>
		private float ViewportHeight {
			get {
				// Example: MaxViewportSize 5, rows 40 tall, spacing 4 and padding 10 top and
				// bottom give 5*40 + 4*4 + 20 = 236.
				return MaxViewportSize * ProductHeight + (MaxViewportSize - 1) * contentLayoutGroup.spacing + contentLayoutGroup.padding.top + contentLayoutGroup.padding.bottom;
			}
		}

		/// <summary>
		/// How many rows to display (containing a Product and optional parts).
		/// </summary>
		public int RowCount {
			// Counts rows in use, which in unstacked mode can exceed the number of product types.
			get { return visibleProducts.Count; }
		}

		/// <summary>
		/// How many products were visible last time UpdateView was invoked.
		/// </summary>
		public int LastDisplayedProductsCountUnstacked { get; private set; }

		private List<GUIHoverWindowElement> visibleProducts {
			// Builds a new filtered list on every access, so each read in UpdateWindowSize or Show
			// filters the pool again.
			get { return spawnedProducts.Where(x => !x.IsFree).ToList(); }
		}

		#endregion

		#region Content info management

		/// <summary>
		/// Container of which contents are displayed in the hover window.
		/// </summary>
		[Header("Content info management")]
		[ReadOnly]
		public Container HoveredContainer;

		[SerializeField]
		private Text headerText;

		[SerializeField]
		private Image headerIcon;

		/// <summary>
		/// Gets the next row element - if non exists, creates a new one. 
		/// </summary>
		private GUIHoverWindowElement FreeRow {
			get {
				// Reuses the first free pooled row. A new row is instantiated only when none is
				// free, and it joins the pool for later shows.
				GUIHoverWindowElement found = spawnedProducts.FirstOrDefault(x => x.IsFree);
				
				if(found) {
					return found;
				}

				found = Instantiate(productPrefab);
				spawnedProducts.Add(found);
				// Passing false keeps the prefab's local layout values when it is parented under
				// the content.
				found.transform.SetParent(contentTransform, false);

				return found;
			}
		}

		#endregion
		
		
		public override bool ShouldForceVisible {
			get {
				// Stays visible while the current context relation has an update strategy named
				// exactly "PipetteContextStrategy" or "PipetteSkewerStrategy"; TryStartHiding then
				// returns without hiding.
				if(ContextStrategyController.Me.CurrentContextRelation != null
					&& ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies.Where(x => x.Name.Equals("PipetteContextStrategy") || x.Name.Equals("PipetteSkewerStrategy")).FirstOrDefault() != null) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Static, so the stacked or unstacked choice is shared by all instances and persists
		/// between hovers.
		/// </summary>
		private static bool showStacked = true;

		/// <summary>
		/// Whether ingredients and spices should be displayed stacked (a single row containing Product and total amount) or unstacked (adding each part in its own row).
		/// </summary>
		public static bool ShowStacked {
			get { return showStacked; }
			private set {
				// Setting the same value returns early, so no refresh happens.
				if(showStacked == value) {
					return;
				}

				showStacked = value;
				// Refreshes whatever container hover the kitchen hover window last displayed, not
				// necessarily this instance.
				GUIKitchen.Me.hoverWindow.LastDisplayedContainerHover.RefreshView();
			}
		}

		private RectTransform myRect;

		private float _prevDPadValue;

		private Coroutine showRoutine;

		private void Start() {
			myRect = GetComponent<RectTransform>();
		}

		protected override void Update() {
			base.Update();

			// The fake pointer drives scrolling only while the scrollbar is active.
			if(this.contentScrollbar.isActiveAndEnabled) {
				FakeCanvasPointer.ControlVerticalScroll(this.contentScrollbar, 1f, false, true);
			}

			// The stacking toggle is read only when the hovered container holds at least one
			// movable.
			if(HoveredContainer != null && HoveredContainer.MovablesRecursive.Count > 0) {
				// Flipping ShowStacked makes its setter rebuild the rows through RefreshView.
				HandleHoverContentInput(() => ShowStacked = !ShowStacked);
			}

			if(this.ShouldHideHover()) {
				this.TryStartHiding();
			}
		}

		/// <summary>
		/// Stand containers never hide. An empty hover hides while clicks are locked. A shown
		/// container hides once the pointer is over something that is neither a container nor a
		/// skewer.
		/// </summary>
		private bool ShouldHideHover() {
			Clickable hoveringClickable = Game.KitchenServices.KitchenInput.hoveredClickable;
			if(this.HoveredContainer is StandContainer) {
				return false;
			}

			if(this.HoveredContainer == null && Game.KitchenServices.KitchenInput.ClickLocked) {
				return true;
			}

			//this fixes a problem with H&S were hovering on disabled transparent container lock the hover to this window.
			if(this.HoveredContainer != null && !(hoveringClickable is Container) && !(hoveringClickable is Skewer)) {
				return true;
			}

			return false;
		}

		private void UpdateWindowSize() {
			WindowWidth = 0.0f;
			ProductBarWidth = 0.0f;
			foreach(var row in visibleProducts) {
				// The widest row bar sets ProductBarWidth, and the window is that bar plus 100 for
				// the rest of the row.
				ProductBarWidth = Mathf.Max(ProductBarWidth, row.BarWidth);
				WindowWidth = Mathf.Max(WindowWidth, ProductBarWidth + 100.0f);
			}

			// deltaX is the non-bar part of the row: 100 when any row exists, 0 otherwise. If the
			// header is wider, the window widens to it and the bars grow to fill it. Example: bar
			// 150, window 250, header 300 gives window 300 and bar 200.
			float deltaX = WindowWidth - ProductBarWidth;
			WindowWidth = Mathf.Max(WindowWidth, headerContent.sizeDelta.x);
			ProductBarWidth = Mathf.Max(ProductBarWidth, WindowWidth - deltaX);

			headerTransform.sizeDelta = new Vector2(WindowWidth, headerTransform.sizeDelta.y);
			windowTransform.sizeDelta = new Vector2(WindowWidth, windowTransform.sizeDelta.y);

			ContentHeight = 0.0f;
			// With fewer rows than MaxViewportSize the viewport takes the content's own height;
			// otherwise it is capped at ViewportHeight and the rest scrolls.
			ContentHeight = visibleProducts.Count < MaxViewportSize ? contentTransform.sizeDelta.y : ViewportHeight;
			scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, ContentHeight);
			contentScrollbar.value = 1.0f;

			foreach(var visibleRow in visibleProducts) {
				// Every row gets the same bar width, so the amounts line up in one column.
				visibleRow.SetContentWidth(ProductBarWidth);
			}
		}

		private void UpdateContainerInfo(Container container) {
			(headerText as AutoLocalizedText).text = "container_" + container.id;
			
			Sprite icon, _;
			// Only the first icon is used; the second output is discarded.
			PresentationUtils.GetIcon(container, out icon, out _);
			
			headerIcon.sprite = icon;
		}

		/// <summary>
		/// All rows.
		/// </summary>
		/// <param name="container">Container being displayed.</param>
		public void Show(Container container, bool useContentSize) {
			// Steps run in order: activate, record the container, free the rows, fill the header,
			// build the rows, set the arrows, then call the OnShow hook. The down arrow shows when
			// stacked, the up arrow when unstacked, and neither when there are no rows.
			gameObject.SetActive(true);
			HoveredContainer = container;
			ClearWindow();
			UpdateContainerInfo(container);
			PrepareProductsToShow(container, useContentSize);
			arrowDown.SetActive(showStacked && visibleProducts.Count > 0);
			arrowUp.SetActive(!showStacked && visibleProducts.Count > 0);
			OnShow();
			// Sizing waits for end of frame so the rows' layout sizes are known. The canvas alpha
			// only becomes 1 there, so the window appears already sized. The handle is kept so
			// Hide can cancel it.
			showRoutine = Game.Coroutines.StartWaitForEndOfFrame(() => {
				UpdateWindowSize();
				myCanvas.alpha = 1;
				showRoutine = null;
				myRect.anchoredPosition = new Vector2(0, myRect.anchoredPosition.y);

				// If the player holds a pipette, the hover window also shows it additively,
				// anchored to this transform.
				var pipette = Player.Me.ActiveMovable as Pipette;
				if(!ReferenceEquals(pipette, null)) {
					GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, this.transform);
				}
			});
		}

		protected virtual void OnShow() {}

		private void TryStartHiding() {
			if(this.ShouldForceVisible) {
				return;
			}
			GUIKitchen.Me.hoverWindow.Hide(HoveredContainer);
		}


		/// <summary>
		/// Acts only while shown. Besides freeing rows and clearing alpha, it stops a pending
		/// sizing routine so that routine cannot make the window visible again after hiding.
		/// </summary>
		public override void Hide() {
			if(IsShown) {
				base.Hide();
				HoveredContainer = null;
				ClearWindow();
				myCanvas.alpha = 0.0f;

				if(showRoutine != null) {
					Game.Coroutines.StopCoroutine(showRoutine);
					showRoutine = null;
				}

			}
		}

		/// <summary>
		/// Updates visuals, expanding the window as necessary to fit the new amount of rows.
		/// </summary>
		public void RefreshView() {
			// Rebuilds the rows for the same container with useContentSize false, so PrepareRow
			// applies the previous ProductBarWidth at once. This end-of-frame callback is not
			// stored in showRoutine, so Hide does not cancel it.
			ClearWindow();
			PrepareProductsToShow(HoveredContainer, false);
			arrowDown.SetActive(showStacked && visibleProducts.Count > 0);
			arrowUp.SetActive(!showStacked && visibleProducts.Count > 0);

			Game.Coroutines.StartWaitForEndOfFrame(() => {
				ContentHeight = visibleProducts.Count < MaxViewportSize ? contentTransform.sizeDelta.y : ViewportHeight;
				scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, ContentHeight);
				contentScrollbar.value = 1.0f;
				UpdateWindowSize();
			});

		}

		private void ClearWindow(bool useContentSize = true) {
			foreach(var element in this.spawnedProducts) {
				// Rows are only flagged free, not destroyed, so they stay in the pool for reuse.
				element.IsFree = true;
				element.AutoUpdateSize = useContentSize;
			}
		}

		private void PrepareProductsToShow(Container container, bool useContentSize) {
			List<ProductPart> partsList = null;
			List<ProductQuantityPair> virtualsList = null;
			List<ProductPartStats> customVirtualProducts = null;
			var parts = GetIngredientsAndCounts(container, out partsList, out virtualsList, out customVirtualProducts);
			// This count covers every gathered part plus every virtual entry, whatever the current
			// stacking mode.
			LastDisplayedProductsCountUnstacked = partsList.Count + virtualsList.Count;

			// for every type of tracked product
			foreach(var productPart in parts) {
				int productID = productPart.Key;
				ProductGroup productGroup;

				// For the mixture ID, the mixture group is used only when the first virtual stats
				// entry has more than one taken flavour. Otherwise the group comes from the
				// container's fluid state.
				if(productID == Constants.Me.fluidInfos.MixtureID) {
					if(container.virtualProductPartStats[0].takenFlavours.Count > 1) {
						productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);
					}
					else {
						productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(container.GetContainerFluidState());
					}
				}
				else {
					productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);
				}

				// The mixture always gets a single row, carrying its summed mass and its matching
				// virtual stats, in either stacking mode.
				if(productID == Constants.Me.fluidInfos.MixtureID) {
					ProductPartStats mixture = container.virtualProductPartStats.Where(x => x.productID == productID).FirstOrDefault();
					this.PrepareRow(productGroup, productPart.Value[0].mass, null, mixture, useContentSize);
				}
				else if(ShowStacked) {
					// Stacked: one row with the summed mass, carrying every gathered part of that
					// ID, including parts without a physics controller that added no mass.
					this.PrepareRow(productGroup, productPart.Value[0].mass, partsList.Where(x => x.stats.productID.Equals(productID)).ToList(), null, useContentSize);
				}
				else {
					// Unstacked: one row for each mass entry of the product.
					foreach(ProductPartMassPair part in productPart.Value) {
						this.PrepareRow(productGroup, part.mass, new List<ProductPart>() { part.part }, null, useContentSize);
					}
				}
			}

			foreach(ProductPartStats stats in customVirtualProducts) {
				ProductGroup productGroup = Game.Configurations.Common.Products.GetProductByID(stats.productID);
				// Custom virtual quantities are divided by 1000 for display, so 250 shows as 0.25.
				// Their group comes from the configuration lookup rather than ProductsManager.
				this.PrepareRow(productGroup, stats.quantity / 1000f, null, stats, useContentSize);
			}
		}


		/// <param name="productGroup">Product type.</param>
		/// <param name="quantity">Final amount to display. This value will <b>not</b> count in potential adjustments.</param>
		/// <param name="parts">ONLY for ingredients. Actual parts which the quantity is a sum of.</param>
		private void PrepareRow(ProductGroup productGroup, float quantity, List<ProductPart> parts, ProductPartStats mixture = null, bool useContentSize = true) {
			// The row is marked used before it is filled, so the next FreeRow call does not hand
			// it out again.
			GUIHoverWindowElement row = this.FreeRow;
			row.IsFree = false;
			row.Count = quantity;
			row.ProductParts = parts;
			if(mixture != null) {
				row.Mixture = mixture;
			}
			row.Fill(productGroup);
			// Without content sizing the row takes the current ProductBarWidth right away;
			// otherwise the row sizes itself.
			if(!useContentSize) {
				row.SetContentWidth(ProductBarWidth);
			}
			else {
				row.AutoUpdateSize = true;
			}
		}

		public Dictionary<int, List<ProductPartMassPair>> GetIngredientsAndCounts(Container container, out List<ProductPart> productParts, out List<ProductQuantityPair> virtuals, out List<ProductPartStats> customVirtualProducts) {
			// Collects every ProductPart among the container's movables, searched recursively.
			productParts = container.MovablesRecursive.Where(x => x is ProductPart).Select(x => x as ProductPart).Where(x => x != null).ToList();

			virtuals = container.virtualProductPartStats.Select(x => new ProductQuantityPair(x.productID, x.quantity)).ToList();
			customVirtualProducts = new List<ProductPartStats>();
			// The container fills this list. These products are shown separately by
			// PrepareProductsToShow and never enter the dictionary.
			container.GetCustomVirtualProducts(customVirtualProducts);

			Dictionary<int, List<ProductPartMassPair>> petsAndCounts = new Dictionary<int, List<ProductPartMassPair>>();
			foreach(ProductPart part in productParts) {
				// Only parts with a physics controller add mass or entries; the others still stay
				// in productParts.
				if(part.PhysicsController) {
					int productId = part.stats.productID;
					if(!petsAndCounts.ContainsKey(productId)) {
						petsAndCounts[productId] = new List<ProductPartMassPair>();

						// Stacked: the first time an ID is seen, one accumulator entry is added
						// with a null part.
						if(showStacked) {
							petsAndCounts[productId].Add(new ProductPartMassPair());
						}
					}

					if(showStacked) {
						// Example: parts weighing 0.3 and 0.2 give entry [0] a mass of 0.5.
						petsAndCounts[productId][0].mass += part.GetMass();
					}
					else {
						petsAndCounts[productId].Add(new ProductPartMassPair { part = part, mass = part.GetMass() });
					}
				}
			}

			foreach(ProductQuantityPair virtualPair in virtuals) {
				if(!petsAndCounts.ContainsKey(virtualPair.productID)) {
					// A product known only from virtual quantities gets a single entry in either
					// mode.
					petsAndCounts[virtualPair.productID] = new List<ProductPartMassPair> { new ProductPartMassPair() };
				}

				// Virtual quantity always goes into entry [0]. In unstacked mode that is the first
				// physical part's entry when one exists.
				petsAndCounts[virtualPair.productID][0].mass += virtualPair.quantity;
			}

			return petsAndCounts;
		}
	}
}
