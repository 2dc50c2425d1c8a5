/*
 * Switches between two archived dish lists, order dishes and regular dishes, showing one at a time
 * and cycling them with a button. Awake fixes the list order and picks the starting list from the
 * button's current preset. Each show pulls new entries into both lists and then updates
 * visibility. UpdateUI shows the current list only if it has entries and shows a placeholder
 * otherwise. It disables the switch button when both lists are empty.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Phone.Orders
{
    public class ArchivedOrdersTab : OrderAppTabView
    {
        private const int REGULAR_LIST_IDX = 1;
        
        [SerializeField] private CS.GUI.ExtendableButton switchListButton;
        [SerializeField] private GameObject emptyListPlaceholder;
        
        [SerializeField] private RegularDishList regularDishList;
        [SerializeField] private OrderDishList orderDishList;
        
        private readonly List<ArchivedDishList> lists = new List<ArchivedDishList>();
        private int currentListIndex;
        private bool areListsEmpty;

        private void Awake()
        {
            switchListButton.onClick.AddListener(SwitchList);
            lists.Add(orderDishList);
            // The order list is added first, and inserting at REGULAR_LIST_IDX puts the regular
            // list at index 1. The joystick key choice below relies on that position.
            lists.Insert(REGULAR_LIST_IDX, regularDishList);
            currentListIndex = lists.FindIndex(x => x.SwitchButtonPreset == switchListButton.CurrentPreset);
            // If no list matches the button's preset, the first list, the order list, is used.
            if (currentListIndex == -1)
            {
                currentListIndex = 0;
            }
        }
        
        protected override void OnShowView()
        {
            foreach (var list in lists)
            {
                list.UpdateData();
            }
            
            UpdateUI();
        }

        protected override void OnHideView()
        {
        }

        public override void HandleJoystickInput()
        {
            if (switchListButton.interactable)
            {
                // The key passed with the switch input depends on whether the regular list is the
                // current one.
                var switchButtonDefaultValue = currentListIndex == REGULAR_LIST_IDX ? "DLC_Sushi_Orders_Custom" : "DLC_Sushi_Orders_Standard";
                if (Game.Input.UICancel2.GetButtonDown(true, switchButtonDefaultValue))
                {
                    SwitchList();
                }
            }

            // Joystick input reaches the current list only while the placeholder is hidden, which
            // means a list is visible.
            if (emptyListPlaceholder.activeSelf == false)
            {
                var currentList = lists[currentListIndex];
                currentList.HandleJoystickInput();
            }
        }

        private void UpdateUI()
        {
            switchListButton.SetPresetAnimated(lists[currentListIndex].SwitchButtonPreset);
            
            var anyVisible = false;
            var allEmpty = true;

            for (int i = 0; i < lists.Count; i++)
            {
                var list = lists[i];
                // Example: the current index is 0, the order list is empty and the regular list is
                // not. Nothing is visible and allEmpty is false, so the placeholder shows and the
                // button stays usable to reach the regular list.
                var visible = i == currentListIndex && !list.IsEmpty; 
                anyVisible |= visible;
                allEmpty &= list.IsEmpty;
                list.SetVisible(visible);
            }

            switchListButton.interactable = !allEmpty;
            emptyListPlaceholder.gameObject.SetActive(!anyVisible);
        }

        private void SwitchList()
        {
            lists.IncrementIndexLooped(ref currentListIndex);
            
            UpdateUI();
        }
    }
}
