/*
 * A movable container holds one ingredient or sauce and feeds it to a pizza decoration stand.
 * Awake collects the child components and wires the contents events to the visuals, so the visuals
 * follow every contents and quantity change. Start looks up the kitchen's BemarsFrame and
 * registers the bemar with its virtual drawer when it is attached to one. CheckDecorationStand
 * recomputes whether the bemar sits in a stand on hover, on spawn point change and in some
 * getters, and that cached state decides what a click, Update and the hover window do. The
 * Decorate properties turn the current contents into labels, icons and weight strings for the
 * decoration UI.
 */
using BehaviorDesigner.Runtime;
using CS.GUI;
using DG.Tweening;
using Pizza.Decoration;
using Pizza.Saves;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using WI;
using Random = System.Random;

namespace Pizza
{
    public class BemarBase : DummyMovable, IPizzaDecorationInputProvider, IUIPizzaDecorateElement
    {
        [Header("BemarBase")]
        [SerializeField] Transform pizzaSauceLadleTransform;
        /// <summary>
        /// Degrees of tilt allowed by IsPositionedProperly: the angle between local up and world up
        /// must be strictly below this value.
        /// </summary>
        [SerializeField] float properPositionTresholdAngle = 30f;

        public BemarVisualComponent BemarVisuals { get; private set; }
        public BemarContainsComponent BemarContains { get; private set; }
        public BemarDrawerComponent BemarDarwer { get; private set; }
        public Transform PizzaSauceLadleTransform => pizzaSauceLadleTransform;

        BemarsFrame bemarsFrame;

        /// <summary>
        /// Replaced in Awake by every IBemarComponent found in the children, including the three
        /// components cached below.
        /// </summary>
        public List<IBemarComponent> Components = new List<IBemarComponent>();

        public bool IsEmpty => BemarContains.IsEmpty;
        public bool IsFull => BemarContains.IsFull;
        public bool IsInDecorationStand { get; private set; }
        public bool IsRememberedByDecorationStand => true;
        /// <summary>
        /// Reading this getter also refreshes IsInDecorationStand and the pizza flag as a side
        /// effect.
        /// </summary>
        public bool CanEnterDecoration
        {
            get
            {
                CheckDecorationStand();
                return isInDecorationStandWithPizza;
            }
        }
        /// <summary>
        /// Sliced, grated or whole contents resolve through their sliced data to the product they
        /// create, so the decoration system gets that ID rather than the raw contents ID.
        /// </summary>
        public int DecorationProductId => BemarContains.CurrentContainsIDToCreate;
        public bool IsInDecorationStandReady => IsInDecorationStand;
        /// <summary>
        /// Repeats the conditions that OnLeftClick checks before entering decoration, but reads the
        /// cached stand flag without refreshing it.
        /// </summary>
        public bool IsInDecorationStandReadyToEnterDecoration => IsInDecorationStandReady && !IsEmpty && Player.Me.ActiveMovable == null && isInDecorationStandWithPizza && TryFindStandInSpawnpoint(out _);
        /// <summary>
        /// Vector3.Angle returns 0 to 180 degrees; with the default of 30, a bemar tipped 45
        /// degrees fails and refuses poured parts and fill strategies.
        /// </summary>
        public bool IsPositionedProperly => Vector3.Angle(transform.up, Vector3.up) < properPositionTresholdAngle;

        /// <summary>
        /// Written only by CheckDecorationStand; true only while the owning stand's flow manager
        /// reports CanEnterFromBemar.
        /// </summary>
        bool isInDecorationStandWithPizza;
        /// <summary>
        /// Spawn point that the held product part is dropped onto when TryAddProductPart accepts
        /// it.
        /// </summary>
        [SerializeField]
        private SpawnPoint takeProductPartSpawnPoint;

