/*
 * Gacha phone app with a bottom tab bar. Selecting a tab shows the view at the same index in
 * AllViews if it is not already active. While the app is open and its current view is a gacha
 * view, Update shows or hides the tab bar to match that view's flag. Under joystick control, the
 * tab axis steps to the next or previous tab.
 */
using Baking.GUI.PhoneUI;
using CS.GUI;
using Rewired;
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha
{
	public class SushiGachaApp : MobileApp
	{
		[Header("Gacha App")]
		[SerializeField]
		private GenericTabs tabs;
		
		private bool isAppOpen;

		
		protected override void InitView()
		{
			base.InitView();

			tabs.SelectedChanged += TabsOnSelectedChanged;
		}

		protected override void OnOpenApp()
		{
			base.OnOpenApp();
			isAppOpen = true;
		}

		protected override void OnCloseApp()
		{
			base.OnCloseApp();
			isAppOpen = false;
		}
		
		private void TabsOnSelectedChanged()
		{
			MobileAppView selectedTab = AllViews[tabs.SelectedIndex];
			if (!selectedTab.Active)
			{
				selectedTab.Show(true);
			}
		}
		
		protected override void Update()
		{
			base.Update();

			if (isAppOpen)
			{
				if (CurrentView is IGachaAppView gachaAppView)
				{
					if (gachaAppView.ShouldDisplayBottomBar)
					{
						if (Game.Input.JoystickControl)
						{
							Game.Input.UITabs.ShowUIHint(AxisRange.Full, "switch_pizza_controllerLayout_R");
							
							if (Game.Input.UITabs.GetButtonDown(AxisRange.Positive))
							{
								tabs.SelectNext(true);
							}
							
							if (Game.Input.UITabs.GetButtonDown(AxisRange.Negative))
							{
								tabs.SelectPrevious(true);
							}
						}
					}
					
					// Compared first so SetActive is called only when the visibility actually
					// changes.
					if (tabs.gameObject.activeSelf != gachaAppView.ShouldDisplayBottomBar)
						tabs.gameObject.SetActive(gachaAppView.ShouldDisplayBottomBar);
				}
			}
		}
	}
}
