/*
 * A row for an active order that adds an info button and a reroll button on top of the timed order
 * element. SetData stores the detail and reroll callbacks, shows the reroll button only while the
 * reroll perk is unlocked, enables it only when the perk can be used, and hides the bottom panel
 * in sandbox mode.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.PhoneUI
{
	[AddComponentMenu("UI Pizza Active Order Element")]
	public class ActiveOrderElement : OrderElementWithTimeCounter
	{
		[SerializeField]
		private Button infoButton;

		[SerializeField]
		private Button rerollButton;

		[SerializeField]
		private GameObject bottomPanel;

		public Action<PizzaOrder> ShowDetails { get; private set; }

		public Action<PizzaOrder> RerollOrder { get; private set; }

		public Button InfoButton => infoButton;

		public void SetData(PizzaOrder order)
		{
			// Reuses the callbacks stored by an earlier three-argument call; they are null if none
			// was made, and the click handlers then do nothing.
			SetData(order, ShowDetails, RerollOrder);
		}

		public void SetData(PizzaOrder order, Action<PizzaOrder> showDetails, Action<PizzaOrder> rerollOrder)
		{
			base.SetData(order);
			ShowDetails = showDetails;
			RerollOrder = rerollOrder;
			// When the perk is not found, the reroll button keeps whatever state it had.
			if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
			{
				rerollButton.gameObject.SetActive(perk.IsUnlock);
				rerollButton.interactable = perk.CanBeUse;
			}

			if (Singleton<GameManager>.Me.IsSandboxMode && bottomPanel.IsNotNull())
			{
				bottomPanel.gameObject.SetActive(false);
			}
		}

		protected override void Awake()
		{
			base.Awake();
            // Listeners are added once here; SetData only swaps the actions they invoke.
            infoButton.onClick.AddListener(ShowDetailsAction);
            rerollButton.onClick.AddListener(RerollOrderAction);
		}

		private void ShowDetailsAction()
		{
			ShowDetails?.Invoke(Order);
		}

		private void RerollOrderAction()
		{
			RerollOrder?.Invoke(Order);

            // Once the reroll used up the perk, joystick focus moves to the info button so it does
            // not rest on a reroll button that can no longer act.
            if (Game.Input.JoystickControl && SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk) && perk.CanBeUse == false)
            {
                EventSystem.current.SetSelectedGameObject(infoButton.gameObject);
            }
        }
    }
}
