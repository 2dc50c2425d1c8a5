/*
 * Shows the hover window with a stand container's contents when the player hovers a closed door,
 * but only once the thermal vision perk is unlocked. OnEnable subscribes to the door's open and
 * close events and starts a polling coroutine. Start either hooks the perk's unlock event or sets
 * the unlock flag. OnDisable removes those subscriptions and stops the coroutine. A static counter
 * shared by all doors keeps the window up for ten polls after product parts are seen.
 */
using System.Collections;
using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using UnityEngine;

public class DoorThermalVision : MonoBehaviour
{
    private Door door;

    public StandContainer StandContainer;

    private bool doorClose;

    private bool skillIsUnlock;

    private Coroutine update;

    /// <summary>
    /// Static, so every door reads and decrements the same countdown. A nonzero value means a show
    /// is still pending.
    /// </summary>
    private static int hoverShownCounter;

    private void OnEnable()
    {
        door = GetComponent<Door>();
        door.OnDoorOpen += OnDoorOpen;
        door.OnDoorClose += OnDoorClose;
        // Captures the door state at enable time; the open and close events keep it current
        // afterwards.
        doorClose = !door.IsDoorOpened;
        if (update == null)
        {
            update = StartCoroutine(HoverUpdate());
        }
    }

    private void Start()
    {
        ThermalVision perkStatic;
        // The unlock event is hooked only if the perk is still locked; a perk that was already
        // unlocked turns this door's heat view on at once.
        if (SkillSystem.TryGetPerkStatic<ThermalVision>(out perkStatic) && !perkStatic.IsUnlock)
        {
            perkStatic.OnPerkUnlock += SkillUnlock;
        }
        else if (SkillSystem.TryGetPerkStatic<ThermalVision>(out perkStatic) && perkStatic.IsUnlock)
        {
            skillIsUnlock = true;
        }
    }

    private void OnDisable()
    {
        door.OnDoorOpen -= OnDoorOpen;
        door.OnDoorClose -= OnDoorClose;
        ThermalVision perkStatic;
        if (SkillSystem.TryGetPerkStatic<ThermalVision>(out perkStatic) && !perkStatic.IsUnlock)
        {
            perkStatic.OnPerkUnlock -= SkillUnlock;
        }
        if (update != null)
        {
            StopCoroutine(update);
            update = null;
        }
    }

    private IEnumerator HoverUpdate()
    {
        bool hidden = false;
        while (true)
        {
            // Uses real time, so polling continues every 0.1 s even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.1f);
            if (skillIsUnlock)
            {
                if (door.IsHovered && doorClose)
                {
                    int productPartCount = StandContainer.MovablesRecursive.Where((IMovable x) => x != null && x is ProductPart).Select((IMovable x) => x as ProductPart).Count();
                    // Read before the refill below, so Show is called only when the counter was at
                    // zero. While hovering continues, the counter is refilled to 10 each poll
                    // without showing again.
                    bool noHoverPending = hoverShownCounter == 0;
                    if (productPartCount > 0)
                    {
                        hoverShownCounter = 10;
                    }
                    if (hoverShownCounter > 0 && noHoverPending)
                    {
                        hidden = false;
                        GUIKitchen.Me.hoverWindow.Show(StandContainer);
                        GamingPlatformManager.StatsAchievements.UnlockAchievement("USE_THERMAL_VISION");
                    }
                }
                else if (hoverShownCounter == 0 && !hidden)
                {
                    // Once hovering stops, the window stays up until the counter runs out, about
                    // ten polls or one second, and is then hidden once.
                    GUIKitchen.Me.hoverWindow.Hide(door);
                    hidden = true;
                }
                if (hoverShownCounter > 0)
                {
                    hoverShownCounter--;
                }
            }
        }
    }

    private void OnDoorClose()
    {
        doorClose = true;
    }

    private void OnDoorOpen()
    {
        doorClose = false;
    }

    public void SkillUnlock()
    {
        skillIsUnlock = true;
    }
}
