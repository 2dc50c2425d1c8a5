/*
 * Perk selection window. It spawns one skip item per perk point and one item for each unlockable
 * perk. Selections spend points, and when no points are left a new choice replaces the oldest
 * selection. Confirming closes the window and then unlocks or skips each selected item. Joystick
 * navigation is wired as a two-column grid, and a controller-change handler is attached only while
 * the window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GuiPerksScreen : GUIGenericWindow
	{
		[Header("GUI Perks Screen")]
		[SerializeField]
		private GUIPerkItem prefabPerkItem;

		[SerializeField]
		private RectTransform content;

		[SerializeField]
		private RectTransform viewport;

		[SerializeField]
		private RectTransform rtBottom;

		[SerializeField]
		private RectTransform rtTop;

		[Header("Skillpoints perk data")]
		[SerializeField]
		private GUIPerkItem skillpointsPerk;

		[SerializeField]
		private Sprite spIcon;

		[SerializeField]
		private string spLocalizationKey;

		[SerializeField]
		private TMPPack headerText;

		[SerializeField]
		private GUIJoystickScrollViewUpdater joystickScrollViewUpdater;

		private List<GUIPerkItem> spawnedPerkItems = new List<GUIPerkItem>();

		private List<GUIPerkItem> spawnedSkillPointsPerkItems = new List<GUIPerkItem>();

		/// <summary>
		/// Kept in selection order. Index 0 is the oldest selection and is the one replaced first.
		/// </summary>
		private List<GUIPerkItem> selectedPerks = new List<GUIPerkItem>();

		private Action onExitView;

		private bool initialized;

		/// <summary>
		/// The window opens only while at least one perk point is unspent.
		/// </summary>
		protected override bool CanBeShown => TemporalSingleton<SkillSystem>.Me.PerkPoints > 0;

		protected override bool ShouldHideCursorForJoystick => true;

		public override void OpenWindow()
		{
			base.OpenWindow();
			// Runs only when the base class actually opened the window. Removing the handler
			// before adding it stops repeated opens from stacking duplicate subscriptions.
			if (IsActive)
			{
				Init();
				PrepareView();
				Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
				Game.Input.OnControllerChanged += MeOnOnControllerChanged;
			}
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
		}

		private void Init()
		{
			if (!initialized)
			{
				initialized = true;
				SetSkillpointsPerk();
				SetExitAction();
			}
		}

		private void SetExitAction()
		{
			// Delegates in a multicast run in the order they were added, so CloseWindow runs
			// before BuyPerks.
			onExitView = CloseWindow;
			onExitView += BuyPerks;
		}

		private void SetSkillpointsPerk()
		{
			skillpointsPerk.SetClickAction(SelectPerk);
			// The description key is the name key with "_desc" appended.
			skillpointsPerk.SetData(spIcon, spLocalizationKey, spLocalizationKey + "_desc");
		}

		private void PrepareView()
		{
			PrepareHeaderText();
			SpawnPerkItems();
			SetPadNavigation();
			SelectDefaultPerk();
			Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
		}

		private void PrepareHeaderText()
		{
			if ((bool)headerText)
			{
				int perkPoints = TemporalSingleton<SkillSystem>.Me.PerkPoints;
				// For example, 1 point gives "ui_choose_1_perk" and 4 points give
				// "ui_choose_4_perks". Anything above 10 uses the generic key, and 0 also falls
				// into the numbered branch.
				if (perkPoints == 1)
				{
					headerText.SetTextID("ui_choose_" + perkPoints + "_perk");
				}
				else if (perkPoints <= 10)
				{
					headerText.SetTextID("ui_choose_" + perkPoints + "_perks");
				}
				else
				{
					headerText.SetTextID("ui_choose_perks");
				}
			}
		}

		private void SpawnPerkItems()
		{
			// Items from the previous opening are destroyed, except the template skip item, which
			// is reused as the first entry.
			foreach (GUIPerkItem spawnedPerkItem in spawnedPerkItems)
			{
				if (spawnedPerkItem != skillpointsPerk)
				{
					UnityEngine.Object.Destroy(spawnedPerkItem.gameObject);
				}
			}
			spawnedPerkItems.Clear();
			spawnedSkillPointsPerkItems.Clear();
			spawnedPerkItems.Add(skillpointsPerk);
			spawnedSkillPointsPerkItems.Add(skillpointsPerk);
			// The template plus PerkPoints - 1 copies gives one skip item per point. With 3
			// points, that is the template and 2 clones.
			for (int i = 0; i < TemporalSingleton<SkillSystem>.Me.PerkPoints - 1; i++)
			{
				GUIPerkItem skipItem = UnityEngine.Object.Instantiate(skillpointsPerk, content);
				skipItem.SetClickAction(SelectPerk);
				spawnedPerkItems.Add(skipItem);
				spawnedSkillPointsPerkItems.Add(skipItem);
			}
			foreach (BasicPerk item in TemporalSingleton<SkillSystem>.Me.GetAllAvailbleToUnlockPerks())
			{
				GUIPerkItem perkItem = UnityEngine.Object.Instantiate(prefabPerkItem, content);
				perkItem.SetData(item);
				perkItem.SetClickAction(SelectPerk);
				spawnedPerkItems.Add(perkItem);
			}
		}

		private void SetPadNavigation()
		{
			List<GUIPerkItem> navigableItems = new List<GUIPerkItem>();
			navigableItems.Add(skillpointsPerk);
			navigableItems.AddRange(spawnedPerkItems);
			// Links form a two-column grid: left and right step by one, up and down by two. For
			// item 3, right goes to 4, down to 5, left to 2 and up to 1.
			for (int i = 0; i < navigableItems.Count; i++)
			{
				Navigation navigation = default(Navigation);
				navigation.mode = Navigation.Mode.Explicit;
				if (i + 1 < navigableItems.Count)
				{
					navigation.selectOnRight = navigableItems[i + 1].MyButton;
				}
				if (i + 2 < navigableItems.Count)
				{
					navigation.selectOnDown = navigableItems[i + 2].MyButton;
				}
				if (i - 1 >= 0)
				{
					navigation.selectOnLeft = navigableItems[i - 1].MyButton;
				}
				if (i - 2 >= 0)
				{
					navigation.selectOnUp = navigableItems[i - 2].MyButton;
				}
				navigableItems[i].MyButton.navigation = navigation;
			}
		}

		/// <summary>
		/// Selecting every skip item spends all the points up front. With 3 points, the count goes
		/// 3 → 0. A later real perk pick then replaces the oldest skip.
		/// </summary>
		private void SelectDefaultPerk()
		{
			foreach (GUIPerkItem spawnedSkillPointsPerkItem in spawnedSkillPointsPerkItems)
			{
				SelectPerk(spawnedSkillPointsPerkItem);
			}
			EventSystem.current.SetSelectedGameObject(skillpointsPerk.gameObject);
		}

		/// <summary>
		/// Clicking a selected item deselects it and refunds a point. With points left, the item is
		/// selected and a point is spent. With none left, the oldest selection is dropped for the
		/// new item and the count is unchanged.
		/// </summary>
		private void SelectPerk(GUIPerkItem perkItem)
		{
			if (selectedPerks.Contains(perkItem))
			{
				perkItem.SetSelected(state: false);
				selectedPerks.Remove(perkItem);
				TemporalSingleton<SkillSystem>.Me.PerkPoints++;
				return;
			}
			if (TemporalSingleton<SkillSystem>.Me.PerkPoints > 0)
			{
				selectedPerks.Add(perkItem);
				TemporalSingleton<SkillSystem>.Me.PerkPoints--;
				{
					foreach (GUIPerkItem spawnedPerkItem in spawnedPerkItems)
					{
						if (spawnedPerkItem == perkItem)
						{
							spawnedPerkItem.SetSelected(state: true);
							break;
						}
					}
					return;
				}
			}
			// Nothing happens when there are no points and nothing is selected to replace.
			if (selectedPerks.Count == 0)
			{
				return;
			}
			GUIPerkItem oldestSelected = selectedPerks[0];
			oldestSelected.SetSelected(state: false);
			selectedPerks.Remove(oldestSelected);
			selectedPerks.Add(perkItem);
			foreach (GUIPerkItem spawnedPerkItem in spawnedPerkItems)
			{
				if (spawnedPerkItem == perkItem)
				{
					spawnedPerkItem.SetSelected(state: true);
					break;
				}
			}
		}

		private void UpdateScrollView(RectTransform top, RectTransform bottom)
		{
			// Shifts content by the negative overflow. If the bottom item sits 15 units below the
			// lower marker, content moves up 15. The same logic moves content down when the top
			// item rises more than 10 units above the upper marker.
			float bottomOverflow = bottom.position.y - rtBottom.position.y;
			float topOverflow = top.position.y - rtTop.position.y;
			if (bottomOverflow < -10f)
			{
				content.transform.Translate(new Vector3(0f, 0f - bottomOverflow));
			}
			else if (topOverflow > 10f)
			{
				content.transform.Translate(new Vector3(0f, 0f - topOverflow));
			}
		}

		private void BuyPerks()
		{
			foreach (GUIPerkItem selectedPerk in selectedPerks)
			{
				// Real perks are unlocked and their IDs saved. Skip items call SkipChoosePerk and
				// record the fixed ID 7777 instead.
				if (!spawnedSkillPointsPerkItems.Contains(selectedPerk))
				{
					selectedPerk.Perk.Unlock();
					TemporalSingleton<SkillSystem>.Me.SaveBoughtPerkID(selectedPerk.Perk.ID);
				}
				else
				{
					TemporalSingleton<SkillSystem>.Me.SkipChoosePerk();
					TemporalSingleton<SkillSystem>.Me.SaveBoughtPerkID(7777);
				}
			}
			// Clearing the list stops the next opening from seeing purchases that are already
			// done.
			selectedPerks.Clear();
		}

		public void BuyAndExitViewAction()
		{
			if (onExitView != null)
			{
				onExitView();
			}
		}

		private void Update()
		{
			// Input is handled only once the window is fully visible. The joystick scroll updater
			// receives every spawned item so it can keep the selected one in view.
			if (FullyVisible)
			{
				if (Game.Input.Accept.GetButtonDown())
				{
					BuyAndExitViewAction();
				}
				if (Game.Input.JoystickControl)
				{
					joystickScrollViewUpdater.Update(spawnedPerkItems.Select((GUIPerkItem x) => x.gameObject));
				}
			}
		}

		private void MeOnOnControllerChanged(ControllerType controllerType)
		{
			// When switching to a joystick, selection jumps to the first item, which is the
			// template skip item.
			if (controllerType == ControllerType.Joystick && spawnedPerkItems.Any())
			{
				EventSystem.current.SetSelectedGameObject(spawnedPerkItems.First().gameObject);
			}
		}
	}
}
