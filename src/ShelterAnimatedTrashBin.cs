/*
 * Trash spawn point with an opening animation. Hover and click do something only while the player
 * holds a movable that can be dumped, and a click fires the IsOpen trigger before the base click
 * logic.
 */
using UnityEngine;
using LanleTix;

public class ShelterAnimatedTrashBin : TrashSpawnPoint
{
    [SerializeField] private Animator animator;
    
    private static readonly int IsOpen = Animator.StringToHash("IsOpen");
    
    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable.CanDump)
        {
            base.OnHover(over, beforeClick, lookForRange);
            ShowOutline(over, beforeClick);
        }
    }

    public override void OnLeftClick()
    {
        if (Player.Me.ActiveMovable.IsNull()) return;

        if (!Player.Me.ActiveMovable.CanDump) return;

        animator.SetTrigger(IsOpen);
        base.OnLeftClick();
    }
}
