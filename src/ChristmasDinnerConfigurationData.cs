/*
 * Settings asset for the Christmas dinner mode. It holds the kitchen ID, limits and defaults for
 * game time and cardboard count, the guest prefabs, the notification and order UI templates with
 * the notification panel's timings and positions, and the notification sound names. Values are set
 * in the editor and read through read-only properties; Instance loads the asset from Resources on
 * first use and caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

[CreateAssetMenu(fileName = "ChristmasDinnerConfigurationData", menuName = "Christmas Dinner Configuraion")]
public class ChristmasDinnerConfigurationData : ScriptableObject
{
    [SerializeField] private string kitchenID;
    [SerializeField] private int minGameTime;
    [SerializeField] private int maxGameTime;
    [SerializeField] private int defaultGameTime;
    [SerializeField] private int minCardboardsNumber;
    [SerializeField] private int maxCardboardsNumber;
    [SerializeField] private int defaultCardboardsNumber;
    [SerializeField] private List<ChristmasDinnerGuest> christmasDinnerGuests;
    [SerializeField] private ChristmasDinnerNotificationUI notificationTemplate;
    [SerializeField] private float notificationAnimationAtStartDelay;
    [SerializeField] private float notificationAnimationAtShowDelay;
    [SerializeField] private float notificationPanelCollapsedPosition;
    [SerializeField] private float notificationPanelExtendedPosition;
    [SerializeField] private float notificationPanelAnimationDurationTime;
    [SerializeField] private ChristmasDinnerOrderUI christmasDinnerOrderUITemplate;
    [SerializeField] private List<string> christmasDinnerNotificationSoundsNames;

    public string KitchenID => kitchenID;

    public int MinGameTime => minGameTime;

    public int MaxGameTime => maxGameTime;

    public int MinCardboardsNumber => minCardboardsNumber;

    public int MaxCardboardsNumber => maxCardboardsNumber;

    public int DefaultGameTime => defaultGameTime;

    public int DefaultCardboardsNumber => defaultCardboardsNumber;

    /// <summary>
    /// Picks a new random guest on every read.
    /// </summary>
    public ChristmasDinnerGuest RandomChristmasDinnerGuest => christmasDinnerGuests.RandomElement();

    public ChristmasDinnerNotificationUI NotificationTemplate => notificationTemplate;

    public float NotificationAnimationAtStartDelay => notificationAnimationAtStartDelay;

    public float NotificationAnimationAtShowDelay => notificationAnimationAtShowDelay;

    public float NotificationPanelCollapsedPosition => notificationPanelCollapsedPosition;

    public float NotificationPanelExtendedPosition => notificationPanelExtendedPosition;

    public float NotificationPanelAnimationDurationTime => notificationPanelAnimationDurationTime;

    public ChristmasDinnerOrderUI ChristmasDinnerOrderUITemplate => christmasDinnerOrderUITemplate;

    /// <summary>
    /// Loaded from Resources on first access and kept in the static field. If the asset is not
    /// found, Load returns null, so the load is tried again on the next access.
    /// </summary>
    public static ChristmasDinnerConfigurationData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<ChristmasDinnerConfigurationData>("ChristmasDinnerConfigurationData/ChristmasDinnerConfigurationData");
            }

            return instance;
        }
    }

    public List<string> ChristmasDinnerNotificationSoundsNames => christmasDinnerNotificationSoundsNames;

    public ChristmasDinnerGuest GetChristmasDinnerGuest(int id)
    {
        // Returns the first guest prefab with that ID, or null if none has it.
        return christmasDinnerGuests.Find(christmasDinnerGuest => christmasDinnerGuest.ID == id);
    }

    public int GetRandomChristmasDinnerGuestID()
    {
        return christmasDinnerGuests.RandomElement().ID;
    }

    public List<int> GetAllChristmasDinnerGuestsIDs()
    {
        List<int> result = new List<int>();
        // IDs come in list order, with duplicates included.
        christmasDinnerGuests.ForEach(christmasDinnerGuest => result.Add(christmasDinnerGuest.ID));
        return result;
    }

    private static ChristmasDinnerConfigurationData instance;
}
