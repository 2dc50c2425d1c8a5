/*
 * Builds a notification from order or cancel views cloned from templates, one per recipe, and
 * animates it in through the base class's Appear coroutine. ShowOrder handles one recipe and plays
 * a sound, and ShowOrders handles a batch. For types other than Cancelled, the first recipe is
 * tracked, and Update redraws the time ribbon's text and sprite from that recipe's remaining time
 * every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUINotificationWithOrders : GUINotificationBase
{

    List<MonoBehaviour> spawnedOrders = new List<MonoBehaviour>();

    public Recipe MyRecipe { get; private set; }

    [SerializeField]
    GUIOrderInNotification orderTemplate;

    [SerializeField]
    GUICancelOrderInNotification cancelTemplate;

    [SerializeField]
    UnityEngine.UI.Image background;

	public int Count { get { return spawnedOrders.Count; } }

    [SerializeField]
    UnityEngine.UI.Image timeRibbon;
    [SerializeField]
    UnityEngine.UI.Text textOnTheTimeRibbon;
    [SerializeField]
    RectTransform oneDishRibbonPosition;
    [SerializeField]
    RectTransform multipleDishRibbonPosition;

    /// <summary>
    /// Drives the ribbon in Update. It is set only on the paths for types other than Cancelled.
    /// </summary>
    Recipe oneTrackedRecipe;

    [SerializeField]
    Sprite greenRibbon;
    [SerializeField]
    Sprite orangeRibbon;
    [SerializeField]
    Sprite redRibbon;

    public OrderNotificationType Type { get; private set; }

    public void ShowOrder(Recipe r, OrderNotificationType type, float time, Vector3 atPosition)
    {
        MyRecipe = r;
        Type = type;

        // A cancellation gets a cancel view and no ribbon. Other types get an order view and a
        // ribbon, which is shown only when the current game's standard time constrains recipes.
        if (type == OrderNotificationType.Cancelled)
        {
            SpawnCancel(r);
            timeRibbon.gameObject.SetActive(false);
        }
        else
        {
            SpawnOrder(r, type);
            timeRibbon.gameObject.SetActive(Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == true);
            timeRibbon.transform.localPosition = oneDishRibbonPosition.localPosition;
            // As the last sibling, the ribbon is drawn over the view that was just spawned.
            timeRibbon.transform.SetAsLastSibling();
            oneTrackedRecipe = r;
        }
        background.gameObject.SetActive(false);

        PlaySound(type);

        // Appear gets only the x coordinate, a 0.5 delay, the display time and a 0.5 animation
        // length.
        StartCoroutine(Appear(atPosition.x, 0.5f/*delay*/, time, 0.5f/*anim*/));
    }

    public void ShowOrders(List<Recipe> list, OrderNotificationType type, float time, Vector3 atPosition)
    {
        // The list must not be empty, because list[0] is read first. This path plays no sound.
        MyRecipe = list[0];
        Type = type;
     
        foreach(var rec in list)
        {
            if (type == OrderNotificationType.Cancelled)
                SpawnCancel(rec);
            else
                SpawnOrder(rec, type);
        }

        // Unlike ShowOrder, this does not check whether recipe time is constrained. Overtime
        // batches also pass -1 to Appear in place of the given time.
        timeRibbon.gameObject.SetActive(type != OrderNotificationType.Cancelled);

        if (type != OrderNotificationType.Cancelled && list.Count > 0)
        {
            oneTrackedRecipe = list[0];
            
                timeRibbon.transform.localPosition = multipleDishRibbonPosition.localPosition;

            timeRibbon.transform.SetAsLastSibling();
        }

        if(type == OrderNotificationType.Overtime)
        {
            time = -1;
        }

        StartCoroutine(Appear(atPosition.x, 0.5f/*delay*/, time, 0.5f/*anim*/));
    }

    /// <summary>
    /// Fills the clone before parenting it with worldPositionStays false, so it keeps its local
    /// transform values under this notification.
    /// </summary>
    GUIOrderInNotification SpawnOrder(Recipe r, OrderNotificationType notification)
    {
        var order = Instantiate(orderTemplate);
        order.Show(r, notification);

        order.transform.SetParent(transform, false);

        spawnedOrders.Add(order);
        return order;
    }

    GUICancelOrderInNotification SpawnCancel(Recipe r)
    {
        var cancel = Instantiate(cancelTemplate);
        cancel.Show(r);

        cancel.transform.SetParent(transform, false);

        spawnedOrders.Add(cancel);
        return cancel;
    }

    /// <summary>
    /// Assigns the sprite only when it changes, so Update does not set the same sprite again every
    /// frame.
    /// </summary>
    void SetRibbonSprite(Sprite sprite)
    {
        if(timeRibbon.sprite != sprite)
        {
            timeRibbon.sprite = sprite;
        }
    }

    void Update()
    {
        if(oneTrackedRecipe)
        {
            float time = oneTrackedRecipe.RemainingTime;
            textOnTheTimeRibbon.text = Recipe.TimeToMinuteString(time);

            // Bands are above 60 for green, above 0 up to 60 for orange, and 0 or less for red.
            // For example, 75 is green, 30 is orange and -5 is red.
            if(time > 60.0f)
            {
                SetRibbonSprite(greenRibbon);
            }
            else if(time > 0.0f)
            {
                SetRibbonSprite(orangeRibbon);
            }
            else
            {
                SetRibbonSprite(redRibbon);
            }
        }
    }

    void PlaySound(OrderNotificationType ont)
    {
        // Only New and Overtime have sounds; every other type plays nothing.
        switch(ont)
        {
            case OrderNotificationType.New:
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("NewOrder", 1f, null, 0.5f);
                break;
            case OrderNotificationType.Overtime:
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("OrderOvertime", 1f, null, 0.5f);
                break;
        }
    }
}
