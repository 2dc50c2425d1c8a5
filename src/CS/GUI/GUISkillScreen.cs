/*
 * Shows the player's accessible skills as a selectable list that works with a gamepad, and lets
 * them spend skill points on the selected one. Each time the window opens, the item list is
 * rebuilt, neighbouring buttons are linked for up and down navigation, the first item is selected
 * and scrolled into view, and the points text is refreshed. The exit and upgrade delegates are
 * wired only on the first open. An upgrade upgrades the selected skill, then refreshes the points
 * text, every item and the selected item's description. The Accept button closes the window.
 */
namespace CS.GUI
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class GuiSkillScreen : GUIGenericWindow
	{
		[SerializeField]
		private SelectableGUISkillItem prefabSkillItem;
		[SerializeField]
		private RectTransform content;
		[SerializeField]
		private RectTransform viewport;
		[SerializeField]
		private Text txtSkillPoints;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI btnNextLabel;
		[SerializeField]
		private RectTransform rtTop;
		[SerializeField]
		private RectTransform rtBottom;
		private List<GUISkillItem> spawnedSkillItems = new List<GUISkillItem>();
		private GUISkillItem selectedSkill;
		private Action onExitView;
		private Action onSkillUpgrade;
		private bool initialized = false;

		/// <summary>
		/// The window opens only with at least one skill point and at least one accessible skill.
		/// SelectDefaultSkill depends on the second condition because it indexes the first spawned
		/// item.
		/// </summary>
		protected override bool CanBeShown => LanleTix.TemporalSingleton<SkillSystem>.Me.SkillPoints > 0 && LanleTix.TemporalSingleton<SkillSystem>.Me.GetAllAccessibleSkills().Count > 0;

		protected override bool ShouldHideCursorForJoystick => true;

		public override void OpenWindow()
		{
			base.OpenWindow();
			Init();
			PrepareView();
		}

		public void UpgradeSkillAction()
		{
			if (onSkillUpgrade != null)
			{
				onSkillUpgrade.Invoke();
			}
		}

		public void ExitViewAction()
		{
			if (onExitView != null)
			{
				onExitView.Invoke();
			}
		}

		private void Init()
		{
			// The flag makes the delegate wiring happen once per instance, although PrepareView
			// still runs on every open.
			if (initialized) return;
			initialized = true;
			SetExitAction();
			SetUpgradeAction();
		}
		private void SetExitAction()
		{
			onExitView = CloseWindow;
		}

		private void SetUpgradeAction()
		{
			// The first assignment uses = so any earlier chain is replaced rather than extended.
			// The upgrade runs before the refreshes so they read the new points and skill state.
			onSkillUpgrade = UpgradeSkill;
			onSkillUpgrade += RefreshAvailablePoints;
			onSkillUpgrade += RefreshSkillItems;
			onSkillUpgrade += RefreshSelectedSkillItemDescription;
		}

		private void PrepareView()
		{
			SpawnSkillItems();
			SetPadNavigation();
			SelectDefaultSkill();
			RefreshAvailablePoints();
			Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
			bool chooseRecipes = LanleTix.TemporalSingleton<UnlockRecipeAtEndDayManager>.Me.ShouldShowWindow();
			// The button reads ui_choose_recipes when the recipe-unlock window is due and
			// ui_next_day otherwise, with the arrow text icon appended.
			btnNextLabel.text = (chooseRecipes ? Localization.Get("ui_choose_recipes") : Localization.Get("ui_next_day")) + LanleTix.Singleton<TextIconsBank>.Me.textIconArrow;
		}

		private void SpawnSkillItems()
		{
			// Clear current items
			foreach (var skillItem in spawnedSkillItems)
			{
				// Items from the previous open are destroyed before respawning, because
				// PrepareView runs on every OpenWindow.
				Destroy(skillItem.gameObject);
			}
			spawnedSkillItems.Clear();

			// Spawn skill items
			foreach (var skill in LanleTix.TemporalSingleton<SkillSystem>.Me.GetAllAccessibleSkills())
			{
				var skillItem = Instantiate(prefabSkillItem, content);
				skillItem.SetData(skill, false);
				skillItem.SetClickAction(SelectSkill);
				spawnedSkillItems.Add(skillItem);
			}
		}

		private void SetPadNavigation()
		{
			// Each button gets explicit navigation to only the previous and next item. The first
			// item has no up target and the last has no down target, so navigation stops at the
			// ends instead of wrapping. For example, with three items, item 1 goes up to item 0
			// and down to item 2.
			for (int index = 0; index < spawnedSkillItems.Count; index++)
            {
				Navigation upNav = new Navigation();
				upNav.mode = Navigation.Mode.Explicit;

				if (index - 1 >= 0)
                {
					upNav.selectOnUp = spawnedSkillItems[index - 1].MyButton;
				}
				if(index + 1 < spawnedSkillItems.Count)
                {
					upNav.selectOnDown = spawnedSkillItems[index + 1].MyButton;
                }

				spawnedSkillItems[index].MyButton.navigation = upNav;
			}
		}

		private void SelectDefaultSkill()
		{
			// Index 0 is valid only when at least one skill item was spawned.
			SelectSkill(spawnedSkillItems[0]);
			EventSystem.current.SetSelectedGameObject(spawnedSkillItems[0].gameObject);
		}

		private void RefreshAvailablePoints()
		{
			txtSkillPoints.text = LanleTix.TemporalSingleton<SkillSystem>.Me.SkillPoints.ToString();
		}

		private void RefreshSkillItems()
		{
			foreach (var skillItem in spawnedSkillItems)
			{
				skillItem.RefreshSkillItem();
			}

			// Selecting again after the refresh reapplies the selected state and re-scrolls to the
			// current item.
			SelectSkill(selectedSkill);
		}

		private void RefreshSelectedSkillItemDescription()
		{
			selectedSkill.RefreshLocalization();
		}

		private void SelectSkill(GUISkillItem skillItem)
		{
			foreach (var si in spawnedSkillItems)
			{
				si.SetSelected(si == skillItem);
			}

			selectedSkill = skillItem;
			UpdateScrollView(selectedSkill.RTTop, selectedSkill.RTBottom);
		}

		/// <summary>
		/// Compares the world y of the item's top and bottom markers with the viewport's markers
		/// and moves the content by the overshoot. Gaps within 10 units are ignored. For example,
		/// an item bottom at y 40 against an rtBottom at y 100 gives diffBottom -60, so the content
		/// moves up 60. Only one edge is corrected per call, and the bottom edge is checked first.
		/// </summary>
		private void UpdateScrollView(RectTransform top, RectTransform bottom)
		{
			var diffBottom = bottom.position.y - rtBottom.position.y;
			var diffTop = top.position.y - rtTop.position.y;

			if (diffBottom < -10)
			{
				content.transform.Translate(new Vector3(0, -diffBottom));
				return;
			}
			if (diffTop > 10)
			{
				content.transform.Translate(new Vector3(0, -diffTop));
				return;
			}
		}

		private void UpgradeSkill()
		{
			if (selectedSkill != null)
			{
				selectedSkill.Skill.Upgrade();
			}
		}

		private void Update()
		{
			// Input is ignored until the window is fully visible.
			if (!FullyVisible) return;

			if (Game.Input.SpecialAction.GetButtonDown())
            {
				UpgradeSkillAction();
				// Returning here stops the same frame's input from also closing the window.
				return;
            }

			if (Game.Input.Accept.GetButtonDown())
			{
				ExitViewAction();
			}
		}
	}
}
