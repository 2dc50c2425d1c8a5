/*
 * Shows a hover window listing what a hovered container holds, and tracks which loose product or
 * fluid a measuring cup held by the player would take from it. Show stores the container, frees
 * every row in the pool, fills the header, builds rows through PrepareProductsToShow and
 * GetIngredientsAndCounts, then switches the background, the shadow and the cake info. Update runs
 * every frame. It scrolls, hides the window once the pointer leaves a container or skewer unless a
 * pipette strategy forces it visible, toggles the stacked view outside the baking state, and keeps
 * SelectedLooseProductId valid, cycling it on a button press. Rows live in spawnedProducts and are
 * reused: this class only marks them free and never removes them from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// Used for hovering over containers
    /// </summary>
	public class ContainerHover : GUIObjectHover
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI headerText;

        [SerializeField]
        private Image headerIcon;

        [SerializeField]
        private GUIHoverWindowElement productPrefab;

        [SerializeField]
        private RectTransform contentTransform;

        [SerializeField]
        private Scrollbar scrollbar;

        [SerializeField]
        private float scrollSpeed = 10f;

        [SerializeField]
        private ContainerHoverCakeInfo cakeInfo;


        ///Stacked: Each prduct appears only once, with the summed quantity 
        ///Unstacked: Each physical part appears

        [SerializeField]
        private Image headerShadow;

        [SerializeField]
        private Image contentBackground;

        /// <summary>
        /// currently selected loose product id by measuring cup - if any
        /// </summary>
        public int SelectedLooseProductId { get; private set; } = -1;

        /// <summary>
        /// Returns the first pooled row marked free, or instantiates a new one under
        /// contentTransform and adds it to the pool. The caller must set IsFree to false at once,
        /// or the next access returns the same row.
        /// </summary>
        private GUIHoverWindowElement FreeRow
        {
            get
            {
                var hoverRow = spawnedProducts.Find(x => x.IsFree);
                if (hoverRow != null)
                    return hoverRow;

                hoverRow = Instantiate(productPrefab, contentTransform);
                spawnedProducts.Add(hoverRow);
                return hoverRow;
            }
        }

        /// <summary>
        /// Rows currently in use. A new list is built on every call, so Show counts it twice.
        /// </summary>
        private List<GUIHoverWindowElement> VisibleProducts => spawnedProducts.Where(x => !x.IsFree).ToList();

        private List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();

        /// <summary>
        /// Set only by Show. Update reads it only after ShouldHideHover returns false, which here
        /// implies the field is not null.
        /// </summary>
        private Container HoveredContainer;

        private bool showStacked = true;
        /// <summary>
        /// The setter rebuilds the rows only when the value actually changes. True gives one row
        /// per product id with summed mass; false gives one row per physical part.
        /// </summary>
        private bool ShowStacked
        {
            get => showStacked;
            set
            {
                if (showStacked != value)
                {
                    showStacked = value;
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// True when the current context relation has an update strategy named
        /// PipetteContextStrategy or PipetteSkewerStrategy. TryStartHiding then keeps the window
        /// open even though the pointer has left the container.
        /// </summary>
        public override bool ShouldForceVisible
        {
            get
            {
                if (ContextStrategyController.Me.CurrentContextRelation != null)
                    if (ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies.Where(x =>
                            x.Name.Equals("PipetteContextStrategy") ||
                            x.Name.Equals("PipetteSkewerStrategy")).FirstOrDefault() != null)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Cleared at the start of every Update and set again only while a measuring cup is held
        /// over a container that stays shown.
        /// </summary>
        public bool ShowSelectedLooseProductId { get; private set; }

        protected override void Update()
        {
            base.Update();

            if (scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

            // Reset before the branches so the flag drops to false on any frame where the hover
            // hides or no measuring cup is active.
            ShowSelectedLooseProductId = false;
            if (ShouldHideHover())
            {
                TryStartHiding();
            }
            else
            {
                // Containers with movables use the full selection logic below. An empty container
                // can only offer its fluid, which the else branch handles.
                if (HoveredContainer.MovablesRecursive.Count > 0)
                {
                    // The lambda flips ShowStacked, and its setter rebuilds the rows. The toggle
                    // is skipped entirely while the baking flag is set.
                    if (!GameManager.Me.GameState.HasFlag(GameState.Baking))
                        HandleHoverContentInput(() => { ShowStacked = !ShowStacked; });

                    if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is MeasuringCup)
                    {
                        ShowSelectedLooseProductId = true;
                        // With nothing selected, the fluid state wins over loose products.
                        // Otherwise the first part of type LooseProduct is chosen, and if there is
                        // none the selection stays -1.
                        if (SelectedLooseProductId == -1)
                        {
                            //select a fluid or first loose product in container
                            if (HoveredContainer.IsAnyFluid)
                                SelectedLooseProductId = HoveredContainer.GetContainerFluidState();
                            else
                            {
                                var part = HoveredContainer.parts.FirstOrDefault(p => p.stats.type == ProductType.LooseProduct);
                                if (part != null)
                                    SelectedLooseProductId = part.stats.productID;
                            }
                        }
                        else
                        {
                            //product got removed from container - select a different product or -1
                            if (!HoveredContainer.parts.Any(p => p.stats.productID == SelectedLooseProductId)
                                && HoveredContainer.GetContainerFluidState() != SelectedLooseProductId)
                                SelectedLooseProductId = -1;
                        }

                        // Cycles the selection on a button press. The order is every loose product
                        // in container order, then the fluid, then back to the first loose
                        // product.
                        if (Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_measuringCup_changeProduct"))
                        {
                            // Keeps only the first part of each product id, in container order.
                            // For example, parts with ids 4, 4, 7, 9 give the list 4, 7, 9.
                            List<ProductPart> products = new List<ProductPart>();
                            foreach (ProductPart p in HoveredContainer.Parts)
                                if (!products.Any(pp => pp.stats.productID == p.stats.productID)) products.Add(p);

                            //try to find currently selected product in container
                            var indexCurrent = products.FindIndex(p => p.stats.productID == SelectedLooseProductId);

                            //search next product in container parts, following current product index
                            var indexNext = products.FindIndex(indexCurrent + 1,
                                p => p.stats.type == ProductType.LooseProduct && p.stats.productID != SelectedLooseProductId);
                            // Trace with loose ids 4, 7, 9. If 7 is selected, indexCurrent is 1,
                            // the search starts at 2 and picks 9. If 9 is selected, the search
                            // from 3 finds nothing, so the fluid is chosen if there is one;
                            // otherwise the search wraps and picks 4. If the fluid is selected,
                            // indexCurrent is -1, so the search starts at 0 and picks 4.
                            bool foundFluid = false;

                            //none found: can be fluid
                            if (indexNext == -1)
                            {
                                // The fluid is reached only after the last loose product, which
                                // places it at the end of the cycle.
                                if (HoveredContainer.IsAnyFluid)
                                {
                                    SelectedLooseProductId = HoveredContainer.GetContainerFluidState();
                                    foundFluid = true;
                                }
                                else
                                {
                                    //no fluid: take first product in container parts
                                    indexNext = products.FindIndex(p => p.stats.type == ProductType.LooseProduct
                                                                        && p.stats.productID != SelectedLooseProductId);
                                }
                            }

                            // The index is applied only when no fluid was chosen. An index of -1
                            // here means there is no other loose product, so the selection is
                            // cleared.
                            if (!foundFluid)
                            {
                                if (indexNext != -1)
                                    SelectedLooseProductId = products[indexNext].stats.productID;
                                else
                                    SelectedLooseProductId = -1;
                            }
                        }
                    }
                }
                else
                {
                    //container empty
                    if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is MeasuringCup)
                    {
                        // An empty container can only offer its fluid. The selection is cleared
                        // once no fluid remains.
                        ShowSelectedLooseProductId = true;
                        if (SelectedLooseProductId == -1)
                        {
                            if (HoveredContainer.IsAnyFluid)
                            {
                                SelectedLooseProductId = HoveredContainer.GetContainerFluidState();
                            }
                        }
                        else
                        {
                            //fluid got removed
                            if (!HoveredContainer.IsAnyFluid)
                                SelectedLooseProductId = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the window open while ShouldForceVisible holds. Otherwise it asks the kitchen
        /// hover window to hide for this container.
        /// </summary>
        private void TryStartHiding()
        {
            if (ShouldForceVisible)
                return;

            CS.GUI.GUIKitchen.Me.hoverWindow.Hide(HoveredContainer);
        }

        /// <summary>
        /// A StandContainer never hides through this check. Otherwise the window hides when there
        /// is no container, or when the hovered clickable is neither a Container nor a Skewer;
        /// &amp;&amp; binds tighter than || here.
        /// </summary>
        protected virtual bool ShouldHideHover()
        {
            Clickable hoveredClickable = Game.KitchenServices.KitchenInput.hoveredClickable;
            if (HoveredContainer is StandContainer)
                return false;
            return HoveredContainer == null || !(hoveredClickable is Container) && !(hoveredClickable is Skewer);
        }

        private void UpdateContainerInfo(Container container)
        {
            // The header text is built from the container id with the prefix container_.
            headerText.text = "container_" + container.id;

            Sprite icon;
            Sprite overlay;
            PresentationUtils.GetIcon(container, out icon, out overlay);
            headerIcon.sprite = icon;
        }

        /// <summary>
        /// Shows cake info only for a ContainerBakingForm whose first dough slot holds a cake with
        /// baking parameters; anything else hides it. Time and temperature come from DoughSlots[0],
        /// and the portion count comes from DoughSlot.
        /// </summary>
        private void HandleBakingForm(Container container)
        {
            if (!(container is ContainerBakingForm))
            {
                cakeInfo.Hide();
                return;
            }

            var castedForm = (ContainerBakingForm)container;
            if (castedForm?.DoughSlots[0]?.CurrentCake?.BakingParameters != null)
            {
                var bp = castedForm.DoughSlots[0].CurrentCake.BakingParameters;
                cakeInfo.Show(bp.PreferredSecondsTime, bp.PreferredCelsiusTemperature,
                    castedForm.DoughSlot.CurrentCake.CurrentRoundedPortionCount);
                return;
            }

            cakeInfo.Hide();
        }

        /// <summary>
        /// ClearWindow must run before PrepareProductsToShow so that old rows are freed before
        /// being refilled. VisibleProducts is counted after the rows are built: the background
        /// shows when rows exist, the shadow when none do.
        /// </summary>
        public void Show(Container container)
        {
            gameObject.SetActive(true);
            HoveredContainer = container;
            ClearWindow();
            UpdateContainerInfo(container);
            PrepareProductsToShow(container);
            contentBackground.gameObject.SetActive(VisibleProducts.Count > 0);
            headerShadow.gameObject.SetActive(VisibleProducts.Count == 0);
            HandleBakingForm(container);

            //check if looseId is still valid
            if (SelectedLooseProductId != -1 && !HoveredContainer.parts.Any(p => p.stats.productID == SelectedLooseProductId)
                                             && HoveredContainer.GetContainerFluidState() != SelectedLooseProductId)
                SelectedLooseProductId = -1;

            // While the player holds a pipette, that pipette and this window's transform are
            // passed to the hover window's ShowAdditive.
            Pipette pipette;
            if ((pipette = (Player.Me.ActiveMovable as Pipette)) != null)
                CS.GUI.GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, transform);
        }

        /// <summary>
        /// Does nothing when the window is not shown. Rows are freed, not destroyed, so the next
        /// Show reuses them.
        /// </summary>
        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
                ClearWindow();
            }
        }

        /// <summary>
        /// Rebuilds only the rows. The header, background and cake info keep what the last Show
        /// set.
        /// </summary>
        private void RefreshView()
        {
            ClearWindow();
            PrepareProductsToShow(HoveredContainer);
        }

        private void ClearWindow()
        {
            foreach (var goTextRow in spawnedProducts) goTextRow.IsFree = true;
        }

        /// <summary>
        /// Makes one pass over the id map. The mixture id gets a single row carrying its stats and
        /// no parts; the stacked view gets one row with the summed mass and every part of that id;
        /// the unstacked view gets one row per pair. For example, flour parts of 100 and 50 show as
        /// one row of 150 when stacked, or as rows of 100 and 50 when unstacked.
        /// </summary>
        private void PrepareProductsToShow(Container container)
        {
            List<ProductPart> productParts = null;
            List<ProductQuantityPair> virtuals = null;
            var ingredientsAndCounts = GetIngredientsAndCounts(container, out productParts, out virtuals);

            foreach (var productIdToCount in ingredientsAndCounts)
            {
                var productID = productIdToCount.Key;
                ProductGroup productGroup;
                // The mixture group is shown only when the first virtual stats entry has more than
                // one taken flavour. Otherwise the group of the container's fluid state is used.
                if (productID == Constants.Me.fluidInfos.MixtureID)
                {
                    if (container.virtualProductPartStats[0].takenFlavours.Count > 1)
                        productGroup = ProductsManager.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);
                    else
                        productGroup = ProductsManager.Me.GetProductGroup(container.GetContainerFluidState());
                }
                else
                {
                    productGroup = ProductsManager.Me.GetProductGroup(productID);
                }

                if (productID == Constants.Me.fluidInfos.MixtureID)
                {
                    //Mixture is a virtual product, cannot be dragged, thus no productPart objects exist
                    var mixture = container.virtualProductPartStats.Where(x => x.productID == productID).FirstOrDefault();
                    PrepareRow(productGroup, productIdToCount.Value[0].mass, null, mixture);
                }
                else if (ShowStacked)
                {
                    PrepareRow(productGroup, productIdToCount.Value[0].mass,
                        productParts.Where(x => x.stats.productID == productID).ToList());
                }
                else
                {
                    foreach (var p in productIdToCount.Value)
                        PrepareRow(productGroup, p.mass, new List<ProductPart>() { p.part });
                }
            }
        }

        /// <summary>
        /// IsFree is cleared before Fill so the next FreeRow access cannot return this row again.
        /// </summary>
        private void PrepareRow(ProductGroup productGroup, float quantity, List<ProductPart> parts, ProductPartStats mixture = null)
        {
            var row = FreeRow;
            row.IsFree = false;
            row.Count = quantity;
            row.ProductParts = parts;
            if (mixture != null)
                row.Mixture = mixture;
            row.Fill(productGroup);
        }

        /// <summary>
        /// Maps each product id to part and mass pairs. In the stacked view each id gets one pair
        /// with a null part and the summed mass; in the unstacked view each part gets its own pair.
        /// Virtual quantities are then added to the pair at index 0, and an entry is created for
        /// ids with no parts.
        /// </summary>
        private Dictionary<int, List<ProductPartMassPair>> GetIngredientsAndCounts(Container container,
            out List<ProductPart> productParts, out List<ProductQuantityPair> virtuals)
        {
            productParts = container.MovablesRecursive.Where(x => x is ProductPart).Select(x => x as ProductPart)
                .Where(x => x != null).ToList();

            //virtual ingredients
            virtuals = container.virtualProductPartStats
                .Select(x => new ProductQuantityPair(x.productID, x.quantity)).ToList();
            Dictionary<int, List<ProductPartMassPair>> productIDToMass = new Dictionary<int, List<ProductPartMassPair>>();
            foreach (ProductPart productPart in productParts)
            {
                // Parts whose PhysicsController tests false are left out of every row.
                if (!productPart.PhysicsController)
                {
                    continue;
                }

                int productID = productPart.stats.productID;
                if (!productIDToMass.ContainsKey(productID))
                {
                    productIDToMass[productID] = new List<ProductPartMassPair>();
                    if (ShowStacked)
                        productIDToMass[productID].Add(new ProductPartMassPair());
                }

                // Trace in the unstacked view: parts of id 5 weighing 100 and 50, plus a virtual
                // id 5 with quantity 20, give the pairs 120 and 50, because the virtual quantity
                // lands on index 0.
                if (ShowStacked)
                    productIDToMass[productID][0].mass += productPart.GetMass();
                else
                    productIDToMass[productID].Add(new ProductPartMassPair
                        { part = productPart, mass = productPart.GetMass() });
            }

            foreach (ProductQuantityPair virtual_ in virtuals)
            {
                if (!productIDToMass.ContainsKey(virtual_.productID))
                {
                    productIDToMass[virtual_.productID] = new List<ProductPartMassPair> { new ProductPartMassPair() };
                }

                productIDToMass[virtual_.productID][0].mass += virtual_.quantity;
            }

            return productIDToMass;
        }

        /// <summary>
        /// Pairs a virtual product id with its quantity, copied from the container's
        /// virtualProductPartStats.
        /// </summary>
        public class ProductQuantityPair
        {
            public int productID;
            public float quantity;

            public ProductQuantityPair(int productId, float quantity)
            {
                productID = productId;
                this.quantity = quantity;
            }
        }

        /// <summary>
        /// The part is null for stacked entries and for virtual-only entries; in those cases mass
        /// is a sum.
        /// </summary>
        public class ProductPartMassPair
        {
            public ProductPart part;
            public float mass;
        }
    }
}
