using System;

/// <summary>
/// Class to be invoked when a pizza sauce machine is filled
/// </summary>
public class PizzaSauceMachineQuantityCheckStrategy : BaseContextStrategy
{
    private Pizza.PizzaSauceMachine PizzaSauceMachine { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Uses DestData set by the base call; a destination without the machine leaves the check
        // idle.
        PizzaSauceMachine = DestData.GetComponent<Pizza.PizzaSauceMachine>();

        IsInitialized = true;
        // The callback fires at once; the context is closed later by Update.
        callback?.Invoke();

        return this;
    }

    /// <summary>
    /// Update the current instance
    /// </summary>
    protected override void Update()
    {
        if (PizzaSauceMachine != null)
        {
            // Closes the current context every frame while the machine stays full.
            if (PizzaSauceMachine.IsFull)
            {
                ContextStrategyController.Me.CloseCurrentContext(null);
            }
        }
    }
}
