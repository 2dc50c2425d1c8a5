/*
 * Keeps one notification per dinner guest on a collapsible side panel and keeps them in step with
 * guest and dish events. Awake builds the notification list and the collapse animation from the
 * shared configuration, then registers itself as a dinner module. Initialize must run after the
 * guests and ordering-window modules are registered, because it looks them up and subscribes to
 * their events. Guest creation spawns notifications keyed by guest UniqueID, recipe orders swap
 * the dish shown, and dish put/take events toggle the checkmark. The ordering window and the pause
 * menu both collapse the panel while open and restore it on close.
 */
using CS.GUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChristmasDinnerNotificationUIManager : MonoBehaviour, IChristmasDinnerModule
{
    [SerializeField] private RectTransform christmasDinnerNotificationPanel = default;

    private ChristmasDinnerGuestsManager christmasDinnerGuestsManager;
    private ChristmasDinnerConfigurationData christmasDinnerConfigurationData;
    private ChristmasDinnerOrderingWindowManager christmasDinnerOrderingWindowManager;
    private ChristmasDinnerOrderingWindowUI christmasDinnerOrderingWindowUI;

    private bool notificationsWasCollapsed;

    /// <summary>
    /// Filled through RegisterChristmasDinnerNotification. Lookups by ID search this list, so a
    /// notification that never registered is skipped by every update below.
    /// </summary>
    public List<ChristmasDinnerNotificationUI> ChristmasDinnerNotifications { get; private set; }
    public ChristmasDinnerNotificationUICollapseAnimation NotificationUICollapseAnimation { get; private set; }

    public void RegisterChristmasDinnerNotification(ChristmasDinnerNotificationUI christmasDinnerNotification) =>
        ChristmasDinnerNotifications.Add(christmasDinnerNotification);

    public void UnregisterChristmasDinnerNotification(ChristmasDinnerNotificationUI christmasDinnerNotification) => 
        ChristmasDinnerNotifications.Remove(christmasDinnerNotification);

    /// <summary>
    /// SingleOrDefault returns null when no notification has the ID and throws if two registered
    /// notifications share one, so IDs must stay distinct. It also returns null before Awake has
    /// created the list.
    /// </summary>
    public ChristmasDinnerNotificationUI GetChristmasDinnerNotificationByID(int id) => 
        ChristmasDinnerNotifications?.SingleOrDefault(notification => notification.ID == id);

    public void SetActive(bool value) => gameObject.SetActive(value);

    public void Initialize() 
    {
        InitializeEventsHandlers();
    }

    public void SetDefaultData()
    {
    }

    private void Awake()
    {
        christmasDinnerConfigurationData = ChristmasDinnerConfigurationData.Instance;
        ChristmasDinnerNotifications = new List<ChristmasDinnerNotificationUI>();
        NotificationUICollapseAnimation = new ChristmasDinnerNotificationUICollapseAnimation(christmasDinnerNotificationPanel,
            christmasDinnerConfigurationData.NotificationPanelCollapsedPosition,
            christmasDinnerConfigurationData.NotificationPanelExtendedPosition,
            christmasDinnerConfigurationData.NotificationPanelAnimationDurationTime);

        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerNotificationUIManager>(this);
    }

    private void Update()
    {
        // The preferences button is ignored while any generic window, such as the ordering window,
        // is open.
        if (!GUIGenericWindow.AnyWindowActive && 
            Game.Input.WinterTutorialWindow.GetButtonDown(true, "cardboard_preferences")) 
        {
            NotificationUICollapseAnimation.JustDoItBitch();
        }
    }

    private void OnDestroy()
    {
        // Each source is checked before unsubscribing because Initialize may never have run, which
        // leaves these references null.
        if (christmasDinnerGuestsManager != null)
        {
            christmasDinnerGuestsManager.OnCreateAllChristmasDinnerGuest -= OnCreateAllChristmasDinnerGuest;
            christmasDinnerGuestsManager.OnPutChristmasDinnerDish -= OnPutChristmasDinnerDish;
            christmasDinnerGuestsManager.OnTakeChristmasDinnerDish -= OnTakeChristmasDinnerDish;
        }
        if (christmasDinnerOrderingWindowUI != null)
        {
            christmasDinnerOrderingWindowUI.OnOpenWindow -= ChristmasDinnerOrderingWindowUIOnOpenWindow;
            christmasDinnerOrderingWindowUI.OnCloseWindow -= ChristmasDinnerOrderingWindowUIOnCloseWindow;
        }
        if (GUIKitchen.Me != null && GUIKitchen.Me.pauseMenu != null)
        {
            GUIKitchen.Me.pauseMenu.WindowClosed -= ChristmasDinnerOrderingWindowUIOnCloseWindow;
            GUIKitchen.Me.pauseMenu.WindowOpened -= ChristmasDinnerOrderingWindowUIOnOpenWindow;
        }
    }

    private void InitializeEventsHandlers()
    {
        christmasDinnerGuestsManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me
            ?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
        christmasDinnerOrderingWindowManager = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me
            ?.ChristmasDinnerModules.Get<ChristmasDinnerOrderingWindowManager>();
        christmasDinnerOrderingWindowUI = christmasDinnerOrderingWindowManager.ChristmasDinnerOrderingWindowUI;

        christmasDinnerGuestsManager.OnCreateAllChristmasDinnerGuest += OnCreateAllChristmasDinnerGuest;
        christmasDinnerGuestsManager.OnPutChristmasDinnerDish += OnPutChristmasDinnerDish;
        christmasDinnerGuestsManager.OnTakeChristmasDinnerDish += OnTakeChristmasDinnerDish;
        christmasDinnerOrderingWindowUI.OnOpenWindow += ChristmasDinnerOrderingWindowUIOnOpenWindow;
        christmasDinnerOrderingWindowUI.OnCloseWindow += ChristmasDinnerOrderingWindowUIOnCloseWindow;
        // The pause menu reuses the ordering-window handlers, so opening either one collapses the
        // panel and closing it restores the earlier state.
        GUIKitchen.Me.pauseMenu.WindowClosed += ChristmasDinnerOrderingWindowUIOnCloseWindow;
        GUIKitchen.Me.pauseMenu.WindowOpened += ChristmasDinnerOrderingWindowUIOnOpenWindow;

    }

    private void ChristmasDinnerOrderingWindowUIOnOpenWindow()
    {
        // Records whether the panel was already collapsed, so closing extends it only if it was
        // extended before. With no animation the state counts as collapsed.
        notificationsWasCollapsed = NotificationUICollapseAnimation?.IsCollapsed() ?? true;
        NotificationUICollapseAnimation.Collapse();
    }

    private void ChristmasDinnerOrderingWindowUIOnCloseWindow()
    {
        if (!notificationsWasCollapsed)
            NotificationUICollapseAnimation.Extend();
    }

    /// <summary>
    /// A null recipe means the guest's order was cleared, so the notification goes back to its
    /// default dish image.
    /// </summary>
    private void GuestOnOrderRecipe(int id, Recipe recipe)
    {
        if(recipe != null)
        {
            GetChristmasDinnerNotificationByID(id)?.SetChristmasDinnerDish(recipe.image);
            return;
        }
        GetChristmasDinnerNotificationByID(id)?.SetDefaultChristmasDinnerDish();       
    }

    private void OnCreateAllChristmasDinnerGuest(List<ChristmasDinnerGuest> guests)
    {
        foreach (var guest in guests)
        {
            var preferenceProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(guest.PreferredProductID);
            // The notification takes the guest's UniqueID as its ID, which is the key
            // GuestOnOrderRecipe and the dish handlers look up later.
            ChristmasDinnerNotificationUI.Factory.Create(christmasDinnerNotificationPanel,
                guest.UniqueID,
                guest.ChristmasDinnerGuestFace, 
                preferenceProduct.icon);

            guest.OnOrderRecipe += GuestOnOrderRecipe;
            // A guest that already holds a recipe gets its dish shown at once, because the
            // subscription above cannot catch an order made before it.
            if (guest.Recipe != null)
            {
                GetChristmasDinnerNotificationByID(guest.UniqueID)?.SetChristmasDinnerDish(guest.Recipe.image);
            }
        }
    }

    /// <summary>
    /// Putting a dish clears the checkmark and taking it sets it. The dish ID is looked up as a
    /// notification ID, so it only has an effect when it matches a registered guest's UniqueID.
    /// </summary>
    private void OnPutChristmasDinnerDish(ChristmasDinnerDishData dishData)
    {
        SetChristmasDinnerNotificationCheckmark(dishData.ID, false);
    }

    private void OnTakeChristmasDinnerDish(ChristmasDinnerDishData dishData)
    {
        SetChristmasDinnerNotificationCheckmark(dishData.ID, true);
    }

    private void SetChristmasDinnerNotificationCheckmark(int id, bool value)
    {
        var notification = GetChristmasDinnerNotificationByID(id);

        notification?.SetChristmasDinnerCheckmarkActive(value);
    }
}
