/*
 * A door that turns a sink switch; on both open and close it passes
 * SinkDoubleTap.ChangeWaterStartPoint to the base Door in place of the caller's callback.
 */
using UnityEngine;

public class SinkSwitch : Door
{
    [SerializeField] private SinkDoubleTap sinkWater;

    protected override void Open(System.Action onComplete = null)
    {
        base.Open(sinkWater.ChangeWaterStartPoint);
    }

    public override void Close(System.Action onRotateEnd = null)
    {
        base.Close(sinkWater.ChangeWaterStartPoint);
    }

    protected override void TryDisplayHint()
    {
        if (IsHovered)
        {
            // The same as: no drawer check configured, or no drawer open.
            if ((_checkDrawers && !IsAnyDrawerOpen()) || (!_checkDrawers))
            {
                Game.Input.LeftClick.ShowUIHint("tut_rotate");
            }
        }
    }
}
