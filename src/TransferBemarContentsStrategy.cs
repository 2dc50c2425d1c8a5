/*
 * Moves ingredient grams out of the destination bemar into the source bemar. The amount is limited
 * by the free room in the source and by what the destination holds.
 */
using Pizza;
using Sushi;
using UnityEngine;

public class TransferBemarContentsStrategy : BaseContextStrategy {
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback) {
        base.ExecuteContext(srcData, destData, strategy, callback);
        var dest = destData.GetComponent<BemarBase>();
        var src = srcData.GetComponent<BemarBase>();

        // Without a source bemar, the strategy completes and closes the context at once.
        if (src == null) {
            Strategy.Complete();
            LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
            return this;
        }

        var isSushiBemar = src as SushiBemarBase;
        // A sushi bemar uses its own capacity; any other bemar uses the pizza constant.
        var capacity = isSushiBemar != null ? isSushiBemar.CapacityGrams : Game.Configurations.Pizza.Constants.PizzaBemarsConstants.BemarsVolumeCapacity;
        // With capacity 1000, source at 700 and destination at 500: min(300, 500) = 300 grams
        // moved.
        var gramsToTransferAndRemove =
            Mathf.Min(capacity - src.BemarContains.CurrentGramsWeight, dest.BemarContains.CurrentGramsWeight);
        if (gramsToTransferAndRemove > 0) {
            var currentOuterID = dest.BemarContains.CurrentContainsID;

            // The destination gives up the grams only if the source accepted them.
            if (src.BemarContains.TryAddIngredient(
                currentOuterID,
                gramsToTransferAndRemove,
                dest.BemarContains.CurrentInsidesType,
                Pizza.BemarContainsComponent.AddType.ByHand)) {
                dest.BemarContains.TakeOutIngredient(gramsToTransferAndRemove, out var outputIngredients);
            }
        }

        Initialize();
        return this;
    }
}
