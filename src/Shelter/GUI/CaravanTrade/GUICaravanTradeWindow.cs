/*
 * Runs a caravan trading screen that is one view of the shelter day summary. A player list and a
 * caravan list show the active tab's elements, filtered by a search field, and both share one
 * quantity popup. Tab and list events call back into the window, which rebuilds gamepad navigation
 * and often reselects the first caravan element whenever the contents change. Opening waits
 * briefly on a realtime coroutine before it subscribes to cash changes and resets the search;
 * closing stops that coroutine and unsubscribes. When the summary ends, bought goods go into
 * spawners, any leftover becomes a parcel, and every incoming parcel is marked delivered.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Parcel;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace Shelter.GUI.CaravanTrade
{

public class GUICaravanTradeWindow : GUIShelterDaySummaryScreen
{
    [Header("Trade window")]
    [SerializeField] GUICaravanTradeWindowList playerInventoryList;
    [SerializeField] GUICaravanTradeWindowList caravanInventoryList;
    [SerializeField] GUICaravanTradeQuantityPopup quantityPopup;
    [SerializeField] private TMP_InputField searchInput;
    [SerializeField] GUICaravanTradeWindowTabs tabs;
    [SerializeField] GUIMoneyMonitor playerMoneyMonitor;

    private float caravanMoney;
    /// <summary>
    /// Last cash value shown on the monitor. It serves as the "old" value in the next monitor
    /// change, so it must be refreshed after each change.
    /// </summary>
    private float playerMoney;

    /// <summary>
    /// Holds the pending DelayedOpen run so CloseWindow can stop it. DelayedOpen sets it back to
    /// null once it finishes.
    /// </summary>
    private Coroutine activeCoroutine;

    private GUISteamGamepadInputHandler gamepadInputHandler;

    /// <summary>
    /// Creates the handler on first access and initializes it there, so callers never see an
    /// uninitialized instance.
    /// </summary>
    private GUISteamGamepadInputHandler GamepadInputHandler
    {
        get
        {
            if (gamepadInputHandler == null)
            {
                gamepadInputHandler = new GUISteamGamepadInputHandler();
                gamepadInputHandler.Init();
            }

            return gamepadInputHandler;
        }
    }

    public GUICaravanTradeWindowTabs Tabs => tabs;

    public override ShelterDaySummaryViewType ViewType => ShelterDaySummaryViewType.Caravan;

    public GUICaravanTradeQuantityPopup QuantityPopup => quantityPopup;

    /// <summary>
    /// Both lists are wired to the same handlers, so a change in either list rebuilds navigation
    /// across both. Every tab and both lists get the single shared quantity popup.
    /// </summary>
    void Awake()
    {
        QuantityPopup.Hide();

        GamepadInputHandler.Init();

        playerMoneyMonitor.ShowIgnoringBumping = true;

        caravanInventoryList.SelectedElementChanged += List_SelectedElementChanged;
        playerInventoryList.SelectedElementChanged += List_SelectedElementChanged;
        caravanInventoryList.SpawnedElementsDataSet += CaravanInventoryListOnSpawnedElementsDataSet;
        playerInventoryList.SpawnedElementsDataSet += PlayerInventoryListOnSpawnedElementsDataSet;
        caravanInventoryList.BeforeRemoveElement += List_BeforeRemoveElement;
        playerInventoryList.BeforeRemoveElement += List_BeforeRemoveElement;
        caravanInventoryList.ElementsInteractableChanged += List_ElementsInteractableChanged;
        playerInventoryList.ElementsInteractableChanged += List_ElementsInteractableChanged;
        quantityPopup.Hidden += QuantityPopup_Hidden;

        tabs.ActiveTabChanged += Tabs_ActiveTabChanged;

        foreach (GUICaravanTradeWindowTab tab in tabs.Tabs)
        {
            tab.Initialize(QuantityPopup);
            tab.ElementAdded += Tab_ElementAdded;
            tab.ElementRemoved += Tab_ElementRemoved;
        }

        playerInventoryList.Initialize(QuantityPopup);
        caravanInventoryList.Initialize(QuantityPopup);
    }

    /// <summary>
    /// Undoes the subscriptions made in Awake and deinitializes the gamepad handler.
    /// </summary>
    protected override void OnDestroy()
    {
        GamepadInputHandler.Deinit();
        base.OnDestroy();

        caravanInventoryList.SelectedElementChanged -= List_SelectedElementChanged;
        playerInventoryList.SelectedElementChanged -= List_SelectedElementChanged;
        caravanInventoryList.SpawnedElementsDataSet -= CaravanInventoryListOnSpawnedElementsDataSet;
        playerInventoryList.SpawnedElementsDataSet -= PlayerInventoryListOnSpawnedElementsDataSet;
        caravanInventoryList.BeforeRemoveElement -= List_BeforeRemoveElement;
        playerInventoryList.BeforeRemoveElement -= List_BeforeRemoveElement;
        caravanInventoryList.ElementsInteractableChanged -= List_ElementsInteractableChanged;
        playerInventoryList.ElementsInteractableChanged -= List_ElementsInteractableChanged;
        quantityPopup.Hidden -= QuantityPopup_Hidden;

        tabs.ActiveTabChanged -= Tabs_ActiveTabChanged;

        foreach (GUICaravanTradeWindowTab tab in tabs.Tabs)
        {
            tab.ElementAdded -= Tab_ElementAdded;
            tab.ElementRemoved -= Tab_ElementRemoved;
        }
    }

    /// <summary>
    /// Runs after the player list receives a new data set. Navigation is rebuilt before selection
    /// so the selected element already has valid links.
    /// </summary>
    private void PlayerInventoryListOnSpawnedElementsDataSet()
    {
        UpdateShopElementsNavigation();
        SetFirstElementAsSelected();
    }

    private void CaravanInventoryListOnSpawnedElementsDataSet()
    {
        UpdateShopElementsNavigation();
        SetFirstElementAsSelected();
    }

    /// <summary>
    /// Pressing 0 forces a navigation rebuild and reselection. While the popup is active it takes
    /// all input and the frame returns early, so tab switching and accept never fire behind it.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            UpdateShopElementsNavigation();
            SetFirstElementAsSelected();
        }
        if (QuantityPopup.IsActive)
        {
            QuantityPopup.HandleInput();
            return;
        }

        // While the search field has focus, nothing below runs, so keys typed into the field
        // cannot switch tabs or trigger actions.
        if (searchInput.isFocused)
        {
            return;
        }

        if (Game.Input.UITabs.GetButtonDown(AxisRange.Positive))
        {
            tabs.SwitchToNextTab();
        }
        else if (Game.Input.UITabs.GetButtonDown(AxisRange.Negative))
        {
            tabs.SwitchToPreviousTab();
        }

        // Both lists are asked to act. Selecting in one list clears the other, so at most one of
        // them holds a selection after a normal selection change.
        if (Game.Input.UIAccept2.GetButtonDown())
        {
            playerInventoryList.PerformActionOnSelectedElement();
            caravanInventoryList.PerformActionOnSelectedElement();
        }

        // Runs every frame. When the player list has no active elements but the caravan list does,
        // it tries to select the first active caravan element for joystick use.
        if (!playerInventoryList.AnyElementActive && caravanInventoryList.AnyElementActive)
        {
            GUISelectionUtils.TrySelectDefaultElementForJoystick(caravanInventoryList.FindFirstActiveElement()
                .gameObject);
        }
    }

    /// <summary>
    /// Tab contents are refreshed before discounts. The ProductUnlocked subscription keeps the tabs
    /// current while the summary is shown, and OnSummaryEnd removes it.
    /// </summary>
    public override void OnSummaryBegin()
    {
        base.OnSummaryBegin();

        UpdateTabContents();
        UpdateDiscounts();

        Game.CurrentShelterGameService.Trade.ProductUnlocked += HandleOnProductUnlocked;

    }

    public override void OnSummaryEnd()
    {
        Game.CurrentShelterGameService.Trade.ProductUnlocked -= HandleOnProductUnlocked;

        // Bought goods go into spawners first; whatever remains is turned into a parcel. If
        // nothing remains, no parcel is created.
        if (Game.CurrentShelterGameService.Trade.CheckItemCount())
        {
            Game.CurrentShelterGameService.Trade.TransferAvailableBoughtItemsIntoSpawners();
            if (Game.CurrentShelterGameService.Trade.BoughtItems.Count != 0)
            {
                Game.CurrentShelterGameService.Trade.ConvertBoughtItemsIntoParcel();
            }
        }

        // Runs whether or not the trade produced a parcel.
        foreach (ParcelData parcel in Game.CurrentShelterGameService.Parcels.IncomingParcels)
        {
            parcel.SetAsDelivered();
        }


        base.OnSummaryEnd();
    }

    /// <summary>
    /// The Contains check keeps repeated opens from adding the window twice. The coroutine runs on
    /// Game.Coroutines, not on this component.
    /// </summary>
    public override void OpenWindow()
    {
        if (!GUIGenericWindow.activeWindows.Contains(this))
        {
            GUIGenericWindow.activeWindows.Add(this);
        }

        activeCoroutine = Game.Coroutines.StartCoroutine(DelayedOpen());
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the 0.1 s delay still elapses when game
    /// time is paused.
    /// </summary>
    private IEnumerator DelayedOpen()
    {
        yield return new WaitForSecondsRealtime(0.1f);

        PlayerStats.Me.OnCashChanged += PlayerStats_OnCashChanged;
        playerMoney = PlayerStats.Me.Cash;

        base.OpenWindow();

        // The listener is removed before the text is cleared, so clearing does not run
        // SearchStringChanged. Re-adding it afterwards keeps exactly one listener across repeated
        // opens.
        searchInput.onValueChanged.RemoveListener(SearchStringChanged);
        searchInput.text = "";
        searchInput.onValueChanged.AddListener(SearchStringChanged);

        // The same remove-then-add pattern keeps the gamepad handlers from stacking when the
        // window is opened again.
        searchInput.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
        searchInput.onSelect.AddListener(GamepadInputHandler.OpenWindow);
        GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
        GamepadInputHandler.WindowClosed += OnGamepadInputReceived;

        // If the products tab is already active, the change handler is called directly with the
        // same tab as old and new, so the lists are refilled. Otherwise, assigning ProductsTab is
        // relied on to raise ActiveTabChanged.
        if (tabs.ActiveTab == tabs.ProductsTab)
        {
            Tabs_ActiveTabChanged(tabs.ActiveTab, tabs.ActiveTab);
        }
        else
        {
            tabs.ActiveTab = tabs.ProductsTab;
        }

        // Passes the same value as old and new, so the monitor starts at the current cash.
        playerMoneyMonitor.Change(playerMoney, playerMoney);
        activeCoroutine = null;

        // Selection and navigation are deferred one frame after the tab lists are filled.
        Game.Coroutines.StartWaitForNextFrame(() =>
        {
            SetFirstElementAsSelected();
            UpdateShopElementsNavigation();
        });
    }

    /// <summary>
    /// Receives the text produced by the gamepad input window. Assigning it to the field fires
    /// onValueChanged, which refilters both lists.
    /// </summary>
    private void OnGamepadInputReceived(string desiredText)
    {
        searchInput.text = desiredText;
    }

    /// <summary>
    /// Stopping a pending DelayedOpen keeps it from subscribing to cash changes after the window
    /// closes. Unsubscribing a handler that was never added has no effect in C#.
    /// </summary>
    public override void CloseWindow()
    {
        if (activeCoroutine != null)
        {
            Game.Coroutines.StopCoroutine(activeCoroutine);
            activeCoroutine = null;
        }

        base.CloseWindow();

        PlayerStats.Me.OnCashChanged -= PlayerStats_OnCashChanged;
    }

    /// <summary>
    /// Keeps a single selection across both lists: choosing an element in one list clears the other
    /// list's selection. A null selection is ignored and rebuilds nothing.
    /// </summary>
    private void List_SelectedElementChanged(GUICaravanTradeWindowList list, GUICaravanTradeListElement selectedElement)
    {
        if (selectedElement != null)
        {
            if (playerInventoryList == list)
            {
                caravanInventoryList.SelectedElement = null;
            }
            else
            {
                playerInventoryList.SelectedElement = null;
            }

            UpdateShopElementsNavigation();
        }
    }

    private void List_BeforeRemoveElement(GUICaravanTradeWindowList list, GUICaravanTradeListElement element)
    {
        UpdateShopElementsNavigation();
    }

    private void List_ElementsInteractableChanged(GUICaravanTradeWindowList list)
    {
        UpdateShopElementsNavigation();
    }

    /// <summary>
    /// After the quantity popup closes, joystick focus returns to the first spawned caravan
    /// element, if there is one.
    /// </summary>
    private void QuantityPopup_Hidden()
    {
        if (caravanInventoryList.SpawnedElements.Count > 0)
        {
            GUISelectionUtils.TrySelectDefaultElementForJoystick(caravanInventoryList.SpawnedElements.First()
                .gameObject);
        }
    }

    /// <summary>
    /// The monitor goes from the cached value to the new cash, then the cache is updated. For
    /// example, with 100 cached and cash now 80, it receives (100, 80) and the cache becomes 80.
    /// </summary>
    private void PlayerStats_OnCashChanged(float moneyDelta, PlayerStats.CashType cashType)
    {
        playerMoneyMonitor.Change(playerMoney, PlayerStats.Me.Cash);
        playerMoney = PlayerStats.Me.Cash;
    }

    public void UpdateTabContents()
    {
        foreach (GUICaravanTradeWindowTab tab in tabs.Tabs)
        {
            tab.UpdateContents();
        }
    }

    /// <summary>
    /// Each tab's discount is updated before its header, so the header reflects the new discount.
    /// </summary>
    public void UpdateDiscounts()
    {
        for (int i = 0; i < tabs.Tabs.Count; i++)
        {
            GUICaravanTradeWindowTab tab = tabs.Tabs[i];
            tab.UpdateDiscount();
            tab.UpdateTabHeader();
        }
    }

    public void DeselectCaravanSelectedElement()
    {
        caravanInventoryList.SelectedElement = null;
    }

    public void DeselectPlayerSelectedElement()
    {
        playerInventoryList.SelectedElement = null;
    }

    /// <summary>
    /// The lists are rebuilt at once, but navigation and selection wait one frame for the new
    /// elements.
    /// </summary>
    private void Tabs_ActiveTabChanged(GUICaravanTradeWindowTab currentTab, GUICaravanTradeWindowTab oldTab)
    {
        UpdateVisibleItems();

        Game.Coroutines.StartWaitForNextFrame(() =>
        {
            UpdateShopElementsNavigation();
            SetFirstElementAsSelected();
        });
    }

    /// <summary>
    /// Changes to tabs that are not active are ignored, because their elements are not shown.
    /// Elements owned by the player go to the player list; every other ownership goes to the
    /// caravan list.
    /// </summary>
    private void Tab_ElementRemoved(GUICaravanTradeWindowTab tab, GUICaravanTradeListElementData removedElement)
    {
        if (tabs.ActiveTab != tab)
        {
            return;
        }

        if (removedElement.Ownership == ShopItemOwnership.Player)
        {
            playerInventoryList.RemoveElement(removedElement);
        }
        else
        {
            caravanInventoryList.RemoveElement(removedElement);
        }

        UpdateShopElementsNavigation();
    }

    /// <summary>
    /// New elements go through the current search filter, and the list is sorted again after each
    /// insertion.
    /// </summary>
    private void Tab_ElementAdded(GUICaravanTradeWindowTab tab, GUICaravanTradeListElementData addedElement)
    {
        if (tabs.ActiveTab != tab)
        {
            return;
        }

        if (addedElement.Ownership == ShopItemOwnership.Player)
        {
            playerInventoryList.AddElement(addedElement, searchInput.text);
            playerInventoryList.SortItems();
        }
        else
        {
            caravanInventoryList.AddElement(addedElement, searchInput.text);
            caravanInventoryList.SortItems();
        }

        UpdateShopElementsNavigation();
        SetFirstElementAsSelected();
    }

    /// <summary>
    /// Reads the field's text instead of the parameter, which carries the same value when raised by
    /// onValueChanged.
    /// </summary>
    private void SearchStringChanged(string searchString)
    {
        playerInventoryList.FilterItems(searchInput.text);
        caravanInventoryList.FilterItems(searchInput.text);
    }

    private void UpdateVisibleItems()
    {
        playerInventoryList.SetElements(tabs.ActiveTab.PlayerElements, searchInput.text);
        caravanInventoryList.SetElements(tabs.ActiveTab.CaravanElements, searchInput.text);
    }

    private void HandleOnProductUnlocked(int productId)
    {
        UpdateTabContents();
    }

    /// <summary>
    /// Rebuilds navigation from the spawned elements of both lists, player first, in a reused
    /// buffer. Afterwards, the top elements point up to the search field and the search field
    /// points down.
    /// </summary>
    private void UpdateShopElementsNavigation()
    {
        allElements.Clear();
        allElements.AddRange(playerInventoryList.SpawnedElements);
        allElements.AddRange(caravanInventoryList.SpawnedElements);

        allElements.Select(element => element.Button).SetAutoNavigation(false, true);

        RedirectNavigationToSearchField(playerInventoryList);
        RedirectNavigationToSearchField(caravanInventoryList);
        RedirectSearchFieldNavigation();
    }

    /// <summary>
    /// Only the first active element of the list gets its up link changed. Navigation is a struct,
    /// so it is copied, edited and assigned back; the other links keep their values.
    /// </summary>
    private void RedirectNavigationToSearchField(GUICaravanTradeWindowList guiCaravanTradeWindowList)
    {
        GUICaravanTradeListElement uiCaravanTradeListElement = guiCaravanTradeWindowList.FindFirstActiveElement();
        if (uiCaravanTradeListElement == null)
        {
            return;
        }

        Selectable selectable = uiCaravanTradeListElement.GetComponent<Selectable>();
        if (selectable == null)
        {
            return;
        }

        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = searchInput;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// Explicit mode lets the down link be set by hand. The target is the player list's first
    /// active element, falling back to the caravan list, and null when both lists have none.
    /// </summary>
    private void RedirectSearchFieldNavigation()
    {
        Selectable selectable = searchInput.GetComponent<Selectable>();
        if (selectable == null)
        {
            Debug.LogError("Could not retrieve Selectable component form SearchField, this should not happen. Early return.");
            return;
        }

        Navigation navigation = selectable.navigation;
        navigation.mode = Navigation.Mode.Explicit;

        GUICaravanTradeListElement playerElement = playerInventoryList.FindFirstActiveElement();
        if (playerElement == null)
        {
            playerElement = caravanInventoryList.FindFirstActiveElement();
        }

        navigation.selectOnDown = playerElement != null ? playerElement.GetComponent<Selectable>() : null;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// Always uses the caravan list's first spawned element, never the player's. If the caravan
    /// list is empty, the current selection is left unchanged.
    /// </summary>
    private void SetFirstElementAsSelected()
    {
        GUICaravanTradeListElement firstAvailableElement = caravanInventoryList.SpawnedElements.FirstOrDefault();
        if (firstAvailableElement != null)
        {
            firstAvailableElement.IsSelected = true;
            EventSystem.current.SetSelectedGameObject(firstAvailableElement.Button.gameObject);
        }
    }

    /// <summary>
    /// Buffer reused by UpdateShopElementsNavigation and cleared at the start of each rebuild.
    /// </summary>
    private List<GUICaravanTradeListElement> allElements = new List<GUICaravanTradeListElement>();
}

}
