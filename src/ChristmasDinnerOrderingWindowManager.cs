/*
 * Drives the order-selection window. It keeps every registered order UI, tracks which guest the
 * window was opened for and which order is selected, and turns the confirm click into a started
 * recipe for that guest. Awake registers the module and listens for controller changes and window
 * opening. Initialize needs the guests and recipes modules; it wires the remaining events and
 * spawns an order UI for each event dish. Clicking a guest opens the window and rebuilds the
 * visible list, filtered by the guest's preferred product when the filter toggle is on, and
 * gamepad navigation is rebuilt a frame later over the visible orders.
 */
using LanleTix;
using CS.GUI.TV;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChristmasDinnerOrderingWindowManager : MonoBehaviour, IChristmasDinnerModule
{
    [SerializeField] private ChristmasDinnerOrderingWindowUI christmasDinnerOrderingWindowUI = default;
    [SerializeField] private RectTransform christmasDinnerOrderingWindowPanel = default;

    /// <summary>
    /// Carries whether the selected order has a recipe. Initialize wires it to the window's order
    /// button, so the button is interactable only while a recipe is selected.
    /// </summary>
    public Action<bool> OnDinnerChanged;

    private bool isInFilteringMode;

    private ChristmasDinnerGuestsManager christmasDinnerGuestsManager;
    private ChristmasDinnerRecipesManager christmasDinnerRecipesManager;
    private ChristmasDinnerGuest selectedGuest;
    private ChristmasDinnerOrderUI _selectedChristmasDinnerOrderUI;

    public List<ChristmasDinnerOrderUI> ChristmasDinnerOrderUIs { get; private set; }
    /// <summary>
    /// Orders shown after filtering, in registration order. Gamepad navigation and the first
    /// auto-selected order come from this list.
    /// </summary>
    public List<ChristmasDinnerOrderUI> VisibleOrders { get; private set; } = new List<ChristmasDinnerOrderUI>();
    public ChristmasDinnerOrderUI SelectedChristmasDinnerOrderUI
    {
        get => _selectedChristmasDinnerOrderUI;
        private set
        {
            _selectedChristmasDinnerOrderUI = value;
            // Assigning null raises nothing, which is why UpdateItemsData invokes
            // OnDinnerChanged(false) itself after clearing the selection.
            if (_selectedChristmasDinnerOrderUI != null)
            {
                OnDinnerChanged?.Invoke(_selectedChristmasDinnerOrderUI.Recipe != null);
            }
        }
    }
    public ChristmasDinnerOrderingWindowUI ChristmasDinnerOrderingWindowUI => christmasDinnerOrderingWindowUI;

    private void Awake()
    {
        ChristmasDinnerOrderUIs = new List<ChristmasDinnerOrderUI>();
        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.RegisterChristmasDinnerModule<ChristmasDinnerOrderingWindowManager>(this);
        Game.Input.OnControllerChanged += OnControllerChanged;
        christmasDinnerOrderingWindowUI.OnOpenWindow += ChristmasDinnerOrderingWindowUIOnOpenWindow;
    }

    private void ChristmasDinnerOrderingWindowUIOnOpenWindow()
    {
        UpdateNavigation(VisibleOrders, Game.Input.CurrentControllerType);
    }

    private void OnControllerChanged(Rewired.ControllerType controllerType)
    {
        UpdateNavigation(VisibleOrders, controllerType);
    }

    private void UpdateNavigation(List<ChristmasDinnerOrderUI> christmasDinnerOrderUis, Rewired.ControllerType controllerType)
    {
        // Nothing happens while the window is closed; opening it calls this again through
        // OnOpenWindow.
        if (!christmasDinnerOrderingWindowUI.IsActive) return;

        // The closure keeps the VisibleOrders list itself, not a copy, so one frame later it acts
        // on whatever the list holds after this frame's visibility changes.
        Game.Coroutines.StartWaitForNextFrame(() =>
        {
            // Only joystick control gets explicit navigation. The visible buttons are linked, the
            // first one gets focus and is also made the selected order, which enables the order
            // button if it has a recipe.
            if (controllerType == Rewired.ControllerType.Joystick && christmasDinnerOrderUis.Any())
            {
                var buttonList = christmasDinnerOrderUis
                    .Select(value => value.OrderButtonEventHandler.Button)
                    .ToList();

                var firstVisibleOrder = christmasDinnerOrderUis.FirstOrDefault();
                var button = firstVisibleOrder?.OrderButtonEventHandler?.Button;

                buttonList.SetAutoNavigation(true, true);
                EventSystem.current.SetSelectedGameObject(button?.gameObject);
                firstVisibleOrder?.SetChristmasDinnerOrderActive();
            }
        });
    }

    public void Initialize()
    {
        christmasDinnerGuestsManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
        christmasDinnerRecipesManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerRecipesManager>();

        InitializeEventsHandlers();
        // Items are created after events are wired and with preference ID -1; the per-guest
        // preference badges are set later in UpdateItemsData.
        InitlializeItems();
    }

    private void InitializeEventsHandlers()
    {
        OnDinnerChanged += christmasDinnerOrderingWindowUI.ChangeOrderButtonState;

        christmasDinnerGuestsManager.OnCreateAllChristmasDinnerGuest += OnCreateAllChristmasDinnerGuest;
        christmasDinnerOrderingWindowUI.OnOrderClick += ChristmasDinnerOrderingWindowUIOnOrderClick;
        christmasDinnerOrderingWindowUI.OnFilterToggleValueChanged += OnFilterToggleValueChanged;
        TVUI.onOrderRemove += GuestUIOnOrderRemove;
    }

    private void InitlializeItems()
    {
        // Each created order registers itself from its own Awake rather than being added here.
        foreach (var recipe in LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.EventDishList)
        {
            ChristmasDinnerOrderUI.Factory.Create(christmasDinnerOrderingWindowPanel, recipe, -1);
        }
    }

    public void RegisterChristmasDinnerOrderUI(ChristmasDinnerOrderUI christmasDinnerOrderUI) => 
        ChristmasDinnerOrderUIs.Add(christmasDinnerOrderUI);

    public void SetChristmasDinnerOrderActive(ChristmasDinnerOrderUI christmasDinnerOrderUI)
    {
        // Clears the outline on every registered order, hidden ones included, so only the new
        // selection is outlined afterwards.
        UnselectAllOrderUIs();

        SelectedChristmasDinnerOrderUI = christmasDinnerOrderUI;
        SelectedChristmasDinnerOrderUI.SetChristmasDinnerOutlineActive(true);
    }


    public void UnselectAllOrderUIs()
    {
        ChristmasDinnerOrderUIs.ForEach(order =>
        {
            order.SetChristmasDinnerOutlineActive(false);
        });
    }

    public void SetDefaultData()
    {
    }

    private void Update()
    {
        if (christmasDinnerOrderingWindowUI.IsActive)
        {
            if (Game.Input.JoystickControl && Game.Input.UIAccept2.GetButtonDown(false, ""))
            {
                // With a joystick, the secondary accept makes the order whose button holds
                // EventSystem selection the chosen order.
                var selectedOrder = ChristmasDinnerOrderUIs.FirstOrDefault(value => value.OrderButtonEventHandler.IsSelected);
                selectedOrder?.SetChristmasDinnerOrderActive();
            }

            if (Game.Input.UICancel.GetButtonDown(false, ""))
                ChristmasDinnerOrderingWindowUI.CloseWindow();
        }
    }

    private void UpdateItemsData(bool filterToggleValue)
    {
        // Deselecting first fires each visible item's exit event, which hides its info panel,
        // before visibility is recomputed.
        foreach (var item in VisibleOrders) item.OrderButtonEventHandler?.OnDeselect(null);
        UnselectAllOrderUIs();
        SelectedChristmasDinnerOrderUI = null;
        OnDinnerChanged?.Invoke(false);

        VisibleOrders.Clear();
        isInFilteringMode = filterToggleValue;

        foreach (var christmasDinnerOrderUI in ChristmasDinnerOrderUIs)
        {
            // Reads selectedGuest, so a guest click must have set it before this runs.
            var preferenceProductGroup = christmasDinnerOrderUI.Recipe
                .GetPreferenceProductGroupFromRecipe(selectedGuest.PreferredProductID);

            // && binds tighter than ||, so with the filter off every order is visible. With it on,
            // only orders whose recipe returns a product group for the guest's preferred product
            // are visible; the group converts to true when present.
            var visibleInFilteringMode = preferenceProductGroup && filterToggleValue || !filterToggleValue;

            // The badge is refreshed on hidden orders as well, so it is already correct when the
            // filter is switched off.
            christmasDinnerOrderUI.SetChristmasDinnerGuestPreference(preferenceProductGroup?.icon);
            christmasDinnerOrderUI.SetOrderActive(visibleInFilteringMode);

            if (visibleInFilteringMode) VisibleOrders.Add(christmasDinnerOrderUI);
        }

        UpdateNavigation(VisibleOrders, Game.Input.CurrentControllerType);
    }

    private void OnCreateAllChristmasDinnerGuest(List<ChristmasDinnerGuest> guests)
    {
        foreach (var guest in guests)
        {
            guest.OnLeftClickAtGuest += GuestOnLeftClick;
        }
    }

    private void OnFilterToggleValueChanged(bool value) => UpdateItemsData(value);

    private void GuestOnLeftClick(ChristmasDinnerGuest guest)
    {
        // Guests who have started consuming can no longer open the window to reorder.
        if (guest.StartedConsuming)
            return;
           
        selectedGuest = guest;
        var preferenceProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(selectedGuest.PreferredProductID);
        var preferenceProductIcon = preferenceProductGroup?.icon;
        var preferedProductLocalizedKey = Localization.Get($"product_{preferenceProductGroup.id}");

        christmasDinnerOrderingWindowUI?.SetBasicData(preferenceProductIcon, 
            guest.ChristmasDinnerGuestFace, 
            preferedProductLocalizedKey);
        // OpenWindow raises OnOpenWindow, which schedules navigation, and UpdateItemsData
        // schedules it again. Both run next frame over the rebuilt VisibleOrders.
        christmasDinnerOrderingWindowUI?.OpenWindow();
        // The filter state from the last use of the window carries over to the new guest.
        UpdateItemsData(isInFilteringMode);
    }

    private void ChristmasDinnerOrderingWindowUIOnOrderClick()
    {
        var order = SelectedChristmasDinnerOrderUI?.Recipe;

        // Without a selected recipe the click does nothing and the window stays open.
        if (order != null)
        {
            var orderedRecipe = christmasDinnerRecipesManager?.StartRecipe(selectedGuest, order);
            selectedGuest?.SetRecipe(orderedRecipe);
            christmasDinnerOrderingWindowUI?.CloseWindow();
        }
    }

    private void GuestUIOnOrderRemove(Recipe recipe)
    {
        // Clears the recipe of the first guest whose recipe has the removed recipe's globalId. If
        // no guest matches, nothing changes.
        christmasDinnerGuestsManager
            .ChristmasDinnerGuests
            .Find(guest => guest.Recipe?.globalId == recipe.globalId)
            ?.SetRecipe(null);
    }

    private void OnDestroy()
    {
        christmasDinnerGuestsManager.OnCreateAllChristmasDinnerGuest -= OnCreateAllChristmasDinnerGuest;
        christmasDinnerOrderingWindowUI.OnOrderClick -= ChristmasDinnerOrderingWindowUIOnOrderClick;
        christmasDinnerOrderingWindowUI.OnFilterToggleValueChanged -= OnFilterToggleValueChanged;
        Game.Input.OnControllerChanged -= OnControllerChanged;
        this.ChristmasDinnerOrderingWindowUI.OnOpenWindow -= ChristmasDinnerOrderingWindowUIOnOpenWindow;
        TVUI.onOrderRemove -= GuestUIOnOrderRemove;
    }
}
