/*
 * Runs the inherited whole-product use, but lets the destination bemar's contents overflow their
 * product volume until completion turns overflow back off.
 */
using System;
using Pizza;

public class BemarWholeInfiniteProductUseStrategy : WholeInfiniteProductUseStrategy
{
    private BemarBase BemarBase { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        DestData.GetComponent<BemarBase>()?.BemarContains?.SetProductVolumeOverflowEnabled(true);

        return this;
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        // Runs after base completion; a missing BemarBase or contents skips it without error.
        DestData.GetComponent<BemarBase>()?.BemarContains?.SetProductVolumeOverflowEnabled(false);
    }
}
