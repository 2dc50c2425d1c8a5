/*
 * Confirmation dialog for a fast delivery, showing the delivery time and total cost and running
 * one of two caller-supplied callbacks. Show stores the callbacks and activates the object. Both
 * buttons and HandleInput route to Confirm or Cancel, each of which invokes its callback and then
 * hides the dialog, clearing both callbacks.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
	public class GUIFastDeliveryConfirmPopup : MonoBehaviour
	{
		private Action confirmAction;

		private Action cancelAction;

		[SerializeField]
		private Button confirmButton;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private TMP_Text deliveryTimeText;

		[SerializeField]
		private TMP_Text costText;

		public bool IsActive => base.gameObject.activeSelf;

		private void Awake()
		{
			confirmButton.onClick.AddListener(Confirm);
			cancelButton.onClick.AddListener(Cancel);
		}

		/// <summary>
		/// Time is shown as minutes:seconds without hours. Cost uses "N0", a whole number with
		/// group separators in the current culture, e.g. 1234.6 becomes "1,235" in English.
		/// </summary>
		public void Show(Action confirmAction, Action cancelAction, float deliveryTime, float totalCost)
		{
			this.confirmAction = confirmAction;
			this.cancelAction = cancelAction;
			base.gameObject.SetActive(value: true);
			TimeSpan timeSpan = TimeSpan.FromSeconds(deliveryTime);
			deliveryTimeText.text = $"{timeSpan.Minutes:0}:{timeSpan.Seconds:00}";
			costText.text = totalCost.ToString("N0");
		}

		/// <summary>
		/// Not called from here, so the owner must poll it each frame while the popup is open.
		/// </summary>
		public void HandleInput()
		{
			if (Game.Input.UIAccept2.GetButtonDown(showLabel: false))
			{
				Confirm();
			}
			else if (Game.Input.UICancel.GetButtonDown(showLabel: false))
			{
				Cancel();
			}
		}

		private void Hide()
		{
			// Clearing both callbacks keeps a later press from re-running an old action.
			confirmAction = null;
			cancelAction = null;
			base.gameObject.SetActive(value: false);
		}

		private void Cancel()
		{
			// The callback runs before Hide, so it still sees the popup as active.
			cancelAction?.Invoke();
			Hide();
		}

		private void Confirm()
		{
			confirmAction?.Invoke();
			Hide();
		}
	}
}
