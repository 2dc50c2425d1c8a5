/*
 * Phone app screen with details of a served dish: name, rating, XP, money, optional time and a
 * list of component rows. Show gets the view from the phone, fills it through
 * PrepareRecipeDetails, then either shows it inside the already open orders app or force-opens
 * that app on it. The info button and a joystick shortcut open recipe details for the current
 * data, and returning from them reopens this view with the same data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System;
using Baking.GUI.PhoneUI;
using Sushi.GUI.Phone.RecipeDetails;

namespace Sushi.GUI.Phone.Orders.DetailsView
{
	public class SushiOrderDetailsAppView : MobileAppView
	{
		[System.Serializable]
		private class ComponentDetailsList : UIContentPanelWithSeparators<SushiOrderDetailsAppView, GUIDishComponent, DishComponentData>
		{
			protected override void SetData(GUIDishComponent uiElement, DishComponentData dataElement)
			{
				uiElement.SetData(dataElement);
			}
		}

		[Header("Sushi Order Details")]

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button infoButton;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI dishNameLabel;

		[SerializeField]
		private GUISushiDishRatingControl dishRatingControl;

		[SerializeField]
		private TMP_Text xpLabel;

		[SerializeField]
		private TMP_Text moneyLabel;

		[SerializeField]
		private GameObject timeObject;

		[SerializeField]
		private TMP_Text timeLabel;

		[SerializeField]
		private Scrollbar scrollbar;

		[SerializeField]
		private GameObject detailsSeparator;

		[SerializeField]
		private ComponentDetailsList detailsList;

		private DishDetailsViewData data;


		public DishDetailsViewData Data => data;
		protected override bool ShouldDisplayVirtualCursor => false;

		protected override void Start()
		{
			base.Start();
			backButton.onClick.AddListener(() => Back());
			infoButton.onClick.AddListener(ShowRecipeInfo);

			// Both templates are hidden so only spawned rows and separators appear.
			detailsList.SeparatorPrefab.gameObject.SetActive(false);
			detailsList.ObjectPrefab.gameObject.SetActive(false);
		}

		public void PrepareRecipeDetails(DishDetailsViewData data)
		{
			this.data = data;
			// The info button appears only when a sushi set exists, since recipe details are built
			// from it.
			infoButton.gameObject.SetActive(data.CanDisplayRecipeDetails);

			dishNameLabel.text = data.DishLocId;
			dishRatingControl.Show(data.Rating);
			xpLabel.text = data.XpReward.ToString();
			moneyLabel.text = data.MoneyReward.ToString();

			timeObject.SetActive(data.HasTime);
			if(data.HasTime)
			{
				timeLabel.text = GUIOrderTile.FormatTime(data.Time);
			}
			// The separator above the list is hidden when there are no component rows.
			detailsSeparator.SetActive(data.Components.Count > 0);

			detailsList.UpdateView(data.Components);
		}

		protected override void OnShowView()
		{
			base.OnShowView();
			if(Game.Input.JoystickControl)
			{
				// With joystick control, selection starts on the list's scrollbar.
				EventSystem.current.SetSelectedGameObject(scrollbar.gameObject);
			}
		}

		public static void Show(DishDetailsViewData data, Action customOnBack = null)
		{
			SushiOrderDetailsAppView detailsView = PhoneController.Me.GetView<SushiOrdersApp, SushiOrderDetailsAppView>();
			detailsView.PrepareRecipeDetails(data);
			// A null argument still overwrites any callback left by an earlier Show.
			detailsView.CustomActionOnBack = customOnBack;

			// If the orders app is already open the view is shown in place; otherwise the app is
			// force-opened straight onto this view.
			if(PhoneController.Me.CurrentApp is SushiOrdersApp)
			{
				detailsView.Show(true);
			}
			else
			{
				PhoneController.Me.ForceOpenApp<SushiOrdersApp, SushiOrderDetailsAppView>();
			}
		}

		/// <summary>
		/// Joystick shortcut for the info button. It only works when CanDisplayRecipeDetails is set.
		/// </summary>
		private void Update()
		{
			if(Active && data.CanDisplayRecipeDetails && Game.Input.JoystickControl && Game.Input.UIAccept.GetButtonDown(true, "DLC_Sushi_Gacha_Input_ShowDetails"))
			{
				ShowRecipeInfo();
			}
		}

		private void ShowRecipeInfo()
		{
			RecipeDetailsView.Show(data.RecipeDetailsData, ReturnFromRecipeDetails);
		}

		/// <summary>
		/// Needs no instance: reopening the orders app on this view shows the data kept in the data
		/// field.
		/// </summary>
		private static void ReturnFromRecipeDetails()
		{
			PhoneController.Me.ForceOpenApp<SushiOrdersApp, SushiOrderDetailsAppView>();
		}
	}
}
