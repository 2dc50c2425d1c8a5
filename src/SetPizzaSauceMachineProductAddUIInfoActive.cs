/*
 * Shows or hides the product-add UI info on a pizza sauce machine found on the destination, then
 * finishes.
 */
using System;

public class SetPizzaSauceMachineProductAddUIInfoActive : BaseContextStrategy
{
    public float Context_UIInfoActive { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_UIInfoActive = GetFloatPropertyValue(strategy, "Context_UIInfoActive");

        var sauceMachine = DestData.GetComponent<Pizza.PizzaSauceMachine>();

        // A destination without the machine sauceMachine is ignored and the strategy still finishes.
        if (sauceMachine != null)
        {
            // Any positive value shows the info; 0 or a negative value hides it.
            sauceMachine.ProductAddUIInfoActive = Context_UIInfoActive > 0;
        }

        // Initialize(true) runs whether or not the machine was found.
        Initialize(true);

        return this;
    }
}
