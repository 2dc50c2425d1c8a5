/*
 * A context strategy that opens or closes an IOpenable, preferring the one on the source object
 * and falling back to the destination. A Context_OpenClose value of exactly 1 opens, and any other
 * value closes. Initialization happens in the open/close callback, or immediately when there is no
 * source or nothing to operate.
 */
using UnityEngine;

internal class IOpenableOpenCloseStrategy : BaseContextStrategy
{
    public float Context_OpenClose { get; set; } 

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_OpenClose = GetFloatPropertyValue(strategy, nameof(Context_OpenClose));

        // With no source object, the strategy finishes immediately without checking the
        // destination.
        if (SrcData == null)
        {
            Initialize(true);
            return this;
        }

        IOpenable iOpenable = SrcData.GetComponent<IOpenable>();
        IOpenable iOpenableDest = DestData != null ? DestData.GetComponent<IOpenable>() : null;

        if (iOpenable != null)
        {
            // Initialize(true) runs only when the IOpenable invokes this callback after its open
            // or close.
            iOpenable.OpenClose(Context_OpenClose == 1, () => Initialize(true));
        }
        else if (iOpenableDest != null)
        {
            iOpenableDest.OpenClose(Context_OpenClose == 1, () => Initialize(true));
        }
        else
        {
            Debug.LogWarning("Couldn't find anything to open/close.");
            Initialize(true);
        }

        return this;
    }    
}