        public bool DecorateEnabled => IsInDecorationStandReady && !IsEmpty && CanEnterDecoration;
        /// <summary>
        /// A sauce uses its own localization key; other contents build the key from the ID to
        /// create, so product 12 gives "product_12".
        /// </summary>
        public string DecorateNameKey
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null)
                {
                    return BemarContains.PizzaSauceStats.LocalizationKey;
                }
                return $"product_{BemarContains.CurrentContainsIDToCreate}";
            }
        }
        /// <summary>
        /// A sauce takes the icon from its sauce recipe; other contents use the product group of
        /// CurrentContainsID, not the ID to create. The result is null when either lookup fails.
        /// </summary>
        public Sprite DecorateIcon
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null)
                {
                    PizzaRecipeBase recipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, BemarContains.PizzaSauceStats.RecipeID);
                    if (recipe != null)
                        return recipe.RecipeIcon;
                    return null;
                }

                var pg = ProductsManager.Me.GetProductGroup(BemarContains.CurrentContainsID);
                if (pg != null)
                    return pg.icon;
                return null;
            }
        }
        /// <summary>
        /// True only for a sauce whose recipe lookup fails; DecorateIconColor runs the same test to
        /// return the sauce's own colour instead of white.
        /// </summary>
        public bool DecorateUseCustomIcon
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null && Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, BemarContains.PizzaSauceStats.RecipeID) == null)
                    return true;
                return false;
            }
        }
        public Color DecorateIconColor
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null && Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, BemarContains.PizzaSauceStats.RecipeID) == null)
                    return BemarContains.PizzaSauceStats.GetColor();
                return Color.white;
            }
        }
        /// <summary>
        /// A sauce is formatted from raw grams, other contents through their product group; the
        /// result is "-" when the bemar is empty or the group is unknown.
        /// </summary>
        public string DecorateInBemarValue
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null)
                    return PresentationUtils.GetProductCountString(BemarContains.CurrentGramsWeight);

                if (!BemarContains.IsEmpty)
                {
                    var pg = ProductsManager.Me.GetProductGroup(BemarContains.CurrentContainsID);
                    if (pg != null)
                        return PresentationUtils.GetProductCountString(pg, BemarContains.CurrentGramsWeight);
                }
                return "-";
            }
        }
        public string DecorateBemarCapacity
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null)
                    return PresentationUtils.GetProductCountString(BemarContains.CurrentContainsMaximumGramsWeight);

                if (!BemarContains.IsEmpty)
                {
                    var pg = ProductsManager.Me.GetProductGroup(BemarContains.CurrentContainsID);
                    if (pg != null)
                        return PresentationUtils.GetProductCountString(pg, BemarContains.CurrentContainsMaximumGramsWeight);
                }
                return "-";
            }
        }
        /// <summary>
        /// Estimates how much one decoration step uses. For input types the topping component
        /// accepts, it multiplies the product's per-unit quantity by the topping tool's predicted
        /// instance count and prefixes "~": quantity 5 with 8 predicted instances shows about 40.
        /// Other input types show one unit's quantity.
        /// </summary>
        public string DecorateInHandValue
        {
            get
            {
                if (BemarContains.PizzaSauceStats != null || BemarContains.IsEmpty)
                    return "-";
                bool canUseToppingsDecorationTool = PizzaDecorationToppingComponent.IsPizzaDecorationToppingValidForSystemType(GetInputType());
                if (canUseToppingsDecorationTool)
                {
                    // Falls through to "-" when there is no decoration flow manager or no topping
                    // input system.
                    var pdfm = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
                    if (pdfm != null)
                    {
                        var toppingSystem = pdfm.PizzaDecorationViewController?.GetInputSystem<PizzaDecorationToppingComponent>();
                        if (toppingSystem != null)
                        {
                            var pg = ProductsManager.Me.GetProductGroup(BemarContains.CurrentContainsIDToCreate);
                            if (pg != null)
                                return "~" + PresentationUtils.GetProductCountString(pg, pg.stats.quantity * toppingSystem.FakedToppingDecorationTool.PredictedInstancesCount);
                        }
                    }
                    return "-";
                }
                else
                {
                    var pg = ProductsManager.Me.GetProductGroup(BemarContains.CurrentContainsIDToCreate);
                    if (pg != null)
                        return PresentationUtils.GetProductCountString(pg, pg.stats.quantity);
                    return "-";
                }
            }
        }

        #region Unity Lifecycle

        /// <summary>
        /// Awake dereferences the contents and visual components without a check, so the bemar's
        /// children must contain both. Init runs before the handlers are added, so this first reset
        /// does not reach the visuals.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Components = GetComponentsInChildren<IBemarComponent>().ToList();
            BemarVisuals = GetComponentInChildren<BemarVisualComponent>();
            BemarContains = GetComponentInChildren<BemarContainsComponent>();
            BemarDarwer = GetComponentInChildren<BemarDrawerComponent>();

            BemarContains.Init();
            BemarContains.OnContainsSet += BemarVisuals.Setup;
            BemarContains.OnQuantityChanged += BemarVisuals.UpdateVisualQuantity;
            BemarContains.OnCleared += BemarVisuals.ClearVisuals;
        }

        /// <summary>
        /// bemarsFrame must be looked up before AttachToVirtualDrawer, which dereferences it
        /// whenever the drawer component reports it is attached.
        /// </summary>
        public override void Start()
        {
            base.Start();
            bemarsFrame = Game.KitchenServices?.ObjectContainer?.GetObject<BemarsFrame>();
            AttachToVirtualDrawer();
        }

        #endregion

        public override MovableSave SaveMovable() => new BemarSave().Set(this);

        #region Input

        /// <summary>
        /// In a stand, a click only enters decoration, and only when the bemar has contents, the
        /// hands are empty and the stand is ready. Outside a stand it first tries to pour the held
        /// part in, then runs context strategies between the held movable, or none, and this bemar.
        /// </summary>
        public override void OnLeftClick()
        {
            if (IsInDecorationStand)
            {
                if (!IsEmpty && Player.Me.ActiveMovable == null && isInDecorationStandWithPizza && TryFindStandInSpawnpoint(out var decorationStand))
                {
                    decorationStand.FlowManager.EnterDecorationFromInputProvider(this);
                    return;
                }
            }
            else
            {
                if (TryAddProductPart())
                    return;

                // cantPickup blocks the context action when the hands are empty;
                // BlockContextsExceptPick blocks it when something is held.
                if ((Player.Me.ActiveMovable == null && cantPickup) || 
                   (Player.Me.ActiveMovable != null && BlockContextsExceptPick))
                    return;

                var currentContext = gameObject.GetComponent<ContextObjectData>();
                if (currentContext != null) 
                {
                    if (Player.Me.ActiveMovable == null) 
                    {
                        ContextStrategyController.Me.Execute(null, currentContext); 
                    }
                    else 
                    {
                        var activeMovableContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                        ContextStrategyController.Me.Execute(activeMovableContext, currentContext);                        
                    }                  
                }
            }
        }
        
        #endregion

        #region Bemars Frame

        /// <summary>
        /// IsAttachedToDrawer is nullable, so null and false both skip. The bemar registers its
        /// spot, and if the drawer currently shows a different preset it is unparented and hidden.
        /// </summary>
        void AttachToVirtualDrawer()
        {
            if (BemarDarwer == null || BemarDarwer.IsAttachedToDrawer != true)
                return;
            bemarsFrame.VirtualDrawer.RegisterToSpawnPoint(BemarDarwer.DrawerSpotID);
            if (bemarsFrame.VirtualDrawer.CurrentPresetID != BemarDarwer.DrawerPresetID)
            {
                transform.SetParent(null);
                gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Rejects the part when the bemar is tilted, nothing is held or the held part is a
        /// garnish. The capacity check uses the part's Quantity as a Whole product. Returning true
        /// stops OnLeftClick before the context actions.
        /// </summary>
        bool TryAddProductPart()
        {
            if (!IsPositionedProperly)
                return false;
            var productPart = Player.Me.ActivePart;
            if (productPart == null)
                return false;
            if (productPart.stats.type == ProductType.Garnish)
                return false;
            if (BemarContains.CanAddProduct(productPart.ID, productPart.Quantity, BemarInsidesType.Whole))
            {
                ActionsManager.Me.Drop(takeProductPartSpawnPoint);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hidden bemars, such as those in another drawer preset, ignore hover. Hovering refreshes
        /// the stand state, so clicks and prompts see current readiness.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            if (!gameObject.activeSelf)
                return;
            base.OnHover(over, beforeClick, LookForRange);
            if (over)
                CheckDecorationStand();
        }
        /// <summary>
        /// While the player is locked into a decoration stand, the decoration window's hover
        /// replaces the general window; the general window is also skipped while the bemar is
        /// attached to the movable in hand.
        /// </summary>
        protected override void sendInfoToHoverWindow()
        {
            if (Stand.LockedStand is PizzaDecorationStand)
            {
                GUIKitchen.Me.pizzaDecorateWindow.Hover(this);
                return;
            }
            if (!IsAttachedToMovableInHand)
                GUIKitchen.Me.hoverWindow.Show(this);
        }
        protected override void hideHoverWindow()
        {
            base.hideHoverWindow();
            if (Stand.LockedStand is PizzaDecorationStand)
                GUIKitchen.Me.pizzaDecorateWindow.HideHover();           
        }
        /// <summary>
        /// Unlike CanEnterDecoration, this asks the stand's static flow manager whether it holds
        /// any pizza; a missing flow manager counts as false.
        /// </summary>
        bool CanEnterDecorationProcess()
        {
            if (IsEmpty)
                return false;
            if (!IsInDecorationStand)
                CheckDecorationStand();
            if (IsInDecorationStand)
            {
                return PizzaDecorationStand.GetFlowManager()?.HasAnyPizza ?? false;
            }
            return false;
        }

        /// <summary>
        /// While the bemar is hovered inside a stand, this replaces base Update completely. When
        /// the lock belongs to someone other than the player, nothing runs. Otherwise drawer input
        /// is processed, and with empty hands the special action picks the bemar up.
        /// </summary>
        public override void Update()
        {
            if (IsHovered && IsInDecorationStand)
            {
                if (Stand.LockedStand != Player.Me)
                    return;
                bemarsFrame.VirtualDrawer.ProcessInput();
                if (Player.Me.ActiveMovable == null)
                {
                    if (Game.Input.SpecialAction.GetButtonDown(true, "tut_pickup"))
                        TryPick();
                    if (!IsEmpty && isInDecorationStandWithPizza)
                        Game.Input.LeftClick.GetButtonDown(true, PizzaDecorationStand.standEnterLocID);
                }
            }
            else
                base.Update();
                
        }

        #region Decoration Stand

        /// <summary>
        /// The stand is searched among the parents of the owning spawn point, so a bemar with no
        /// spawn point is never counted as being in a stand.
        /// </summary>
        bool TryFindStandInSpawnpoint(out PizzaDecorationStand decorationStand)
        {
            decorationStand = null;
            if (OwnerSpawnPoint != null)
            {
                decorationStand = OwnerSpawnPoint.GetComponentInParent<PizzaDecorationStand>();
                if (decorationStand != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The stand state must be refreshed before reparenting: inside a stand the bemar becomes a
        /// child of its spawn point, otherwise a root object.
        /// </summary>
        protected override void OnSpawnPointChanged()
        {
            CheckDecorationStand();
            transform.SetParent(IsInDecorationStand ? OwnerSpawnPoint.transform : null);
            base.OnSpawnPointChanged();
        }
        /// <summary>
        /// Both flags are set together, so the pizza flag can never stay true after the bemar
        /// leaves a stand.
        /// </summary>
        public void CheckDecorationStand()
        {
            if (TryFindStandInSpawnpoint(out PizzaDecorationStand decorationStand))
            {
                IsInDecorationStand = true;
                isInDecorationStandWithPizza = CheckIfDecorationstandIsReady(decorationStand);
            }
            else
            {
                isInDecorationStandWithPizza = false;
                IsInDecorationStand = false;
            }
        }
        bool CheckIfDecorationstandIsReady(PizzaDecorationStand stand) => stand.FlowManager.CanEnterFromBemar;
        #endregion

        /// <summary>
        /// Highlighting is done by faking a hover on or off with beforeClick false.
        /// </summary>
        public void ShouldHighlightInsides(bool activeState) => OnHover(activeState, false);

        /// <summary>
        /// Starts from the bemar's capacity. Sliced, grated and whole types take their sliced data
        /// maximum instead. The add result is discarded, so a bemar that already holds something
        /// different is left unchanged. A sauce is built from a fixed composition, with the given
        /// ID as its recipe.
        /// </summary>
        public void DebugFillWithIngredient(int id, BemarInsidesType productCuttingMode)
        {
            float gramsWeight = BemarContains.GetCapacity();
            switch (productCuttingMode)
            {
                case BemarInsidesType.Sliced:
                case BemarInsidesType.Grated:
                case BemarInsidesType.Whole:
                    gramsWeight = GetGramsWeightFromSlicedProductData(id, productCuttingMode, gramsWeight);
                    _= BemarContains.TryAddIngredient(id, gramsWeight, productCuttingMode, out _ ,BemarContainsComponent.AddType.Debug);
                    break;
                case BemarInsidesType.Sauce:
                    var sauceStats = new PizzaSauceStats(new Dictionary<int, float> { { 4011, 10 } }, id, false);
                    _ = BemarContains.TryAddIngredient(sauceStats.RecipeID, sauceStats, gramsWeight, productCuttingMode, BemarContainsComponent.AddType.Debug);
                    break;
            }
        }
        /// <summary>
        /// Keeps the passed weight when no sliced data matches the ID and type.
        /// </summary>
        protected virtual float GetGramsWeightFromSlicedProductData(int id, BemarInsidesType productCuttingMode, float gramsWeight)
        {
            if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(id, productCuttingMode, out SlicedProductData spd))
                gramsWeight = spd.BemarMaximumGramsWeight;
            return gramsWeight;
        }
        /// <summary>
        /// Sliced and whole contents choose small or normal size from the sliced data's
        /// ProductSize. Grated maps to Topping and Sauce to Sauce. Any other type, including None,
        /// takes the whole-product branch.
        /// </summary>
        public virtual PizzaDecorationInputSystemType GetInputType()
        {
            int containsID = BemarContains.CurrentContainsID;
            BemarInsidesType containsType = BemarContains.CurrentInsidesType;
            Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(containsID, containsType, out SlicedProductData spd);
            switch (BemarContains.CurrentInsidesType)
            {
                case BemarInsidesType.Sliced: return spd.ProductSize == BemarInsidesSize.Small ? PizzaDecorationInputSystemType.SmallSizeSlice : PizzaDecorationInputSystemType.NormalSizeSlice;
                case BemarInsidesType.Grated: return PizzaDecorationInputSystemType.Topping;
                case BemarInsidesType.Sauce: return PizzaDecorationInputSystemType.Sauce;
                default: return spd.ProductSize == BemarInsidesSize.Small ? PizzaDecorationInputSystemType.SmallSizeWhole : PizzaDecorationInputSystemType.NormalSizeWhole;
            }
        }
        /// <summary>
        /// Removes one portion, the sliced data's GramsWeight, after a placement on the pizza; this
        /// can empty and clear the bemar. Nothing is removed when no sliced data matches.
        /// </summary>
        public void AfterOnPizzaPlace()
        {
            if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(BemarContains.CurrentContainsID, BemarContains.CurrentInsidesType, out SlicedProductData spd))
            {
                BemarContains.TakeOutIngredient(spd.GramsWeight, out _);               
            }
        }

        /// <summary>
        /// Inclusive comparison: 50 g stored and 50 g requested gives true.
        /// </summary>
        public bool Contains(float grams) => BemarContains.CurrentGramsWeight >= grams;

        #region IPizzaDecorationInputProvider
        /// <summary>
        /// Explicit interface member that returns the component's own gameObject.
        /// </summary>
        GameObject IPizzaDecorationInputProvider.gameObject => gameObject;
        #endregion
    }
}
