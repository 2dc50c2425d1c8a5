/*
 * Forces an infinite fluid source open or closed according to a single strategy property, then
 * finishes immediately.
 */
using UnityEngine;

public class OpenCloseInfiniteFluidStrategy : BaseContextStrategy
{
    /// CONTEXT STRATEGY VARS ///
    public float Context_OpenClose { get; set; }
    ////////////////////////////

    InfiniteProduct _fluidProduct;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        this.Context_OpenClose = GetFloatPropertyValue(strategy, "Context_OpenClose");

        if (SrcData == null)
        {
            // With no source there is nothing to open or close, so the strategy just finishes.
            Initialize(true);
            return this;
        }

        // The InfiniteProduct is looked up on the source first, then on the destination.
        _fluidProduct = SrcData.GetComponent<InfiniteProduct>();
        if (_fluidProduct == null)
            _fluidProduct = DestData.GetComponent<InfiniteProduct>();

        // Zero or a negative value closes the source; any positive value opens it.
        if (this.Context_OpenClose <= 0f)
            _fluidProduct.ForceClose();
        else
            _fluidProduct.ForceOpen();

        Initialize(true);

        return this;
    }
}
