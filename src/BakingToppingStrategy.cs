/*
 * Lets the player resize the topping tool's spawn area with scroll input while the context is
 * open. With no ToppingDecorationTool on the source, it falls back to the default strategy at
 * once. Otherwise it marks itself initialized, notifies the baking service and picks a normal or
 * small starting area from the destination cake.
 */
using System;
using Baking;
using LanleTix;

public class BakingToppingStrategy : BaseContextStrategy
{
    private float Context_ScrollSensitivity { get; set; }

    private ToppingDecorationTool ToppingDecorationTool { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_ScrollSensitivity = GetFloatPropertyValue(strategy, "Context_ScrollSensitivity");

        ToppingDecorationTool = SrcData.GetComponent<ToppingDecorationTool>();
        if (ToppingDecorationTool == null)
        {
            // The caller's callback still runs before the fallback.
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }
        IsInitialized = true;
        callback?.Invoke();

        Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyToppingContextEntered();

        var destCake = destData.GetComponent<Cake>();
        // With no Cake on the destination, the tool's area size is left as it was.
        if(destCake != null)
        {
            if (destCake.IsNormalCake)
            {
                ToppingDecorationTool.SetNormalSpawnAreaSize();
                return this;
            }

            ToppingDecorationTool.SetSmallSpawnAreaSize();
        }

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext() || ToppingDecorationTool == null) return;

        // Example: a scroll value of 1 with sensitivity 2 gives 2 with a mouse and 0.2 with a
        // joystick, scaling joystick input down tenfold.
        var angle = 
            Game.Input.Scroll.GetAxis(true, "tut_Pick_Range_Up") * 
            this.Context_ScrollSensitivity * 
            (Game.Input.JoystickControl ? 0.1f : 1f);

        ToppingDecorationTool.ChangeSpawnAreaSize(angle);
    }
}
