/*
 * Spawn point that outlines itself while an end-game movable aimed at it is registered. Awake
 * subscribes to EndGameMovable's static register and unregister events, and OnDestroy removes
 * those handlers. A movable counts as aimed here when its MainDestination equals the first entry
 * of movableDestinations. Hover only toggles the custom hover target's display and does not call
 * the base hover.
 */
using System.Linq;

public class EndGameSpawnPoint : SpawnPoint
{
    public override void Awake()
    {
        base.Awake();
        EndGameMovable.OnMovableUnregistered += DisableOutline;
        EndGameMovable.OnMovableRegistered += EnableOutline;
    }

    /// <summary>
    /// The events are static, so handlers left attached would keep calling into this destroyed
    /// spawn point.
    /// </summary>
    private void OnDestroy()
    {
        EndGameMovable.OnMovableUnregistered -= DisableOutline;
        EndGameMovable.OnMovableRegistered -= EnableOutline;
    }

    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        if (CustomHoverTarget != null)
        {
            if (over)
            {
                CustomHoverTarget.shouldDisplayOnHover = true;
                Game.Coroutines.StartCoroutine(CustomHoverTarget.DisplayOnHover(0));
            }
            else
                CustomHoverTarget.shouldDisplayOnHover = false;
        }
    }
    
    private void EnableOutline(EndGameMovable movable)
    {
        if (movable.MainDestination == movableDestinations.FirstOrDefault())
        {
            ShowOutline(true, true);
        }
    }

    private void DisableOutline(EndGameMovable movable)
    {
        if (movable.MainDestination == movableDestinations.FirstOrDefault())
        {
            HideOutline();
        }
    }

    public override void ShowOutline(bool over, bool beforeClick)
    {
        StopOutlineCoroutine();
        Outline(over, OutlineMode.Hover);
    }
}
