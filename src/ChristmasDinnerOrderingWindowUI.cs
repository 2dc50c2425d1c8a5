/*
 * A window in which the player picks a dish for a guest. It reports opening, closing, order-button
 * clicks and filter-toggle changes as events for the ordering window manager, and receives guest
 * data and the order button's enabled state from it. Each frame while open it sets the cursor mode
 * by input device. Under joystick control it maps accept, cancel and a second cancel onto the
 * order button, the exit button and the filter toggle, and eases the scrollbar toward the row of
 * the selected order.
 */
using CS.GUI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasDinnerOrderingWindowUI : GUIGenericWindow
{
    /// <summary>
    /// Scrolling follows the selection only when more than 12 orders are visible; otherwise the
    /// scrollbar eases to 0.
    /// </summary>
    private const int MinOrdersAmountToScrollScrollbar = 12;
    private const int NumberOfOrdersInRow = 5;
    private const float SpeedMultiplierOfScrollbar = 4;

    [SerializeField] private Button exitButton = default;
    [SerializeField] private Button orderButton = default;
    [SerializeField] private Image preferenceProductIcon = default;
    [SerializeField] private Image guestIcon = default;
    [SerializeField] private AutoLocalizedText preferenceNameText = default;
    [SerializeField] private ChristmasDinnerOrderToggleEventHandler christmasDinnerOrderToggleEventHandler = default;
    [SerializeField] private Scrollbar scrollbar = default;

    ChristmasDinnerOrderingWindowManager orderingWindowManager;

    public event Action OnOpenWindow;
    public event Action OnCloseWindow;
    public event Action OnOrderClick;
    public event Action<bool> OnFilterToggleValueChanged;

    public void SetBasicData(Sprite preferenceProductIcon, Sprite guestIcon, string preferenceNameText)
    {
        this.preferenceProductIcon.sprite = preferenceProductIcon;
        this.guestIcon.sprite = guestIcon;
        this.preferenceNameText.text = Localization.Get(preferenceNameText ?? "");
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        // The scrollbar is reset before OnOpenWindow fires, so listeners see the window at its
        // starting scroll position.
        scrollbar.value = 0;
        OnOpenWindow?.Invoke();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        OnCloseWindow?.Invoke();
    }

    void Start()
    {
        orderingWindowManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();
        exitButton?.onClick.AddListener(OnExitButtonClick);
        orderButton?.onClick.AddListener(OnOrderButtonClick);
        christmasDinnerOrderToggleEventHandler.OnValueChanged += ChristmasDinnerOrderToggleEventHandlerOnValueChanged;
    }

    void Update()
    {
        if (IsActive)
        {
            if (Game.Input.JoystickControl)
            {
                Game.KitchenServices.KitchenInput.SetCursor(true, false);
                // Invoking onClick directly skips the button's own interactable check, so it is
                // tested here, and a disabled order button ignores accept.
                if (Game.Input.UIAccept.GetButtonDown(false, "") && orderButton != null && orderButton.interactable)
                    orderButton.onClick?.Invoke();

                if (Game.Input.UICancel.GetButtonDown(false, ""))
                    exitButton?.onClick?.Invoke();

                if (Game.Input.UICancel2.GetButtonDown(false, ""))
                {
                    var isOn = christmasDinnerOrderToggleEventHandler.FilterToogle.isOn;
                    // Flipping isOn raises the toggle's onValueChanged, which reaches the manager
                    // through OnFilterToggleValueChanged and refilters the list.
                    christmasDinnerOrderToggleEventHandler.FilterToogle.isOn = !isOn;
                }

                if (scrollbar != null)
                {
                    // Only active order objects are counted, which are the ones the manager left
                    // visible after filtering.
                    var filteredChristmasDinnerOrderUIs = orderingWindowManager?
                        .ChristmasDinnerOrderUIs.Where(value => value.gameObject.activeSelf).ToList();
                    var ordersCount = filteredChristmasDinnerOrderUIs?.Count ?? 0;
                    var newScrollBarValue = 0f;
                    if (ordersCount > MinOrdersAmountToScrollScrollbar)
                    {
                        var selectedOrder = filteredChristmasDinnerOrderUIs?
                            .Find(value => value.OrderButtonEventHandler.IsSelected);

                        var selectedOrderIndex = filteredChristmasDinnerOrderUIs?.IndexOf(selectedOrder) ?? 0;
                        var rows = Mathf.Ceil(ordersCount / NumberOfOrdersInRow);
                        var currentRow = Mathf.Ceil(selectedOrderIndex / NumberOfOrdersInRow);

                        // Example: with 20 visible orders there are 4 rows; selected index 10
                        // falls in row 2, so the target is 1 - 2/4 = 0.5. The first row gives a
                        // target of 1.
                        newScrollBarValue = 1 - currentRow / rows;
                    }
                    // Lerping by deltaTime times 4 moves the bar a fraction of the remaining
                    // distance each frame, so it eases toward the target instead of jumping.
                    var smoothedScrollbarValue = Mathf.Clamp01(Mathf.Lerp(scrollbar.value, newScrollBarValue, Time.deltaTime * SpeedMultiplierOfScrollbar));

                    scrollbar.value = smoothedScrollbarValue;
                }
            }
            else
            {
                Game.KitchenServices.KitchenInput.SetCursor(false, true);
            }
        }
    }

    private void ChristmasDinnerOrderToggleEventHandlerOnValueChanged(bool value) => OnFilterToggleValueChanged?.Invoke(value);

    private void OnExitButtonClick()
    {
        CloseWindow();
    }

    private void OnOrderButtonClick()
    {
        OnOrderClick?.Invoke();
    }

    /// <summary>
    /// Bound to the manager's OnDinnerChanged, so the button follows whether the selected order has
    /// a recipe.
    /// </summary>
    public void ChangeOrderButtonState(bool newState) => orderButton.interactable = newState;
}
