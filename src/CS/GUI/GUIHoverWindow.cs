/*
 * Drives a single floating tooltip window that sits over whatever kitchen object the player
 * hovers. The window owns one specialised panel per kind of object and game mode. Each Show
 * overload picks a panel and anchors the window at the object's world position through the private
 * positioning helpers. It then fills the panel and records CurrentDisplayed. Many overloads choose
 * between panels by testing the GameManager GameState flags in the order Baking, Pizza, Shelter,
 * Sushi, and fall back to the generic panels. Update fades the window in after a short frame delay
 * and fades it out once Hide requests it, re-projecting and edge-clamping it every frame.
 * Show(Clickable) uses reflection to reach the most specific public Show overload for a target's
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BakingOvenController = Baking.BakingOvenController;
using BakingOvenTimerInteractable = Baking.BakingOvenTimerInteractable;
using BakingOvenTemperatureInteractable = Baking.BakingOvenTemperatureInteractable;
using ContainerBakingForm = Baking.ContainerBakingForm;
using CakeCoveringDispenser = Baking.CakeCoveringDispenser;
using LooseProductsDispenser = Baking.LooseProductsDispenser;
using CakeCoveringDecorationTool = Baking.CakeCoveringDecorationTool;
using FrostingContainer = Baking.FrostingContainer;
using ToppingDecorationTool = Baking.ToppingDecorationTool;
using FillingDecorationTool = Baking.FillingDecorationTool;
using BakingDoughDispenser = Baking.BakingDoughDispenser;
using MeasuringCup = Baking.MeasuringCup;
using Cake = Baking.Cake;
using RawDough = Baking.RawDough;
using BakingFormDoughSlot = Baking.BakingFormDoughSlot;
using DummyBakingForm = Baking.DummyBakingForm;
using GUIObjectHover = CS.GUI.GUIObjectHover;
using CakeCoveringDispenserHover = Baking.GUI.Hovers.CakeCoveringDispenserHover;
using LooseProductsDispenserHover = Baking.GUI.Hovers.LooseProductsDispenserHover;
using BemarBase = Pizza.BemarBase;
using BemarsFrame = Pizza.BemarsFrame;
using PizzaDoughMachineMixerContainer = Pizza.PizzaDoughMachineMixerContainer;
using CutterMachine = Pizza.CutterMachine;
using PizzaSauceMachine = Pizza.PizzaSauceMachine;
using PizzaBase = Pizza.PizzaBase;
using PizzaOvenStand = Pizza.PizzaOvenStand;
using RollingMat = Sushi.RollingMat;
using NigiriCreationStand = Sushi.NigiriCreationStand;
using SushiCuttingMachine = Sushi.SushiCuttingMachine;
using RiceCooker = Sushi.RiceCooker;
using ShelterCheckoutDish = Shelter.ShelterCheckoutDish;
using PlantPot = Shelter.Farm.PlantPot;
using Rifle = Shelter.Rifle;
using Booster = Shelter.Booster;
using GUIPipetteHover = Shelter.GUI.Hovers.GUIPipetteHover;
using BoosterSpawnSpot = Shelter.BoosterSpawnSpot;
using AmmoSpawner = Shelter.AmmoSpawner;
using UnityEngine;
using SeedlingMonster = Shelter.Farm.SeedlingMonster;

namespace CS.GUI {
	public class GUIHoverWindow : MonoBehaviour {
		/// <summary>
		/// Fade-in rate in visibility units per unscaled second; fade-out runs 1.3 times faster. At
		/// 2.5 a full fade-in takes 0.4 s once the frame delay has passed, and a full fade-out
		/// about 0.31 s.
		/// </summary>
		public float fadeSpeed = 2.5f;

		/// <summary>
		/// Canvas-unit offset added to the anchored position unless the current positioning call
		/// cleared it through ignorePositionOffset.
		/// </summary>
		[SerializeField]
		Vector2 posOffset = new Vector2( 0.0f, 0.0f );

		[SerializeField]
		GUIHoverProduct productWindow;

		[SerializeField]
		GUIHoverToolBase toolWindow;

		[SerializeField]
		GUIHoverInfoContainer containerWindow;

		[SerializeField]
		GUIHoverInfoStackBase stackWindow;

		[SerializeField]
		GUIHoverTaste tasteWindow;

		[SerializeField]
		GUIPipetteHover pipetteHover;

		//baking
		[SerializeField, Header( "Baking" )]
		Baking.GUI.Hovers.CakeCoveringDispenserHover cakeCoveringDispenserWindow;

		[SerializeField]
		Baking.GUI.Hovers.DoughDispenserHover doughDispenserWindow;

		[SerializeField]
		Baking.GUI.Hovers.LooseProductsDispenserHover looseProductsDispenserHover;

		[SerializeField]
		Baking.GUI.Hovers.CakeCoveringToolHover cakeCoveringToolWindow;

		[SerializeField]
		Baking.GUI.Hovers.FrostingContainerHover frostingContainerHover;

		[SerializeField]
		Baking.GUI.Hovers.ContainerHover bakingContainerHover;

		[SerializeField]
		Baking.GUI.Hovers.ProductHover bakingProductHover;

		[SerializeField]
		Baking.GUI.Hovers.CakeHover bakingCakeHover;

		[SerializeField]
		Baking.GUI.Hovers.DoughHover bakingDoughHover;

		[SerializeField]
		Baking.GUI.Hovers.BakingOvenTemperatureValueHover bakingOvenTemperatureValueHover;

		[SerializeField]
		Baking.GUI.Hovers.BakingOvenTimeValueHover bakingOvenTimeValueHover;

		[SerializeField]
		Baking.GUI.Hovers.BakingOvenHover bakingOvenHover;

		[SerializeField]
		Baking.GUI.Hovers.CookiesFormHover cookiesFormHover;

		[SerializeField]
		Baking.GUI.Hovers.FigurineHover figurineHover;

		/// <summary>
		/// Shares the FigurineHover type with figurineHover but is filled with a prefab
		/// DecorationItem loaded from an asset bundle, not with a live object.
		/// </summary>
		[SerializeField]
		Baking.GUI.Hovers.FigurineHover figurineSpawnerHover;

		//pizza
		[SerializeField, Header( "Pizza" )]
		Pizza.GUI.Hovers.ProductHover pizzaProductHover;

		[SerializeField]
		Pizza.GUI.Hovers.ContainerHover pizzaContainerHover;

		[SerializeField]
		Pizza.GUI.Hovers.MixerHover pizzaMixerHover;

		[SerializeField]
		Pizza.GUI.Hovers.BemarHover pizzaBemarHover;

		[SerializeField]
		Pizza.GUI.Hovers.BemarDrawerHover pizzaBemarDrawerHover;

		[SerializeField]
		Pizza.GUI.Hovers.CutterHover pizzaCutterHover;

		[SerializeField]
		Pizza.GUI.Hovers.TermomixHover pizzaTermomixHover;

		[SerializeField]
		Pizza.GUI.Hovers.PizzaHover pizzaPizzaHover;

		[SerializeField]
		Pizza.GUI.Hovers.OvenHover pizzaOvenHover;

		//shelter
		[SerializeField, Header( "Shelter" )]
		Shelter.GUI.Hovers.ProductHover shelterProductHover;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverPlantPot shelterPlantPotHover;

		[SerializeField]
		Shelter.GUI.Hovers.CheckoutDishHover shelterCheckoutDishHover;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverLimitedProduct shelterLimitedProduct;

		[SerializeField]
		Shelter.GUI.Hovers.ContainerHover shelterContainerHover;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverRifle shelterRifleHover;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverBooster shelterBoosterHover;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverPlateStack shelterHoverPlateStack;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverCustomSpawner shelterHoverCustomSpawner;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverAmmoSpawner shelterAmmoSpawner;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverMutantsPopulation shelterMutantsPopulation;

		[SerializeField]
		Shelter.GUI.Hovers.GUIHoverMonster shelterMonster;

		//sushi

		[SerializeField, Header( "Sushi" )]
		Sushi.GUI.Hovers.GUISushiMakiStationHover makiStationHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiNigiriStationHover nigiriStationHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUIRiceCookerHover riceCookerHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiCuttingMachineHover sushiCuttingMachineHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiProductHover sushiProductHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiHoverLimitedProduct sushiLimitedProductHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiContainerHover sushiContainerHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiMakiRollHover makiRollHover;

		[SerializeField]
		Sushi.GUI.Hovers.GUISushiNigiriHover nigiriHover;

		/// <summary>
		/// Its alpha is written every Update from visibilityPercent, and UpdatePosition reads it to
		/// decide between snapping and gliding.
		/// </summary>
		[SerializeField, Header( "Other" )]
		CanvasGroup canvasGroup;

		/// <summary>
		/// Set by the multi-part Show in the default mode so that the next single-part Show redraws
		/// productWindow even if the same part is hovered again.
		/// </summary>
		bool productsMultiselect;
		/// <summary>
		/// While true, Update fades the window out and calls HideImmediate on reaching zero, which
		/// clears it again; the positioning helper also clears it.
		/// </summary>
		bool smoothHide;

		/// <summary>
		/// Fade progress, clamped to 0..1 every frame before it is turned into alpha.
		/// </summary>
		float visibilityPercent = 0;
		/// <summary>
		/// Counts Update frames while shown and not fading out; fade-in only starts once it exceeds
		/// 2, so the first two frames add nothing. It is reset only in the fade-out branch.
		/// </summary>
		int displayFrameDelay = 0;

		bool ignorePositionOffset = false;

		/// <summary>
		/// Every assigned panel, built in Awake; Shown and HideImmediate iterate it, so a panel
		/// left out of the list is never hidden by this window.
		/// </summary>
		List<GUIObjectHover> allHovers;

		/// <summary>
		/// The object the window currently describes. Hide compares it against the sender and the
		/// hovered objects; the baking oven overload sets it to null.
		/// </summary>
		public Clickable CurrentDisplayed
		{
			get;
			private set;
		}

		/// <summary>
		/// Panel passed to the last positioning call. Its Position, Width and Height drive edge
		/// clamping, and its ShouldForceVisible gates Hide.
		/// </summary>
		public GUIObjectHover CurrentHover
		{
			get;
			private set;
		}

		/// <summary>
		/// Always returns the generic containerWindow, whichever panel was shown last.
		/// </summary>
		public GUIHoverInfoContainer LastDisplayedContainerHover
		{
			get { return containerWindow; }
		}

		public Baking.GUI.Hovers.ContainerHover BakingContainerHover
		{
			get { return bakingContainerHover; }
		}

		/// <summary>
		/// Evaluated afresh on every read, so it reflects panels hidden or shown by other code in
		/// the same frame.
		/// </summary>
		public bool Shown
		{
			get { return allHovers.Any( x => x.isActiveAndEnabled ); }
		}

		void Awake()
		{
			allHovers = new List<GUIObjectHover>
						{
							productWindow,
							stackWindow,
							toolWindow,
							tasteWindow,
							containerWindow,
							pipetteHover,

							cakeCoveringDispenserWindow,
							looseProductsDispenserHover,
							cakeCoveringToolWindow,
							bakingContainerHover,
							bakingProductHover,
							bakingCakeHover,
							doughDispenserWindow,
							bakingOvenTemperatureValueHover,
							bakingOvenTimeValueHover,
							bakingOvenHover,
							bakingDoughHover,
							cookiesFormHover,
							figurineHover,
							figurineSpawnerHover,
							frostingContainerHover,

							pizzaProductHover,
							pizzaContainerHover,
							pizzaBemarHover,
							pizzaBemarDrawerHover,
							pizzaCutterHover,
							pizzaMixerHover,
							pizzaTermomixHover,
							pizzaPizzaHover,
							pizzaOvenHover,

							shelterCheckoutDishHover,
							shelterPlantPotHover,
							shelterLimitedProduct,
							shelterContainerHover,
							shelterRifleHover,
							shelterProductHover,
							shelterBoosterHover,
							shelterHoverPlateStack,
							shelterHoverCustomSpawner,
							shelterAmmoSpawner,
							shelterMutantsPopulation,
							shelterMonster,

							makiStationHover,
							riceCookerHover,
							sushiCuttingMachineHover,
							sushiContainerHover,
							sushiProductHover,
							sushiLimitedProductHover,
							nigiriStationHover,
							makiRollHover,
							nigiriHover
						};

			// Drops inspector slots left empty so the lambdas in Shown and HideImmediate never
			// dereference null.
			allHovers.RemoveAll( x => x == null );
		}

		RectTransform canvasRect;

		/// <summary>
		/// Looked up lazily from GUIKitchen.Me on first read and cached, so it is valid even when
		/// that object initialises after this one.
		/// </summary>
		RectTransform CanvasRect
		{
			get
			{
				if ( canvasRect == null )
				{
					canvasRect = GUIKitchen.Me.GetComponent<RectTransform>();
				}

				return canvasRect;
			}
			set { canvasRect = value; }
		}

		RectTransform myRectTransform;

		/// <summary>
		/// The RectTransform must be cached before the first Update because UpdatePosition writes
		/// to it unconditionally; hiding here makes the window start invisible.
		/// </summary>
		void Start()
		{
			myRectTransform = GetComponent<RectTransform>();
			HideImmediate();
		}

		void Update()
		{
			// Checked every frame, so the window stays hidden for as long as the side menus must
			// be hidden, even if a Show call arrives in between.
			if ( GUIKitchen.Me.SideMenusShouldBeHidden )
			{
				HideImmediate();
			}

			// The position is refreshed even while invisible, so a fade-in starts from the correct
			// place.
			UpdatePosition();
			if ( smoothHide )
			{
				// Example: at fadeSpeed 2.5 and 60 fps, each frame removes 2.5 × 1.3 / 60 ≈ 0.054,
				// so full visibility drains in about 19 frames.
				visibilityPercent -= Time.unscaledDeltaTime * fadeSpeed * 1.3f;
				displayFrameDelay = 0;

				if ( visibilityPercent <= 0 )
				{
					// HideImmediate also clears smoothHide, which ends the fade-out branch.
					HideImmediate();
				}
			}
			else if ( Shown )
			{
				displayFrameDelay++;

				// Example: at 60 fps the third frame after showing is the first to add 2.5 / 60 ≈
				// 0.042, so full visibility is reached about 24 frames later.
				if ( displayFrameDelay > 2 )
				{
					visibilityPercent += Time.unscaledDeltaTime * fadeSpeed;
				}
			}

			visibilityPercent = Mathf.Clamp01( visibilityPercent );
			// The clamped progress, not the raw value, feeds
			// PresentationUtils.SinPow01WithMargins, so a linear fade comes out along that
			// helper's curve.
			canvasGroup.alpha = PresentationUtils.SinPow01WithMargins( visibilityPercent, 0.6f, 0, 0.2f );
		}

		/// <summary>
		/// Target world position set by the last positioning call; interpolatedPos trails it and is
		/// what UpdatePosition actually projects.
		/// </summary>
		Vector3 pos;
		Vector3 interpolatedPos;

		#region show

		/// <summary>
		/// Pipettes are rerouted to their private overload before any state changes. Otherwise the
		/// first set GameState flag in the order Baking, Pizza, Shelter, Sushi picks the panel, and
		/// the generic panel is used when none is set.
		/// </summary>
		public void Show( Container container )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Pipette pipette;
			if ( ( pipette = container as Pipette ) != null )
			{
				Show( pipette );
				return;
			}

			// Cleared here and not only in the positioning helper, because some mode branches skip
			// repositioning (for example when the taste panel already shows this container) and a
			// pending fade-out would otherwise hide that panel.
			smoothHide = false;
			CurrentDisplayed = container;
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Baking ) )
			{
				ShowBakingContainerHover( container );
				return;
			}

			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Pizza ) )
			{
				ShowPizzaContainerHover( container );
				return;
			}

			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				ShowShelterContainerHover( container );
				return;
			}

			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Sushi ) )
			{
				ShowSushiContainerHover( container );
				return;
			}

			ShowBasicContainerHover( container );
		}

		/// <summary>
		/// Repositions and redraws only when neither the container panel nor the taste panel
		/// already shows this container. This keeps an open taste view from being replaced. When
		/// the panel is kept and the player holds a Pipette, the existing view is refreshed
		/// instead.
		/// </summary>
		void ShowBasicContainerHover( Container container )
		{
			if ( !containerWindow.isActiveAndEnabled || containerWindow.HoveredContainer == null || containerWindow.HoveredContainer != container )
			{
				if ( !tasteWindow.isActiveAndEnabled || tasteWindow.HoveredContainer != container )
				{
					// Anchored at the physics controller's transform rather than the container's
					// own transform.
					Show( containerWindow, container.PhysicsController.transform.position, false );
					containerWindow.Show( container, false );
					return;
				}
			}

			if ( Player.Me.ActiveMovable is Pipette )
			{
				containerWindow.RefreshView();
			}
		}

		/// <summary>
		/// Does nothing while the taste panel shows this same container, so hovering again keeps
		/// the taste view.
		/// </summary>
		void ShowBakingContainerHover( Container container )
		{
			if ( !tasteWindow.isActiveAndEnabled || tasteWindow.HoveredContainer != container )
			{
				Show( bakingContainerHover, container.transform, false );
				bakingContainerHover.Show( container );
			}
		}

		/// <summary>
		/// Containers that the shelter checkout service maps to a checkout dish show the dish
		/// panel; all other containers show the shelter container panel.
		/// </summary>
		void ShowShelterContainerHover( Container container )
		{
			Shelter.ShelterCheckoutDish checkoutDish = Game.CurrentShelterGameService.CheckoutService.GetContainerCheckoutDish( container );
			if ( checkoutDish != null )
			{
				Show( shelterCheckoutDishHover, container.transform, false );
				shelterCheckoutDishHover.Show( checkoutDish );
			}
			else
			{
				Show( shelterContainerHover, container.transform, false );
				shelterContainerHover.Show( container );
			}
		}

		void ShowPizzaContainerHover( Container container )
		{
			if ( !tasteWindow.isActiveAndEnabled || tasteWindow.HoveredContainer != container )
			{
				Show( pizzaContainerHover, container.transform, false );
				pizzaContainerHover.Show( container );
			}
		}

		/// <summary>
		/// Unlike the other modes, sushi ignores the taste panel and always repositions and
		/// redraws.
		/// </summary>
		void ShowSushiContainerHover( Container container )
		{
			Show( sushiContainerHover, container.transform, false );
			sushiContainerHover.Show( container );
		}

		/// <summary>
		/// Each mode branch anchors the window at the product first and then fills a panel. Baking,
		/// Pizza and the default mode refill only when their panel is inactive or shows a different
		/// product.
		/// </summary>
		public void Show( Product product )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = product;
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Baking ) )
			{
				Show( bakingProductHover, product.transform.position, false );
				if ( !bakingProductHover.isActiveAndEnabled || bakingProductHover.HoveredProduct != product )
				{
					bakingProductHover.Show( product );
				}
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Pizza ) )
			{
				Show( pizzaProductHover, product.transform.position, false );
				if ( !pizzaProductHover.isActiveAndEnabled || pizzaProductHover.HoveredProduct != product )
				{
					pizzaProductHover.Show( product );
				}
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				// All three shelter sub-cases position with shelterLimitedProduct as CurrentHover,
				// so edge clamping uses its size even when toolWindow or shelterProductHover draws
				// the content.
				Show( shelterLimitedProduct, product.transform.position, false );
				LimitedProduct limitedProduct;
				if ( ( limitedProduct = product as LimitedProduct ) != null )
				{
					shelterLimitedProduct.Show( limitedProduct );
				}
				else if ( product is CannedProduct && ( product as CannedProduct ).IsEmpty )
				{
					CannedProduct def = product as CannedProduct;
					toolWindow.Show( def );
				}
				else
				{
					shelterProductHover.Show( product );
				}
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Sushi ) )
			{
				// As in the shelter branch, sushiLimitedProductHover is the CurrentHover for both
				// sub-cases.
				Show( sushiLimitedProductHover, product.transform.position, false );
				LimitedProduct limitedProduct;
				if ( ( limitedProduct = product as LimitedProduct ) != null )
				{
					sushiLimitedProductHover.Show( limitedProduct );
				}
				else
				{
					sushiProductHover.Show( product );
				}
			}
			else
			{
				Show( productWindow, product.transform.position, false );
				if ( !productWindow.isActiveAndEnabled || productWindow.HoveredProduct != product )
				{
					productWindow.ShowProduct( product );
				}
			}
		}

		public void Show( ProductPart part )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = part;
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Baking ) )
			{
				Show( bakingProductHover, part.transform.position, false );
				if ( !bakingProductHover.isActiveAndEnabled || bakingProductHover.HoveredPart != part )
				{
					bakingProductHover.Show( part );
				}
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Pizza ) )
			{
				Show( pizzaProductHover, part.transform.position, false );
				if ( !pizzaProductHover.isActiveAndEnabled || pizzaProductHover.HoveredPart != part )
				{
					pizzaProductHover.Show( part );
				}
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				Show( shelterProductHover, part.transform.position, false );
				shelterProductHover.Show( part );
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Sushi ) )
			{
				ShowSushiProductHover( part );
			}
			else
			{
				Show( productWindow, part.transform.position, false );
				// The productsMultiselect term forces a single redraw after a multi-part view;
				// clearing the flag lets later hovers of the same part skip redrawing.
				if ( !productWindow.isActiveAndEnabled || productWindow.HoveredPart != part || productsMultiselect )
				{
					productWindow.Show( part );
					productsMultiselect = false;
				}
			}
		}

		/// <summary>
		/// Maki is tested before Nigiri; parts that are neither fall back to the sushi product
		/// panel, which refills only for a new part.
		/// </summary>
		void ShowSushiProductHover( ProductPart part )
		{
			Sushi.Maki maki;
			if ( ( maki = part as Sushi.Maki ) != null )
			{
				Show( makiRollHover, part.transform.position, false );
				makiRollHover.Show( maki );
				return;
			}

			Sushi.Nigiri nigiri;
			if ( ( nigiri = part as Sushi.Nigiri ) != null )
			{
				Show( nigiriHover, part.transform.position, false );
				nigiriHover.Show( nigiri );
				return;
			}

			Show( sushiProductHover, part.transform.position, false );
			if ( !sushiProductHover.isActiveAndEnabled || sushiProductHover.HoveredPart != part )
			{
				sushiProductHover.Show( part );
			}
		}

		/// <summary>
		/// Always redraws, because the set of other parts can change between calls. Only the
		/// default mode records productsMultiselect.
		/// </summary>
		public void Show( ProductPart part, List<ProductPart> others )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = part;
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Baking ) )
			{
				Show( bakingProductHover, part.transform.position, false );
				bakingProductHover.Show( part, others );
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Pizza ) )
			{
				Show( pizzaProductHover, part.transform.position, false );
				pizzaProductHover.Show( part, others );
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				Show( shelterProductHover, part.transform.position, false );
				shelterProductHover.Show( part, others );
			}
			else if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Sushi ) )
			{
				Show( sushiProductHover, part.transform.position, false );
				sushiProductHover.Show( part, others );
			}
			else
			{
				Show( productWindow, part.transform.position, false );
				productWindow.Show( part, others );
				productsMultiselect = true;
			}
		}

		/// <summary>
		/// In Shelter mode rifles, boosters and lures go to private overloads, which set
		/// CurrentDisplayed themselves. Being private, those overloads are also invisible to the
		/// reflection in Show(Clickable).
		/// </summary>
		public void Show( DummyMovable dm )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				Rifle rifle;
				if ( ( rifle = dm as Rifle ) != null )
				{
					Show( rifle );
					return;
				}

				Booster booster;
				if ( ( booster = dm as Booster ) != null )
				{
					Show( booster );
					return;
				}

				Shelter.Mutants.MutantsLure lure;
				if ( ( lure = dm as Shelter.Mutants.MutantsLure ) != null )
				{
					Show( lure );
					return;
				}
			}

			CurrentDisplayed = dm;
			// Anchored at the movable rigidbody's position rather than its transform.
			Show( toolWindow, dm.PhysicsController.MoveRigidbody.position, false );
			toolWindow.Show( dm );
		}

		public void Show( DummyBakingForm dummyBakingForm )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = dummyBakingForm;
			Show( cookiesFormHover, dummyBakingForm.PhysicsController.MoveRigidbody.position, false );
			cookiesFormHover.Show( dummyBakingForm );
		}

		/// <summary>
		/// The anchor is the mean of the colliders' bounds centres. Example: two colliders centred
		/// at (0,1,0) and (2,1,0) give (1,1,0). Without colliders the transform position is used.
		/// </summary>
		public void Show( MovableTool tool )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Vector3 centerPos = Vector3.zero;
			if ( tool.PhysicsController.colliders.Count > 0 )
			{
				foreach ( Collider collider in tool.PhysicsController.colliders )
				{
					centerPos += collider.bounds.center;
				}

				centerPos /= tool.PhysicsController.colliders.Count;
			}
			else
			{
				centerPos = tool.transform.position;
			}

			CurrentDisplayed = tool;
			Skewer skewer;

			// Only shelter skewers get a dedicated panel; every other tool, and skewers in other
			// modes, use the generic tool panel.
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				if ( ( skewer = tool as Skewer ) != null )
				{
					Show( shelterContainerHover, centerPos, false );
					shelterContainerHover.Show( skewer );
					return;
				}
			}

			Show( toolWindow, centerPos, false );
			toolWindow.Show( tool );
		}

		public void Show( DecorationItem decorationItem )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = decorationItem;
			Show( figurineHover, decorationItem.PhysicsController.MoveRigidbody.position, false );
			figurineHover.Show( decorationItem );
		}

		public void Show( DummyMovableSpawner dummyMovableSpawner )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = dummyMovableSpawner;
			Show( figurineSpawnerHover, dummyMovableSpawner.transform.position, false );
			// The prefab is looked up in the DUMMY bundle by the spawner's ID string. If the load
			// yields null, GetComponent is skipped.
			DecorationItem prefab = Game.AssetBundles.LoadAsset<GameObject>( AssetBundleType.DUMMY, dummyMovableSpawner.DummyMovableToSpawnID.ToString() )
									?.GetComponent<DecorationItem>();
			// The window is already positioned, so a missing prefab leaves the spawner panel
			// placed but not refilled.
			if ( prefab != null )
			{
				figurineSpawnerHover.Show( prefab );
			}
		}

		public void Show( CustomSpawner cs )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = cs;

			// Chooses on whether a shelter game service exists, not on the GameState flag used
			// elsewhere.
			if ( Game.CurrentShelterGameService != null )
			{
				Show( shelterHoverCustomSpawner, cs.transform.position, false );
				shelterHoverCustomSpawner.Show( cs );
			}
			else
			{
				Show( toolWindow, cs.transform.position, false );

				// Only DummyMovable and MovableTool templates fill the tool panel; any other
				// template leaves it positioned with whatever content it had.
				Clickable template = cs.GetItemTemplate();
				DummyMovable dummy;
				if ( ( dummy = template as DummyMovable ) != null )
				{
					toolWindow.Show( dummy );
				}
				else
				{
					MovableTool tool;
					if ( ( tool = template as MovableTool ) != null )
					{
						toolWindow.Show( tool );
					}
				}
			}
		}

		public void Show( BakingFormDoughSlot bakingFormDoughSlot )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = bakingFormDoughSlot;
			ContainerBakingForm containerBakingForm;

			// The kind of owning form picks the panel. A container form shows the baking container
			// panel, a dummy form shows the cookies form panel, and a slot with no owner but a
			// cake shows the cake panel. Any other case shows nothing although CurrentDisplayed is
			// already set.
			if ( ( containerBakingForm = bakingFormDoughSlot.OwnerContainerBakingForm as ContainerBakingForm ) != null )
			{
				Show( bakingContainerHover, bakingFormDoughSlot.transform.position, false );
				bakingContainerHover.Show( containerBakingForm );
			}
			else
			{
				DummyBakingForm dummy;
				if ( ( dummy = bakingFormDoughSlot.OwnerContainerBakingForm as DummyBakingForm ) != null )
				{
					Show( cookiesFormHover, bakingFormDoughSlot.transform.position, false );
					cookiesFormHover.Show( dummy );
				}
				else if ( bakingFormDoughSlot.OwnerContainerBakingForm == null && bakingFormDoughSlot.CurrentCake != null )
				{
					Show( bakingCakeHover, bakingFormDoughSlot.transform.position, false );
					bakingCakeHover.Show( bakingFormDoughSlot.CurrentCake );
				}
			}
		}

		public void Show( Stack stack )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = stack;

			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Shelter ) )
			{
				// Shelter stacks use the plate stack panel; every other mode uses the generic
				// stack panel.
				Show( shelterHoverPlateStack, stack.transform, false );
				shelterHoverPlateStack.Show( stack );
				return;
			}

			Show( stackWindow, stack.transform, false );
			stackWindow.Show( stack );
		}

		/// <summary>
		/// The taste panel's HoveredContainer is what the container overloads consult to avoid
		/// replacing an open taste view with a plain container view.
		/// </summary>
		public void ShowTaste( Container container, Dictionary<int, float> tastes )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( tasteWindow, container.transform, false );
			tasteWindow.Show( container, tastes );
			CurrentDisplayed = container;
		}

		/// <summary>
		/// This and the following single-target overloads share one pattern: skip while clicks are
		/// locked, anchor the window at the target, fill the matching panel, then record the
		/// target.
		/// </summary>
		public void Show( CakeCoveringDispenser cakeCoveringDispenser )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( cakeCoveringDispenserWindow, cakeCoveringDispenser.transform, false );
			cakeCoveringDispenserWindow.Show( cakeCoveringDispenser );
			CurrentDisplayed = cakeCoveringDispenser;
		}

		public void Show( LooseProductsDispenser looseProductsDispenser )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( looseProductsDispenserHover, looseProductsDispenser.transform, false );
			looseProductsDispenserHover.Show( looseProductsDispenser );
			CurrentDisplayed = looseProductsDispenser;
		}

		public void Show( CakeCoveringDecorationTool cakeCoveringDecorationTool )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( cakeCoveringToolWindow, cakeCoveringDecorationTool.transform, false );
			cakeCoveringToolWindow.Show( cakeCoveringDecorationTool );
			CurrentDisplayed = cakeCoveringDecorationTool;
		}

		public void Show( FrostingContainer frostingContainer )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( frostingContainerHover, frostingContainer.transform, false );
			frostingContainerHover.Show( frostingContainer );
			CurrentDisplayed = frostingContainer;
		}

		public void Show( ToppingDecorationTool toppingDecorationTool )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			// Topping tools share the cake covering tool panel with covering tools, filling tools
			// and measuring cups.
			Show( cakeCoveringToolWindow, toppingDecorationTool.transform, false );
			cakeCoveringToolWindow.Show( toppingDecorationTool );
			CurrentDisplayed = toppingDecorationTool;
		}

		public void Show( FillingDecorationTool fillingDecorationTool, float quantity )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( cakeCoveringToolWindow, fillingDecorationTool.transform, false );
			cakeCoveringToolWindow.Show( fillingDecorationTool, quantity );
			CurrentDisplayed = fillingDecorationTool;
		}

		public void Show( BakingDoughDispenser bakingDoughDispenser )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( doughDispenserWindow, bakingDoughDispenser.transform, false );
			doughDispenserWindow.Show( bakingDoughDispenser );
			CurrentDisplayed = bakingDoughDispenser;
		}

		public void Show( BakingOvenTemperatureInteractable bakingOvenTemperatureInteractable, Transform snapWorldPosition )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( bakingOvenTemperatureValueHover, snapWorldPosition, false );
			bakingOvenTemperatureValueHover.Show( bakingOvenTemperatureInteractable );
			CurrentDisplayed = bakingOvenTemperatureInteractable;
		}

		public void Show( BakingOvenTimerInteractable bakingOvenTimeInteractable, Transform snapWorldPosition )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( bakingOvenTimeValueHover, snapWorldPosition, false );
			bakingOvenTimeValueHover.Show( bakingOvenTimeInteractable );
			CurrentDisplayed = bakingOvenTimeInteractable;
		}

		/// <summary>
		/// The only caller that asks the helper to ignore posOffset. CurrentDisplayed becomes null,
		/// so a later Hide() with its default null sender matches it and starts the fade-out.
		/// </summary>
		public void Show( BakingOvenController bakingOvenController, Transform snapWorldPosition )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( bakingOvenHover, snapWorldPosition, true );
			bakingOvenHover.Show( bakingOvenController );
			CurrentDisplayed = null;
		}

		public void Show( MeasuringCup measuringCup )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( cakeCoveringToolWindow, measuringCup.transform, false );
			cakeCoveringToolWindow.Show( measuringCup );
			CurrentDisplayed = measuringCup;
		}

		public void Show( RawDough rawDough )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( bakingDoughHover, rawDough.transform, false );
			bakingDoughHover.Show( rawDough );
			CurrentDisplayed = rawDough;
		}

		public void Show( Cake cake )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( bakingCakeHover, cake.transform, false );
			bakingCakeHover.Show( cake );
			CurrentDisplayed = cake;
		}

		public void Show( BemarBase bemar )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			// In Sushi mode bemars are described by the generic tool panel; every other mode uses
			// the pizza bemar panel.
			if ( LanleTix.Singleton<GameManager>.Me.GameState.HasFlag( GameState.Sushi ) )
			{
				Show( toolWindow, bemar.transform, false );
				toolWindow.Show( bemar );
			}
			else
			{
				Show( pizzaBemarHover, bemar.transform, false );
				pizzaBemarHover.Show( bemar );
			}

			CurrentDisplayed = bemar;
		}

		public void Show( BemarsFrame bemarsFrame )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaBemarDrawerHover, bemarsFrame.transform, false );
			pizzaBemarDrawerHover.Show( bemarsFrame );
			CurrentDisplayed = bemarsFrame;
		}

		public void Show( PizzaDoughMachineMixerContainer mixer )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaMixerHover, mixer.transform, false );
			pizzaMixerHover.Show( mixer );
			CurrentDisplayed = mixer;
		}

		public void Show( CutterMachine cutterMachine )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaCutterHover, cutterMachine.transform, false );
			pizzaCutterHover.Show( cutterMachine );
			CurrentDisplayed = cutterMachine;
		}

		public void Show( RollingMat rollingMat )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( makiStationHover, rollingMat.transform, false );
			makiStationHover.Show( rollingMat );
			CurrentDisplayed = rollingMat;
		}

		public void Show( NigiriCreationStand nigiriCreationStand )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( nigiriStationHover, nigiriCreationStand.transform, false );
			nigiriStationHover.Show( nigiriCreationStand );
			CurrentDisplayed = nigiriCreationStand;
		}

		public void Show( SushiCuttingMachine target )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( sushiCuttingMachineHover, target.transform, false );
			sushiCuttingMachineHover.Show( target );
			CurrentDisplayed = target;
		}

		public void Show( PizzaSauceMachine termomix )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaTermomixHover, termomix.transform, false );
			pizzaTermomixHover.Show( termomix );
			CurrentDisplayed = termomix;
		}

		public void Show( RiceCooker riceCooker )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( riceCookerHover, riceCooker.transform, false );
			riceCookerHover.Show( riceCooker );
			CurrentDisplayed = riceCooker;
		}

		public void Show( PizzaBase pizza )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaPizzaHover, pizza.transform, false );
			pizzaPizzaHover.Show( pizza );
			CurrentDisplayed = pizza;
		}

		public void Show( PizzaOvenStand oven )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( pizzaOvenHover, oven.transform, false );
			pizzaOvenHover.Show( oven );
			CurrentDisplayed = oven;
		}

		public void Show( PlantPot plantPot )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( shelterPlantPotHover, plantPot.transform, false );
			shelterPlantPotHover.Show( plantPot );
			CurrentDisplayed = plantPot;
		}

		public void Show( LimitedProduct limitedProduct )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			Show( shelterLimitedProduct, limitedProduct.transform, false );
			shelterLimitedProduct.Show( limitedProduct );
			CurrentDisplayed = limitedProduct;
		}

		void Show( Rifle rifle )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = rifle;
			Show( shelterRifleHover, rifle.PhysicsController.MoveRigidbody.position, false );
			shelterRifleHover.Show( rifle );
		}

		void Show( Pipette pipette )
		{
			if ( Game.KitchenServices.KitchenInput.ClickLocked )
			{
				return;
			}

			CurrentDisplayed = pipette;
			Show( pipetteHover, pipette.PhysicsController.MoveRigidbody.position, false );
			pipetteHover.Show( pipette );
		}

		/// <summary>
		/// Fills the pipette panel only when it is not already shown. It neither moves the window
		/// nor changes CurrentDisplayed or CurrentHover.
		/// </summary>
		public void ShowAdditive( Pipette pipette, Transform target )
		{
			if ( pipetteHover.IsShown )
			{
				return;
			}

			pipetteHover.ShowAdditive( pipette, target );
		}

		/// <summary>
		/// Has no click-lock check of its own; it is reached only through Show(DummyMovable), which
		/// already checks.
		/// </summary>
		void Show( Booster booster )
		{
			CurrentDisplayed = booster;
			Show( shelterBoosterHover, booster.transform.position, false );
			shelterBoosterHover.Show( booster );
		}

		void Show( Shelter.Mutants.MutantsLure lure )
		{
			CurrentDisplayed = lure;
			Show( toolWindow, lure.transform.position, false );
			toolWindow.Show( lure );
		}

		/// <summary>
		/// Unlike most public overloads, this and the next three never check the click lock.
		/// </summary>
		public void Show( BoosterSpawnSpot boosterSpawnSpot )
		{
			CurrentDisplayed = boosterSpawnSpot;
			Show( shelterBoosterHover, boosterSpawnSpot.transform.position, false );
			shelterBoosterHover.Show( boosterSpawnSpot );
		}

		public void Show( AmmoSpawner ammoSpawner )
		{
			CurrentDisplayed = ammoSpawner;
			Show( shelterAmmoSpawner, ammoSpawner.transform, false );
			shelterAmmoSpawner.Show();
		}

		public void Show( PopulationInfoHoverable populationInfo )
		{
			CurrentDisplayed = populationInfo;
			Show( shelterMutantsPopulation, populationInfo.transform, false );
			shelterMutantsPopulation.Show();
		}

		public void Show( SeedlingMonster monster )
		{
			// The monster's Owner, not the monster itself, becomes CurrentDisplayed, so Hide
			// compares hovered objects against the owner.
			CurrentDisplayed = monster.Owner;
			Show( shelterMonster, monster.transform, false );
			shelterMonster.Show( monster );
		}

		/// <summary>
		/// Hides every panel before moving, so only the panel the caller fills next stays visible.
		/// UpdatePosition runs before activation so the window never appears at its previous spot
		/// for a frame.
		/// </summary>
		void Show( GUIObjectHover guiObjectHover, Vector3 worldPosition, bool ignorePositionOffset = false )
		{
			CurrentHover = guiObjectHover;
			this.ignorePositionOffset = ignorePositionOffset;
			HideImmediate();
			pos = worldPosition;
			UpdatePosition();
			gameObject.SetActive( true );
			smoothHide = false;
		}

		/// <summary>
		/// The transform's position is read once; the window does not follow the transform if it
		/// moves later.
		/// </summary>
		void Show( GUIObjectHover guiObjectHover, Transform worldPosition, bool ignorePositionOffset = false )
		{
			Show( guiObjectHover, worldPosition.position, ignorePositionOffset );
		}
		#endregion

		/// <summary>
		/// Starts the fade-out only when a panel is current and not forced visible; with no current
		/// panel, the null-conditional comparison is false and nothing happens. Because &amp;&amp;
		/// binds tighter than ||, it fades when the sender is the displayed object, or when neither
		/// the hovered nor the second-hovered object is.
		/// </summary>
		public void Hide( Clickable sender = null )
		{
			if ( CurrentHover?.ShouldForceVisible == false )
			{
				if ( sender == CurrentDisplayed || Game.KitchenServices.KitchenInput.CurrentHovered != CurrentDisplayed && Game.KitchenServices.KitchenInput.secondHovered != CurrentDisplayed )
				{
					smoothHide = true;
				}
			}
		}

		/// <summary>
		/// Acts only when at least one panel reports IsShown. It leaves visibilityPercent and the
		/// window's active state unchanged, so the next Show fades in from the current value.
		/// </summary>
		public void HideImmediate()
		{
			if ( allHovers.Any( x => x.IsShown ) )
			{
				allHovers.ForEach( x => x.Hide() );
				smoothHide = false;
				ignorePositionOffset = false;
			}
		}

		void UpdatePosition()
		{
			// Near-invisible windows snap to the target so a new hover does not glide in from the
			// old spot. Visible ones close 35% of the gap each frame, e.g. a gap of 10 becomes
			// 6.5, then about 4.2.
			if ( canvasGroup.alpha < 0.15f )
			{
				interpolatedPos = pos;
			}
			else
			{
				interpolatedPos = Vector3.Lerp( interpolatedPos, pos, 0.35f );
			}

			Vector2 offset = ignorePositionOffset ? Vector2.zero : posOffset;
			// Viewport coordinates run 0..1 from the bottom-left of the camera view, and the
			// canvas size scales them into canvas units below.
			Vector2 pos2DViewport = Camera.main.WorldToViewportPoint( interpolatedPos );

			#region smarter positioning
			float left, right, top, bottom;
			Vector2 bottomRightCornerPos = Vector2.zero;
			if ( CurrentHover != null )
			{
				// Estimates the panel's corners in canvas units from the bottom-left: top-left
				// from the panel Position, the offset and the scaled viewport point, and
				// bottom-right by adding Width and subtracting Height.
				Vector2 topLeftCornerPos = CurrentHover.Position + offset + pos2DViewport * CanvasRect.sizeDelta;
				Vector2 cornerpos = topLeftCornerPos + new Vector2( CurrentHover.Width, -CurrentHover.Height );

				left = -topLeftCornerPos.x;
				// Clamping between 0 and its own magnitude keeps only a positive overflow, so each
				// side distance is zero while the panel is inside the canvas.
				left = Mathf.Clamp( left, 0, Mathf.Abs( left ) );
				right = cornerpos.x - CanvasRect.sizeDelta.x;
				right = Mathf.Clamp( right, 0, Mathf.Abs( right ) );
				top = topLeftCornerPos.y - CanvasRect.sizeDelta.y;
				top = Mathf.Clamp( top, 0, Mathf.Abs( top ) );
				bottom = -cornerpos.y;
				bottom = Mathf.Clamp( bottom, 0, Mathf.Abs( bottom ) );

				// bottomRightCornerPos holds the correction shift. A right overflow wins over a
				// left one and a top overflow over a bottom one. Example: a right corner at x =
				// 2000 on a 1920-wide canvas gives right = 80 and a shift of -80.
				bottomRightCornerPos.x = right > 0 ? -right : left;
				bottomRightCornerPos.y = top > 0 ? -top : bottom;
			}
			#endregion
			Vector2 sizeDelta = CanvasRect.sizeDelta;
			// Anchored position is relative to the canvas centre. Example: viewport (0.75, 0.5) on
			// a 1920×1080 canvas gives (480, 0) before the offset and correction are added.
			Vector2 pos2Danchored = new Vector2( (pos2DViewport.x - 0.5f) * sizeDelta.x, (pos2DViewport.y - 0.5f) * sizeDelta.y ) + offset + bottomRightCornerPos;
			myRectTransform.anchoredPosition = pos2Danchored;
		}

		public void Show( Clickable target )
		{
			// Only public instance methods are searched, so the private Rifle, Pipette, Booster
			// and lure overloads can never be selected here.
			var showMethods = typeof(GUIHoverWindow).GetMethods( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance );

			Type clickableType = target.GetType();
			System.Reflection.MethodInfo method = null;
			System.Reflection.ParameterInfo[] parameters = null;
			Type currentMostMatchingType = null;

#region determine what method should be invoked
			foreach ( var m in showMethods )
			{
				if ( m.Name != nameof( Show ) )
				{
					continue;
				}

				var prs = m.GetParameters();
				if ( prs == null || prs.Length == 0 )
				{
					continue;
				}

				var p = prs[0].ParameterType;
				// Skips this method itself, whose first parameter is Clickable, to avoid recursing
				// forever.
				if ( p.Equals( typeof(Clickable) ) == true )
				{
					continue;
				}

				// An exact type match with one parameter ends the search at once. An exact match
				// with two parameters is kept, but the search continues in case a one-parameter
				// exact overload exists.
				if ( p.Equals( clickableType ) )
				{
					method = m;
					parameters = prs;
					currentMostMatchingType = p;
					if ( prs.Length == 1 )
					{
						break;
					}
				}
				else if ( p.IsAssignableFrom( clickableType ) )
				{
					// A base-type overload replaces the current choice when none is chosen yet,
					// when it is more derived than the current choice, or when it has the same
					// type with fewer parameters. A less derived type never displaces an exact
					// match.
					if ( currentMostMatchingType == null || ( currentMostMatchingType != p && currentMostMatchingType.IsAssignableFrom( p ) ) || ( currentMostMatchingType == p && prs.Length < parameters.Length ) )
					{
						currentMostMatchingType = p;
						method = m;
						parameters = prs;
					}
				}
			}
#endregion

			try
			{
				// If no overload matched, parameters is still null here, and the resulting
				// exception is caught and logged below.
				if ( parameters.Length == 1 )
				{
					method.Invoke( this, new object[] { target } );
				}
				else if ( parameters.Length == 2 )
				{
					if ( parameters[1].ParameterType.Equals( typeof(Transform) ) == true )
					{
						// Overloads that take a snap Transform get the target's own transform.
						method.Invoke( this, new object[] { target, target.transform } );
					}
					else
					{
						// Any other second parameter receives null. Reflection turns that into
						// zero for a value type such as the filling quantity and into a null list
						// for the multi-part product overload.
						method.Invoke( this, new object[] { target, null } );
					}
				}
				else
				{
					Debug.LogError( $"Not enough params to call MethodBase.Invoke() in \n{this} \nfor type {clickableType}." );
				}
			}
			catch ( Exception e )
			{
				// Exceptions thrown inside the invoked overload arrive wrapped by reflection and
				// are only logged, never rethrown.
				Debug.LogException( e );
			}
		}
	}
}
