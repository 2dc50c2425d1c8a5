/*
 * Drives the skills window. On the first Show it spawns one item per accessible skill and builds
 * multicast delegates that chain each action with the refreshes it needs. Every Show then
 * refreshes labels, the current tab, points, items, buttons and tooltips. Tabs filter items by
 * upgrade level, with -1 showing all, and move a marker; upgrading acts on the selected item and
 * then re-selects it. Resets go through a popup whose cost is 1000 times the reset count, and a
 * language change only queues relocalizing and reordering for the next Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.Popups;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace CS.GUI.ScreenUI
{
	public class ScreenGUISkills : ScreenGUIWindowBase
	{
		[SerializeField]
		private GUISkillItem prefabSkillItem;

		[SerializeField]
		private RectTransform rtContent;

		[SerializeField]
		private List<RectTransform> tabs;

		[SerializeField]
		private GameObject selectionMarker;

		[SerializeField]
		private Text txtSkillPointsValue;

		[SerializeField]
		private Button btnUpgrade;

		[SerializeField]
		private Button btnReset;

		[SerializeField]
		private Sprite sCanUpgradeBtn;

		[SerializeField]
		private Sprite sNoSkillPointsBtn;

		[SerializeField]
		private Sprite sNoFameBtn;

		[SerializeField]
		private CS.GUI.Popups.GUIPopup resetPopup;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI resetDescriptionLabel;

		[SerializeField]
		private GameObject goAdditionalResetInfo;

		[SerializeField]
		private TooltipTrigger tipUpgrade;

		[SerializeField]
		private TooltipTrigger tipReset;

		[SerializeField]
		private TooltipTrigger tipResetAccept;

		private bool initialized;

		private List<GUISkillItem> spawnedSkillItems = new List<GUISkillItem>();

		/// <summary>
		/// -1 stands for the all-skills tab; MoveSelectionMarker maps it to tabs[0].
		/// </summary>
		private int selectedTabIndex = -1;

		/// <summary>
		/// Built once in InitView; the public *Action methods invoke these, so before the first
		/// Show they do nothing.
		/// </summary>
		private Action<int> onShowTab;

		private Action onUpgrade;

		private Action onResetSkills;

		/// <summary>
		/// Set by the language-change event, then run and cleared by RefreshLocalization during the
		/// next PrepareView.
		/// </summary>
		private Action onLanguageChange;

		public GUISkillItem SelectedSkillItem { get; private set; }

		public override void Show()
		{
			base.Show();
			InitView();
			PrepareView();
		}

		public override void Hide()
		{
			// Clearing the selection means reopening starts with nothing selected, which leaves
			// the upgrade button disabled.
			DeselectActiveSkill();
			base.Hide();
		}

		public void ShowTabAction(int index)
		{
			if (onShowTab != null)
			{
				onShowTab(index);
			}
		}

		public void UpgradeAction()
		{
			if (onUpgrade != null)
			{
				onUpgrade();
			}
		}

		/// <summary>
		/// The reset chain and popup hide run only after initialization. Afterwards the view is
		/// rebuilt and every item is refreshed, including hidden ones.
		/// </summary>
		public void ResetSkillsAction()
		{
			if (onResetSkills != null)
			{
				onResetSkills();
				resetPopup.Hide();
			}
			InitView();
			PrepareView();
			foreach (GUISkillItem spawnedSkillItem in spawnedSkillItems)
			{
				spawnedSkillItem.RefreshSkillItem();
			}
		}

		public void ShowPopupAction()
		{
			RefreshPopup();
			// Accept is allowed only when cash covers 1000 × ResetCount, so with ResetCount 2 the
			// player needs 2000.
			resetPopup.Show("", "", "", "", ResetSkillsAction, null, "", "", "", "", PlayerStats.Me.Cash >= 1000 * TemporalSingleton<SkillSystem>.Me.ResetCount, true, true, true);
		}

		private void InitView()
		{
			// One-time setup; the language subscription made here is removed in OnDestroy.
			if (!initialized)
			{
				initialized = true;
				SetShowTabAction();
				SetUpgradeAction();
				SpawnAllSkillItems();
				SetResetSkillsAction();
				Localization.OnLanguageChange += SetLanguageChangedAction;
			}
		}

		private void PrepareView()
		{
			RefreshLocalization();
			// Reapplies the stored tab, so the window reopens on the last tab shown.
			ShowTabAction(selectedTabIndex);
			RefreshAvailablePoints();
			RefreshSkillItems();
			RefreshUpgradeButton();
			RefreshResetButton();
			RefreshTooltipTriggers();
		}

		private void ShowAllSkills()
		{
			foreach (GUISkillItem spawnedSkillItem in spawnedSkillItems)
			{
				((Component)(object)spawnedSkillItem).gameObject.SetActive(true);
			}
		}

		private void ShowSkillsOnLevel(int level)
		{
			foreach (GUISkillItem spawnedSkillItem in spawnedSkillItems)
			{
				((Component)(object)spawnedSkillItem).gameObject.SetActive(spawnedSkillItem.Skill.UpgradeLevel == level);
			}
		}

		private void SpawnAllSkillItems()
		{
			// Items are created in the skill system's order and reordered only when a queued
			// language change runs.
			foreach (BasicSkill item in TemporalSingleton<SkillSystem>.Me.GetAllAccessibleSkills())
			{
				GUISkillItem skillItem = UnityEngine.Object.Instantiate(prefabSkillItem, rtContent);
				skillItem.SetData(item, true);
				skillItem.SetClickAction(SelectSkill);
				spawnedSkillItems.Add(skillItem);
			}
		}

		private void ShowTab(int index)
		{
			selectedTabIndex = index;
			if (index == -1)
			{
				ShowAllSkills();
			}
			else
			{
				ShowSkillsOnLevel(index);
			}
		}

		private void Upgrade()
		{
			if (SelectedSkillItem != null)
			{
				SelectedSkillItem.Skill.Upgrade();
			}
		}

		private void ResetSkills()
		{
			TemporalSingleton<SkillSystem>.Me.ResetAllSkills();
		}

		private void SetShowTabAction()
		{
			onShowTab = ShowTab;
			// Items are filtered first, then the marker moves to the matching tab.
			onShowTab = (Action<int>)Delegate.Combine(onShowTab, new Action<int>(MoveSelectionMarker));
		}

		private void SetUpgradeAction()
		{
			// Upgrade runs first so the following refreshes read the new level and points;
			// ReselectCurrentSkill comes last to reapply the selection sprite.
			onUpgrade = Upgrade;
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshSkillItems));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshUpgradeButton));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshAvailablePoints));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshSelectedSkillItemDescription));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshResetButton));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(RefreshTooltipTriggers));
			onUpgrade = (Action)Delegate.Combine(onUpgrade, new Action(ReselectCurrentSkill));
		}

		private void SetResetSkillsAction()
		{
			onResetSkills = ResetSkills;
			onResetSkills = (Action)Delegate.Combine(onResetSkills, new Action(RefreshAvailablePoints));
			onResetSkills = (Action)Delegate.Combine(onResetSkills, new Action(RefreshSkillItems));
			onResetSkills = (Action)Delegate.Combine(onResetSkills, new Action(RefreshUpgradeButton));
			onResetSkills = (Action)Delegate.Combine(onResetSkills, new Action(DeselectActiveSkill));
		}

		private void SetLanguageChangedAction(string lang)
		{
			// Only queues the refresh. Repeated language changes overwrite the same pair, so it
			// runs once, on the next PrepareView.
			onLanguageChange = RefreshSkillItemsLocalization;
			onLanguageChange = (Action)Delegate.Combine(onLanguageChange, new Action(RefreshSkillItemsOrder));
		}

		private void RefreshAvailablePoints()
		{
			txtSkillPointsValue.text = TemporalSingleton<SkillSystem>.Me.SkillPoints.ToString();
		}

		private void ReselectCurrentSkill()
		{
			SelectSkill(SelectedSkillItem);
			SelectedSkillItem.ApplySelectionSprite();
		}

		private void DeselectActiveSkill()
		{
			SelectedSkillItem = null;
		}

		private void RefreshSkillItems()
		{
			IEnumerable<GUISkillItem> visibleItems = spawnedSkillItems.Where((GUISkillItem x) => ((Component)(object)x).gameObject.activeSelf);
			foreach (GUISkillItem item in visibleItems)
			{
				item.RefreshSkillItem();
			}
		}

		/// <summary>
		/// No selection or level 3 gives a disabled button with the no-points sprite, and too
		/// little fame gives the no-fame sprite. Otherwise it is enabled only when points exceed
		/// the current level, so at level 1 the player needs 2 or more points.
		/// </summary>
		private void RefreshUpgradeButton()
		{
			if (SelectedSkillItem.IsNull())
			{
				btnUpgrade.interactable = false;
				btnUpgrade.image.sprite = sNoSkillPointsBtn;
			}
			else if (SelectedSkillItem.Skill.UpgradeLevel == 3)
			{
				btnUpgrade.interactable = false;
				btnUpgrade.image.sprite = sNoSkillPointsBtn;
			}
			else if (PlayerStats.Me.fameLevel < SelectedSkillItem.Skill.MinimalFameLevel)
			{
				btnUpgrade.interactable = false;
				btnUpgrade.image.sprite = sNoFameBtn;
			}
			else
			{
				if (TemporalSingleton<SkillSystem>.Me.SkillPoints > SelectedSkillItem.Skill.UpgradeLevel)
				{
					btnUpgrade.interactable = true;
					btnUpgrade.image.sprite = sCanUpgradeBtn;
					return;
				}
				btnUpgrade.interactable = false;
				btnUpgrade.image.sprite = sNoSkillPointsBtn;
			}
		}

		private void RefreshLocalization()
		{
			if (onLanguageChange != null)
			{
				onLanguageChange();
				onLanguageChange = null;
			}
		}

		private void RefreshSkillItemsLocalization()
		{
			foreach (GUISkillItem spawnedSkillItem in spawnedSkillItems)
			{
				spawnedSkillItem.RefreshLocalization();
			}
		}

		private void RefreshSelectedSkillItemDescription()
		{
			SelectedSkillItem.RefreshLocalization();
		}

		private void RefreshSkillItemsOrder()
		{
			// Sorted by minimal fame level, then name; sibling indices are set to match so the
			// layout shows the new order.
			spawnedSkillItems = spawnedSkillItems.OrderBy((GUISkillItem x) => x.Skill.MinimalFameLevel).ThenBy((GUISkillItem x) => x.Skill.name).ToList();
			for (int i = 0; i < spawnedSkillItems.Count; i++)
			{
				((Component)(object)spawnedSkillItems[i]).transform.SetSiblingIndex(i);
			}
		}

		private void RefreshPopup()
		{
			string text;
			// Sandbox mode shows only the second description and hides the extra info. Otherwise
			// [X] becomes the cost and [C] the money icon, and the second description is appended
			// on a new line.
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				goAdditionalResetInfo.SetActive(false);
				text = Localization.Get("skills_reset_description2");
			}
			else
			{
				goAdditionalResetInfo.SetActive(true);
				string resetCost = (1000 * TemporalSingleton<SkillSystem>.Me.ResetCount).ToString();
				text = Localization.Get("skills_reset_description1").Replace("[X]", resetCost).Replace("[C]", Singleton<TextIconsBank>.Me.textIconMoney) + "\n" + Localization.Get("skills_reset_description2");
			}
			resetDescriptionLabel.text = text;
		}

		/// <summary>
		/// Each tooltip is enabled only when its action is unavailable: the buttons when not
		/// interactable, accept when cash is below the reset cost.
		/// </summary>
		private void RefreshTooltipTriggers()
		{
			((Behaviour)(object)tipUpgrade).enabled = !btnUpgrade.interactable;
			((Behaviour)(object)tipReset).enabled = !btnReset.interactable;
			((Behaviour)(object)tipResetAccept).enabled = PlayerStats.Me.Cash < 1000 * TemporalSingleton<SkillSystem>.Me.ResetCount;
		}

		private void RefreshResetButton()
		{
			// Reset is offered only once at least one skill point has been spent.
			btnReset.interactable = TemporalSingleton<SkillSystem>.Me.GetSpentSkillPoints() > 0;
		}

		private void SelectSkill(GUISkillItem skillItem)
		{
			foreach (GUISkillItem spawnedSkillItem in spawnedSkillItems)
			{
				// Marks only the passed item as selected and clears every other one.
				spawnedSkillItem.SetSelected((UnityEngine.Object)(object)spawnedSkillItem == (UnityEngine.Object)(object)skillItem);
			}
			SelectedSkillItem = skillItem;
			RefreshUpgradeButton();
		}

		private void MoveSelectionMarker(int tabIndex)
		{
			// Offset by one because tabs[0] is the all-skills tab (-1); level n uses tabs[n + 1].
			selectionMarker.transform.SetParent(tabs[tabIndex + 1]);
			selectionMarker.transform.SetAsFirstSibling();
			selectionMarker.transform.localPosition = Vector3.zero;
		}

		private void OnDestroy()
		{
			// Unsubscribes from the static language event so a destroyed window is no longer
			// called.
			Localization.OnLanguageChange -= SetLanguageChangedAction;
			ResetOnUpgradeAction();
			ResetOnResetAction();
			ResetOnLanguageChangeAction();
		}

		private void ResetOnLanguageChangeAction()
		{
			// Delegate.Remove matches by target and method, so these new delegates still remove
			// the ones combined earlier.
			onLanguageChange = (Action)Delegate.Remove(onLanguageChange, new Action(RefreshSkillItemsLocalization));
			onLanguageChange = (Action)Delegate.Remove(onLanguageChange, new Action(RefreshSkillItemsOrder));
		}

		private void ResetOnResetAction()
		{
			onResetSkills = (Action)Delegate.Remove(onResetSkills, new Action(ResetSkills));
			onResetSkills = (Action)Delegate.Remove(onResetSkills, new Action(RefreshAvailablePoints));
			onResetSkills = (Action)Delegate.Remove(onResetSkills, new Action(RefreshSkillItems));
			onResetSkills = (Action)Delegate.Remove(onResetSkills, new Action(RefreshUpgradeButton));
			onResetSkills = (Action)Delegate.Remove(onResetSkills, new Action(DeselectActiveSkill));
		}

		private void ResetOnUpgradeAction()
		{
			// Removes each entry combined in SetUpgradeAction, matched by method and target.
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(Upgrade));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshSkillItems));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshUpgradeButton));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshAvailablePoints));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshSelectedSkillItemDescription));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshResetButton));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(RefreshTooltipTriggers));
			onUpgrade = (Action)Delegate.Remove(onUpgrade, new Action(ReselectCurrentSkill));
		}
	}
}
