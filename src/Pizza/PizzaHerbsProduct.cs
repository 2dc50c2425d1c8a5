/*
 * A kitchen product that can start pizza decoration and describes itself to the decoration UI. Its
 * decoration ID is either its own product ID or a configured override, and the UI name key, icon
 * and in-hand quantity all come from that ID's product group. Each frame, a press of the special
 * action while hovering starts decoration through the flow manager, but only when the product is
 * not being carried, the player is not locked at a decoration stand, and nothing is moving. Hover
 * output goes to the decorate window while the player is locked at a decoration stand, and to the
 * general hover window otherwise.
 */
using CS.GUI;
using Pizza.Decoration;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class PizzaHerbsProduct : Product, IPizzaDecorationInputProvider, IUIPizzaDecorateElement
	{
		[SerializeField]
		private bool useCustomDecorationProductID;
		[SerializeField]
		private int decorationProductID;
		[SerializeField]
		private bool dontUseInDecorationProcess;

		/// <summary>
		/// For example, with the override off, a product with ID 7 decorates as product 7.
		/// </summary>
		public int DecorationProductId => this.useCustomDecorationProductID ? this.decorationProductID : this.ID;
		public bool IsRememberedByDecorationStand => true;
		public bool IsEmpty => false;
		public bool CanEnterDecoration
		{
			get
			{
				if (this.dontUseInDecorationProcess)
				{
					return false;
				}

				// Entry needs empty hands and no running move action; the same checks guard the
				// input in Update.
				if (Player.Me.ActiveMovable == null
					&& !Singleton<ActionsManager>.Me.SomethingIsMoving
				)
				{
					// The result is read through the chained null checks, so a missing container
					// or flow manager yields false here.
					return Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>()?.HasAnyPizza == true;
				}

				return false;
			}
		}

		public bool DecorateEnabled
		{
			get
			{
				return !this.dontUseInDecorationProcess;
			}
		}

		/// <summary>
		/// For example, decoration ID 7 gives the key "product_7".
		/// </summary>
		public string DecorateNameKey => "product_" + DecorationProductId;

		public Sprite DecorateIcon
		{
			get
			{
				ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(this.DecorationProductId);
				return productGroup != null
					? productGroup.icon
					: null;
			}
		}

		public Color DecorateIconColor => Color.white;

		public bool DecorateUseCustomIcon => false;

		public string DecorateInBemarValue => "-";
		public string DecorateBemarCapacity => "-";

		public string DecorateInHandValue
		{
			get
			{
				ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(this.DecorationProductId);
				// Shows the product group's stock quantity, or "-" if no group exists for the
				// decoration ID.
				return productGroup != null
					? productGroup.stats.quantity.ToString()
					: "-";
			}
		}

		/// <summary>
		/// Implements the interface member explicitly with the component's own GameObject.
		/// </summary>
		GameObject IPizzaDecorationInputProvider.gameObject => base.gameObject;

		public void Update()
		{
			if (!this.dontUseInDecorationProcess
				&& IsHovered
				&& !IsAttachedToMovableInHand
				&& Stand.LockedStand.IsNot<PizzaDecorationStand>()
				&& Game.Input.SpecialAction.GetButtonDown(true, PizzaDecorationStand.standEnterLocID)
				&& Player.Me.ActiveMovable == null
				&& !Singleton<ActionsManager>.Me.SomethingIsMoving
			)
			{
				PizzaDecorationFlowManager flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
				// Does nothing when the flow manager or its container is not available.
				flowManager?.EnterDecorationFromInputProvider(this);
			}
		}

		protected override void sendInfoToHoverWindow()
		{
			if (Stand.LockedStand is PizzaDecorationStand)
			{
				GUIKitchen.Me.pizzaDecorateWindow.Hover(this);
			}
			else
			{
				GUIKitchen.Me.hoverWindow.Show(this);
			}
		}

		protected override void hideHoverWindow()
		{
			// Also clears the decorate window's hover, which sendInfoToHoverWindow filled while
			// the player was at a decoration stand.
			base.hideHoverWindow();

			if (Stand.LockedStand is PizzaDecorationStand)
			{
				GUIKitchen.Me.pizzaDecorateWindow.HideHover();
			}
		}

		public PizzaDecorationInputSystemType GetInputType()
		{
			return PizzaDecorationInputSystemType.Spice;
		}

		public void AfterOnPizzaPlace()
		{

		}
	}
}
