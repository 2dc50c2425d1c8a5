/*
 * Clicking while holding a KnifeBetter makes the knife kinematic and moves it to a free spawn
 * point before the base click runs. Hover only responds while a knife is held.
 */
using UnityEngine;
using LanleTix;

public class KnifeBlockStand : WorkStand
{
    public override void OnLeftClick()
    {
        if (Player.Me.ActiveTool is KnifeBetter)
        {
            KnifeBetter knife = (KnifeBetter)Player.Me.ActiveTool;
            knife.PhysicsController.MoveRigidbody.isKinematic = true;
            Singleton<ActionsManager>.Me.Move(knife, GetFreeSpawnPoint());
        }

        base.OnLeftClick();
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        if (Player.Me.ActiveTool is KnifeBetter)
        {
            base.OnHover(over, beforeClick);
        }
    }
}
