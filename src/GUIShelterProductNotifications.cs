/*
 * Shows product notifications in a fixed number of stacked slots. Callers queue
 * ShelterNotificationIds entries. While this component is enabled, a coroutine moves at most one
 * entry per frame into the first free slot. It builds the icon, the "+amount" text and a localized
 * name, then spawns the template at that slot's height. When a shown notification reports its
 * destruction, its slot is freed, the remaining ones move down to the lowest indices, and each is
 * tweened to its new height. ClearNotifications drops everything pending and shown, then restarts
 * the processing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class GUIShelterProductNotifications : MonoBehaviour
{
    /// <summary>
    /// Number of notifications that can be on screen at once; it sizes the slot array in Awake.
    /// </summary>
    [SerializeField]
    private int maxQueueCapacity;

    [SerializeField]
    private float slidingUpSpeed;

    [SerializeField]
    private float notificationOffsetY;

    [SerializeField]
    private ShelterNotification notificationTemplate;

    /// <summary>
    /// Slot i holds the notification placed at height i times notificationOffsetY; a null entry
    /// marks a free slot.
    /// </summary>
    private ShelterNotification[] notificationSlots;

    private Queue<ShelterNotificationIds> pendingNotifications;

    /// <summary>
    /// Cleared during ClearNotifications so each destroyed notification only frees its slot,
    /// without compacting or tweening the others.
    /// </summary>
    private bool shouldCheckNotifications = true;

    private void Awake()
    {
        notificationSlots = new ShelterNotification[maxQueueCapacity];

        pendingNotifications = new Queue<ShelterNotificationIds>();
    }

    /// <summary>
    /// Processing restarts on every enable, and OnDisable stops it. Queued entries persist across
    /// disable, so they resume when the component is enabled again.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(ProcessPendingNotifications());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void CheckNotifications()
    {
        // Compaction and tweening are skipped when every slot is already empty.
        if (notificationSlots.Any(notification => !notification.IsNull()))
        {
            RearrangeSlots();

            MoveNotificationsUp();
        }
    }

    public void AddNotificationToQueue(ShelterNotificationIds notification)
    {
        // A queued entry with the same Id absorbs the amount. Queued id 7 with amount 2, then id 7
        // with amount 3, shows one "+5". Both Id and AssetBundleType are compared, and notices
        // already shown never merge.
        ShelterNotificationIds potentialExistantRepeatedNotification = pendingNotifications.ToArray().Where(element => element.Id == notification.Id && element.AssetBundleType == notification.AssetBundleType).FirstOrDefault();

        if (!potentialExistantRepeatedNotification.IsNull())
        {
            potentialExistantRepeatedNotification.Amount += notification.Amount;
        }
        else
        {
            pendingNotifications.Enqueue(notification);
        }
    }

    public void AddNotificationsToQueue(List<ShelterNotificationIds> notifications)
    {
        foreach (ShelterNotificationIds notification in notifications)
        {
            AddNotificationToQueue(notification);
        }
    }

    /// <summary>
    /// Places the notification by slot index. For example, slot 2 with an offset of 40 sets an
    /// anchored y of 80. The slot must be within the array's bounds.
    /// </summary>
    public void NotificationApppear(int slot, Sprite icon, string amount, string message)
    {
        ShelterNotification notification = Instantiate(notificationTemplate, transform);
        notification.gameObject.SetActive(true);

        RectTransform rectTransform = notification.GetComponent<RectTransform>();
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, slot * notificationOffsetY);

        notificationSlots[slot] = notification;

        notification.InitializeNotification(icon, amount, message);
        notification.Appear();
    }

    /// <summary>
    /// Called by a notification as it is destroyed. A notification not found in any slot yields -1,
    /// and no slot is cleared.
    /// </summary>
    public void NotificationDestroyed(ShelterNotification notification)
    {
        int notificationSlotIndex = GetNotificationSlotIndex(notification);

        if(notificationSlotIndex > -1)
        {
            notificationSlots[notificationSlotIndex] = null;
        }

        if (shouldCheckNotifications)
        {
            CheckNotifications();
        }
    }

    /// <summary>
    /// StopAllCoroutines also stops the queue coroutine, so it is started again once every shown
    /// notification has been destroyed.
    /// </summary>
    public void ClearNotifications()
    {
        shouldCheckNotifications = false;
        StopAllCoroutines();
        pendingNotifications.Clear();

        foreach (var notification in notificationSlots)
        {
            if (!notification.IsNull())
            {
                notification.DestroyNotification();
            }
        }

        shouldCheckNotifications = true;
        StartCoroutine(ProcessPendingNotifications());
    }

    /// <summary>
    /// Returns -1 when all slots are taken, and ProcessQueue then leaves the queue untouched until
    /// a slot frees.
    /// </summary>
    private int GetFirstEmptySlot()
    {
        for (int i = 0; i < notificationSlots.Length; i++)
        {
            if (notificationSlots[i].IsNull())
            {
                return i;
            }
        }

        return -1;
    }

    private int GetNotificationSlotIndex(ShelterNotification notification)
    {
        for (int i = 0; i < notificationSlots.Length; i++)
        {
            if (notification == notificationSlots[i])
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Moves occupied slots to the front in their existing order. For example, [A, null, B] becomes
    /// [A, B, null].
    /// </summary>
    private void RearrangeSlots()
    {
        List<ShelterNotification> tempNotifications = new List<ShelterNotification>();

        for (int i = 0; i < notificationSlots.Length; i++)
        {
            if (!notificationSlots[i].IsNull())
            {
                tempNotifications.Add(notificationSlots[i]);
                notificationSlots[i] = null;
            }
        }

        for(int i = 0; i < tempNotifications.Count; i++)
        {
            notificationSlots[i] = tempNotifications[i];
        }
    }

    /// <summary>
    /// Each notification is tweened to its slot height, and slidingUpSpeed is passed as the tween
    /// duration. After compaction, for example, B slides from 2 offsets down to 1 offset.
    /// </summary>
    private void MoveNotificationsUp()
    {
        for(int i = 0; i < notificationSlots.Length; i++)
        {
            ShelterNotification thisNotification = notificationSlots[i];
            
            if (!thisNotification.IsNull())
            {
                thisNotification.ChangeTweenY(notificationOffsetY, slidingUpSpeed, i);
            }
        }
    }

    private void ProcessNotification(int emptySlot, ShelterNotificationIds notificationIds)
    {
        AssetBundleType assetBundleType = notificationIds.AssetBundleType;
        int assetId = notificationIds.Id;
        // An amount of 3 gives "+3"; zero or negative gives empty text.
        string amount = notificationIds.Amount > 0 ? $"+{notificationIds.Amount}" : "";
        string productName = "";
        Sprite icon = PresentationUtils.GetIcon(assetBundleType, notificationIds.Id);

        // The localization key prefix depends on the asset type, and products and parts share
        // "product_". Virtual items take their name key from the shop content found through price
        // data. Fractured and unlisted types keep an empty name.
        switch (assetBundleType)
        {
            case AssetBundleType.PRODUCTS:
            case AssetBundleType.PARTS:
                productName = Localization.Get($"product_{assetId}");
                break;
            case AssetBundleType.CONTAINERS:
                productName = Localization.Get($"container_{assetId}");
                break;
            case AssetBundleType.DUMMY:
                productName = Localization.Get($"dummy_{assetId}");
                break;
            case AssetBundleType.TOOLS:
                productName = Localization.Get($"tool_{assetId}");
                break;
            case AssetBundleType.VIRTUAL:
                Configuration.PricesConfigurationData.PriceData priceData = Game.Configurations.Common.Prices.GetPriceData(notificationIds.Id, AssetBundleType.VIRTUAL);
                productName = Localization.Get(Game.Configurations.Common.Prices.GetContent<ShopVirtualItem>(priceData).PresentationNameLocalizationKey);
                break;
            case AssetBundleType.FRACTURED:
                break;
        }

        NotificationApppear(emptySlot, icon, amount, productName);
    }

    /// <summary>
    /// Handles at most one entry per call, and the coroutine calls it once a frame.
    /// </summary>
    private void ProcessQueue()
    {
        int emptySlot = GetFirstEmptySlot();

        if (pendingNotifications.Count > 0 && emptySlot > -1)
        {
            ShelterNotificationIds notificationIds = pendingNotifications.Dequeue();

            ProcessNotification(emptySlot, notificationIds);
        }
    }

    private IEnumerator ProcessPendingNotifications()
    {
        while (true)
        {
            ProcessQueue();
            yield return null;
        }
    }
}
