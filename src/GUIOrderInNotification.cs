/*
 * Fills one order slot in a notification. The recipe image is set at once, and the special icon,
 * label and background are set after the frame ends. The background uses the Mod sprite variant
 * when a special icon sprite was assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class GUIOrderInNotification : MonoBehaviour
{
    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Image background;
    [SerializeField]
    protected Image specialIcon;

    [SerializeField]
    protected Text label;

    [SerializeField]
    Sprite standard;
    [SerializeField]
    Sprite standardMod;
    [SerializeField]
    Sprite newly;
    [SerializeField]
    Sprite newlyMod;
    [SerializeField]
    Sprite overtime;
    [SerializeField]
    Sprite overtimeMod;

    public virtual void Show(Recipe r, OrderNotificationType type)
    {
        image.sprite = r.image;
        Game.Coroutines.StartWaitForEndOfFrame(() => SetSpecialIcon(r, type));
    }

    private void SetSpecialIcon(Recipe r, OrderNotificationType type)
    {
        // This must run before the switch, because the switch reads specialIcon.sprite to pick the
        // background.
        TemporalSingleton<SpecialOrderIcon>.Me.SetSpecialIcon(r, specialIcon, false);
        
        switch (type)
        {
            case OrderNotificationType.NearEnd:
                label.text = Localization.Get("notify_minute_left");
                background.sprite = specialIcon.sprite != null ? standardMod : standard;
                break;
            case OrderNotificationType.New:
                label.text = Localization.Get("notify_new_order");
                background.sprite = specialIcon.sprite != null ? newlyMod : newly;
                break;

            // Overtime always uses overtimeMod and a fixed label color. Types not listed here
            // leave the label and background unchanged.
            case OrderNotificationType.Overtime:
                label.text = Localization.Get("notify_overtime");
                label.color = new Color(0.98f, 0.79f, 0.52f);
                background.sprite = overtimeMod;
                break;
        }
    }
}
