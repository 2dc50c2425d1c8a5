/*
 * Makes the rolling pin clickable: when it is hovered and entry is possible, Update queries the
 * left-click input with the stand-enter localisation ID. A click enters decoration with the pin as
 * the input provider, which needs a dough and an empty-handed player.
 */
using UnityEngine;
using Pizza.Decoration;

namespace Pizza
{
	[RequireComponent(typeof(RollingPin))]
	public class RollingPinClickableComponent : Clickable
	{
		[SerializeField] private PizzaDecorationFlowManager decorationManager;

		private RollingPin pin;

		public bool CanEnterDecoration
		{
			get
			{
				return this.pin != null && this.decorationManager != null && this.decorationManager.HasAnyPizzadough && Player.Me?.ActiveMovable == null;
			}
		}

		public override void Awake()
		{
			base.Awake();
			// RequireComponent guarantees a RollingPin on the same GameObject.
			this.pin = this.GetComponent<RollingPin>();
		}

		private void Update()
		{
			if (IsHovered && this.CanEnterDecoration)
			{
				Game.Input.LeftClick.GetButtonDown(true, PizzaDecorationStand.standEnterLocID);
			}
		}

		public override void OnLeftClick()
		{
			if (this.CanEnterDecoration)
			{
				this.decorationManager.EnterDecorationFromInputProvider(this.pin);
			}
		}
	}
}
