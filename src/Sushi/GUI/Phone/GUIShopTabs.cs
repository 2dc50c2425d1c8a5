/*
 * Implements the shop's tab bar. Each button carries a ShopTab value and swaps its icon sprite
 * when selected. The tab group moves a shared decoration graphic onto the selected button, both on
 * Awake and after every successful selection. Callers can select a tab by ShopTab value as well as
 * by index.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
   public class GUIShopTabButton : GenericTabButton, INotificationBadgeOwner
   {
      public ShopTab Tab
      {
         get
         {
            return tab;
         }
      }

      [Header("Data")]
      [SerializeField]
      private ShopTab tab;

      [Header("UI")]
      [SerializeField]
      private Image iconImage;
      [SerializeField]
      private Sprite normalIcon;
      [SerializeField]
      private Sprite selectedIcon;
      [SerializeField]
      private Image newBadge;

      public override void SetSelected(bool value)
      {
         base.SetSelected(value);

         iconImage.sprite = value ? selectedIcon : normalIcon;
      }

      public void SetBadgeActive(bool value)
      {
         newBadge.enabled = value;
      }
   }

   public class GUIShopTabs : GenericTabsBase<GUIShopTabButton>
   {
      [SerializeField]
      private RectTransform selectedTabDecorationTransform;

      public ShopTab ActiveShopTab
      {
         get
         {
            // Assumes SelectedIndex is a valid index into tabButtons; the guard in
            // UpdateDecoratorPosition is not applied here.
            return tabButtons[SelectedIndex].Tab;
         }
      }

      protected override void Awake()
      {
         base.Awake();
         // Positions the decoration for the initial selection, because SelectTab may not run
         // before the first frame.
         UpdateDecoratorPosition();
      }

      public override bool SelectTab(int value)
      {
         var result = base.SelectTab(value);

         // A rejected selection leaves the decoration where it is.
         if (result)
         {
            UpdateDecoratorPosition();
         }

         return result;
      }

      private void UpdateDecoratorPosition()
      {
         // Skips the move when the index is out of range, for example when there are no buttons
         // and the index is 0.
         if (SelectedIndex < tabButtons.Count)
         {
            selectedTabDecorationTransform.localPosition = tabButtons[SelectedIndex].transform.localPosition;
         }
      }

      public void SelectTab(ShopTab value)
      {
         // Selects the first button whose Tab matches. If no button matches, nothing changes.
         for (var i = 0; i < tabButtons.Count; i++)
         {
            var button = tabButtons[i];
            if ((object)button != null && button.Tab == value)
            {
               SelectTab(i);
               return;
            }
         }
      }
   }
}
