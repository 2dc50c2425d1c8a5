using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter.GUI.CaravanTrade
{
	/// <summary>
	/// The row of category tabs of the caravan trade window. Exactly one tab is active; switching
	/// wraps around from the last tab to the first and back.
	/// </summary>
	public class GUICaravanTradeWindowTabs : MonoBehaviour
	{
		/// <summary>
		/// Raised with the new active tab first and the previous one second.
		/// </summary>
		public event Action<GUICaravanTradeWindowTab, GUICaravanTradeWindowTab> ActiveTabChanged;

		[SerializeField] private List<GUICaravanTradeWindowTab> tabs = new List<GUICaravanTradeWindowTab>();
		[SerializeField] private GUICaravanTradeWindowTab productsTab;

		private GUICaravanTradeWindowTab activeTab;

		public IReadOnlyList<GUICaravanTradeWindowTab> Tabs => tabs;

		public GUICaravanTradeWindowTab ProductsTab => productsTab;

		public GUICaravanTradeWindowTab ActiveTab
		{
			get => activeTab;
			set
			{
				if (value == activeTab)
				{
					return;
				}

				GUICaravanTradeWindowTab oldTab = activeTab;
				// Set before the toggles change, so the selection events they raise see the new
				// tab as already active.
				activeTab = value;

				if (oldTab != null)
				{
					oldTab.IsSelected = false;
				}

				if (activeTab != null)
				{
					activeTab.IsSelected = true;
				}

				ActiveTabChanged?.Invoke(activeTab, oldTab);
			}
		}

		private void Awake()
		{
			foreach (GUICaravanTradeWindowTab tab in tabs)
			{
				tab.SelectionChanged += Tab_SelectionChanged;
			}
		}

		private void OnDestroy()
		{
			foreach (GUICaravanTradeWindowTab tab in tabs)
			{
				tab.SelectionChanged -= Tab_SelectionChanged;
			}
		}

		public void SwitchToNextTab()
		{
			SwitchToTab(tabs.IndexOf(activeTab) + 1);
		}

		public void SwitchToPreviousTab()
		{
			// With no active tab IndexOf gives -1, so this starts from the last tab.
			int index = tabs.IndexOf(activeTab);
			SwitchToTab((index < 0 ? 0 : index) - 1);
		}

		/// <summary>
		/// Indices outside the range wrap around, e.g. -1 is the last tab.
		/// </summary>
		public void SwitchToTab(int index)
		{
			if (tabs.Count == 0)
			{
				return;
			}

			index %= tabs.Count;
			if (index < 0)
			{
				index += tabs.Count;
			}

			ActiveTab = tabs[index];
		}

		private void Tab_SelectionChanged(GUICaravanTradeWindowTab tab, bool isSelected)
		{
			// A tab clicked by the player becomes the active one; deselection follows from that.
			if (isSelected && tab != activeTab)
			{
				ActiveTab = tab;
			}
		}
	}
}
