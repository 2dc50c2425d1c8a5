/*
 * Faction details panel opened from the world map. It lists the faction's special orders on one
 * tab and its active and archived story quests on another. OpenWindow fills both tabs from a
 * ShelterFaction, selects the first tab and plays the show animation. Each special order GUI gets
 * a click handler on open that is removed on close, and after tab changes or order clicks the
 * joystick focus is rebuilt one frame later. With a joystick, dedicated inputs close the panel,
 * switch tabs and scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
    public class GUIShelterWorldMapFactionDetails : GUIGenericWindow
    {
        [Header("World Map Camp Details")]
        [SerializeField] private Button closeButton;
        
        [SerializeField] private AutoLocalizedTextMeshProUGUI factionName;
        [SerializeField] private TMP_Text daysUntilReroll;
        [SerializeField] private List<GUIShelterSpecialOrder> guiSpecialOrders;

        [SerializeField] private GUIShelterStoryQuest activeQuest;
        [SerializeField] private List<GUIShelterStoryQuest> archivedQuests;

        [SerializeField] private List<TabData> tabs;
        [SerializeField] private Image tabsImage;
        [SerializeField] private GameObject archiveHeader;

        [SerializeField] private GUIWindowAnimator windowAnimator;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField]private float scrollSpeed = 10;

        private ShelterFactionsService FactionsService => Game.CurrentShelterGameService.FactionsService;

        public bool IsAnimating => windowAnimator.IsPlaying;

        /// <summary>
        /// The faction last passed to OpenWindow. The map compares it with a clicked faction to
        /// decide whether to toggle the panel closed.
        /// </summary>
        public ShelterFaction CurrentFaction { get; private set; }

        protected override bool ShouldHideCursorForJoystick => true;

        private void Start()
        {
            closeButton.onClick.AddListener(CloseWindow);
            
            for (int i = 0; i < tabs.Count; i++)
            {
                // Copying the loop index gives each listener its own index; using i directly would
                // make every lambda see the final value.
                var idx = i;
                tabs[i].Toggle.onValueChanged.AddListener(isSelected =>
                {
                    // Only the toggle being turned on selects a tab. The events from SelectTab
                    // turning the other toggles off are ignored.
                    if (isSelected)
                    {
                        SelectTab(idx);
                    }
                });
            }
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.ShelterFactionDetailsBack.GetButtonDown())
                {
                    // The joystick back input goes through the close button's onClick, so it
                    // behaves the same as clicking the button.
                    closeButton.onClick?.Invoke();
                }
                
                // The page inputs use fixed tab indices: next always selects tab 1 and previous
                // always selects tab 0.
                if (Game.Input.ShelterFactionDetailsNextPage.GetButtonDown())
                {
                    SelectTab(1);
                }
                else if (Game.Input.ShelterFactionDetailsPreviousPage.GetButtonDown())
                {
                    SelectTab(0);
                }

                if (scrollbar.isActiveAndEnabled)
                {
                    FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, true, false);
                }
            }
        }

        public void OpenWindow(ShelterFaction faction, bool isReadOnlyMode)
        {
            // An inactive faction is logged and the panel stays closed, with CurrentFaction
            // unchanged.
            if (!faction.IsActive)
            {
                Debug.LogError("Faction details for inactive faction are not implemented.");
                return;
            }
            
            CurrentFaction = faction;

            factionName.text = faction.GetNameLocalizationdId();
            // Shows how many days remain until the available orders are rerolled.
            daysUntilReroll.text = FactionsService.DaysUntilAvailableOrdersReroll.ToString();
            
            SetFactionOrders(faction, isReadOnlyMode);
            SetStoryQuests(faction);
            
            // Every open starts on the first tab, which also schedules the joystick focus update.
            SelectTab(0);
            
            base.OpenWindow();
            windowAnimator.PlayShow();
        }

        public override void CloseWindow()
        {
            windowAnimator.PlayHide(base.CloseWindow);
            
            // This removes the handlers added in SetFactionOrders, so each open adds exactly one
            // handler per order GUI.
            for (int i = 0; i < guiSpecialOrders.Count; i++)
            {
                if (guiSpecialOrders[i] != null)
                {
                    guiSpecialOrders[i].Clicked -= OnClicked;
                }
            }
        }

        public void CloseInstant()
        {
            windowAnimator.HideInstant();
            base.CloseWindow();
        }

        private void SetFactionOrders(ShelterFaction faction, bool isReadOnlyMode)
        {
            if (faction.Orders.Count != guiSpecialOrders.Count)
            {
                Debug.LogError("Mismatched special order gui count!");
            }

            // The loop runs over the faction's orders, so guiSpecialOrders needs at least as many
            // entries. The count check above only logs.
            for (int i = 0; i < faction.Orders.Count; i++)
            {
                guiSpecialOrders[i].SetData(faction.Orders[i], isReadOnlyMode);
                guiSpecialOrders[i].Clicked += OnClicked;
            }
        }

        
        /// <summary>
        /// Clicking an order may change which accept buttons are visible, so focus and navigation
        /// are rebuilt.
        /// </summary>
        private void OnClicked(GUIShelterSpecialOrder specialOrder)
        {
            UpdateShopElementsNavigation();
        }
        
        private void SetStoryQuests(ShelterFaction faction)
        {
            var archiveCount = 0;
            // Completed quests fill the archive slots in sorted order. For example, two completed
            // quests with four slots fill slots 0 and 1, and slots 2 and 3 are cleared with null.
            // There must be at least as many slots as completed quests.
            foreach (var quest in faction.SortedQuests)
            {
                if (quest.State == FactionQuestState.Completed)
                {
                    archivedQuests[archiveCount].SetData(quest);
                    archiveCount++;
                    continue;
                }
                
                if (quest.State == FactionQuestState.Active)
                {
                    activeQuest.SetData(quest);
                }
            }
            
            for (int i = archiveCount; i < archivedQuests.Count; i++)
            {
                archivedQuests[i].SetData(null);
            }

            // The archive header appears only when at least one quest was archived.
            archiveHeader.SetActive(archiveCount != 0);
            
            // The active quest view ends up showing faction.ActiveQuest, whatever the loop set.
            activeQuest.SetData(faction.ActiveQuest);
        }

        public void SelectTab(int tabIdx)
        {
            // An index at or beyond the tab count is logged and ignored.
            if (tabIdx >= tabs.Count)
            {
                Debug.LogError($"Tried to open tab with invalid index: {tabIdx}", this);
                return;
            }
               
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabIdx != i)
                {
                    // Unselected tabs use sprite-swap transitions and are hidden. The selected tab
                    // has transitions turned off and its sprite is shown in the shared tabs image.
                    tabs[i].Toggle.transition = Selectable.Transition.SpriteSwap;
                    tabs[i].Toggle.isOn = false;
                    tabs[i].Content.SetActive(false);
                }
            }
            
            tabs[tabIdx].Toggle.transition = Selectable.Transition.None;
            tabs[tabIdx].Toggle.isOn = true;
            tabs[tabIdx].Content.SetActive(true);
            tabsImage.sprite = tabs[tabIdx].Sprite;


            UpdateShopElementsNavigation();
        }

        private void UpdateShopElementsNavigation()
        {
            //wait 1 frame - tabs activation
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                // Only accept buttons whose own GameObject is active are included. The first one
                // gets both a select event and the EventSystem selection, and the rest are linked
                // for joystick navigation.
                var elements = new List<Button>(guiSpecialOrders
                    .Where(value => value.AcceptButton.gameObject.activeSelf)
                    .Select(value => value.AcceptButton));
                
                if (elements.FirstOrDefault() is {} firstElement)
                {
                    firstElement.OnSelect(new BaseEventData(EventSystem.current));
                    EventSystem.current.SetSelectedGameObject(firstElement.gameObject);
                }
                
                elements.SetAutoNavigation();
            });
        }

        private void OnDisable()
        {
            // Disabling the panel hides it at once with no animation, so it never comes back
            // half-animated.
            CloseInstant();
        }

        [Serializable]
        private class TabData
        {
            [SerializeField] private Sprite sprite;
            [SerializeField] private GameObject content;
            [SerializeField] private Toggle toggle;
            
            public Sprite Sprite => sprite;
            public GameObject Content => content;
            public Toggle Toggle => toggle;
        }
    }
}
