/*
 * Opens the source can as soon as the context starts, then initializes right away.
 */
using System;
using DG.Tweening;
using LanleTix;

public class CannedMeatContextStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        if (SrcData == null)
        {
            Initialize(true);
            return this;
        }

        // OpenCan gets no completion callback, so the Initialize below does not wait for the can
        // to open.
        srcData.GetComponent<CannedProduct>().OpenCan(null);

        Initialize(true);

        return this;
    }
}
