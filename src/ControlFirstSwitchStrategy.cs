/*
 * Passes the special-action key to the first Switch found under the destination as a left click,
 * for as long as the context can execute.
 */
using System;
using LanleTix;

public class ControlFirstSwitchStrategy : BaseContextStrategy
{
    private Switch firstSwitch;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // GetComponentInChildren checks the destination itself first and finds only active
        // components; with none found, presses do nothing.
        firstSwitch = destData.GetComponentInChildren<Switch>();

        IsInitialized = true;

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        if (Game.Input.SpecialAction.GetButtonDown(true, "tut_switch"))
        {
            if (firstSwitch != null) firstSwitch.OnLeftClick();
        }
    }
}
