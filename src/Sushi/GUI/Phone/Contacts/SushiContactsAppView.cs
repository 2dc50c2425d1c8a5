/*
 * Contacts phone app view. Each time it is shown, it refreshes the level and belt labels and the
 * mastery bar. It then splits every configured supplier into unlocked and locked lists, with one
 * tile per product the supplier has unlocked. Clicking any tile opens the shop app on its fish tab
 * and sets the shop's back action to reopen this view. Under joystick control, Update keeps the
 * first active tile selected so the scroll view can follow it.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.GUI;
using Sushi.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Contacts
{
	public class SushiContactsAppView : MobileAppView
	{
		[Header("Contacts App View")]
		[SerializeField]
		private TMP_Text levelLabel;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI colorLabel;

		[SerializeField]
		private GUIFishermanTileList unlockedList;

		[SerializeField]
		private GUIFishermanTileList lockedList;

		[SerializeField]
		private GUIMasteryProgressBar progressBar;

		[SerializeField]
		private VerticalLayoutGroup contentLayoutGroup;

		private readonly List<FishermanTileData> unlocked = new List<FishermanTileData>();
		private readonly List<FishermanTileData> locked = new List<FishermanTileData>();

		/// <summary>
		/// Spacing saved while the unlocked list is empty. It stays zero until that first happens.
		/// </summary>
		private float previousSpacing;

		/// <summary>
		/// One cached delegate, created in InitView and shared by all tiles, so building tiles does
		/// not convert the method group to a new delegate each time.
		/// </summary>
		private Action onTileClickedAction;

		protected override bool ShouldDisplayVirtualCursor => false;
		
		protected override void InitView()
		{
			base.InitView();
			
			onTileClickedAction = OnTileClicked;
			
			// The object prefab is the prefab from which the instance is made, so deactivate it, or we would see an empty tile
			unlockedList.ObjectPrefab.gameObject.SetActive(false);
			lockedList.ObjectPrefab.gameObject.SetActive(false);
		}
		
		protected override void OnShowView()
		{
			base.OnShowView();
			
			levelLabel.text = Game.CurrentSushiGameService.PlayerStats.CurrentLevel.ToString();
			colorLabel.text = Game.CurrentSushiGameService.PlayerStats.AchievedBelt.LocId();
			
			progressBar.UpdateState();
				
			IReadOnlyList<FishSupplier> allSuppliers = Game.Configurations.Sushi.Progression.Suppliers;
			SushiPlayerStats playerStats = Game.CurrentSushiGameService.PlayerStats;
				
			// Both lists are rebuilt from scratch on every show, so suppliers unlocked since the
			// last visit are picked up.
			unlocked.Clear();
			locked.Clear();
			
			foreach (FishSupplier supplier in allSuppliers)
			{
				if (playerStats.IsSupplierUnlocked(supplier))
					AddSupplierData(supplier, unlocked);
				else
					AddSupplierData(supplier, locked);
			}
			
			// With nothing unlocked, the layout spacing is saved and set to 0 so the empty
			// unlocked section leaves no gap. It is restored once unlocked tiles appear again.
			// While previousSpacing is 0, the restore branch does nothing.
			if (unlocked.Count == 0 && contentLayoutGroup.spacing != 0)
			{
				previousSpacing = contentLayoutGroup.spacing;
				contentLayoutGroup.spacing = 0;
			}
			else if (unlocked.Count > 0 && previousSpacing != 0)
			{
				contentLayoutGroup.spacing = previousSpacing;
			}

			unlockedList.UpdateView(unlocked);
			lockedList.UpdateView(locked);
		}
		
		private void AddSupplierData(FishSupplier supplier, List<FishermanTileData> targetList)
		{
			// A supplier with several unlocked products gets one tile per product. A supplier with
			// none adds no tile at all.
			foreach (int productId in supplier.UnlockedProductIds)
			{
				targetList.Add(new FishermanTileData(supplier, onTileClickedAction, productId));
			}
		}
		
		private void Update()
		{
			if (Active && Game.Input.JoystickControl)
			{
				// Prefers the first unlocked tile and falls back to the locked list when the
				// unlocked list has no active element.
				MonoBehaviour uiElement = unlockedList.FirstActiveElement;
				
				if (uiElement == null)
				{
					uiElement = lockedList.FirstActiveElement;
				}
				
				GUIJoystickScrollViewUpdater.UpdateSelected(scrollRect, uiElement);
			}
		}
		
		private static void OnTileClicked()
		{
			SushiShopAppView shopAppView = PhoneController.Me.GetView<SushiShopApp, SushiShopAppView>();
			
			// Set before the shop opens, so backing out of the shop reopens contacts.
			shopAppView.CustomActionOnBack = ReturnFromShop;
			shopAppView.DisplayTab(ShopTab.Fish);
			PhoneController.Me.ForceOpenApp<SushiShopApp, SushiShopAppView>();
		}
		
		private static void ReturnFromShop()
		{
			PhoneController.Me.ForceOpenApp<SushiContactsApp, SushiContactsAppView>();
		}
	}
}
