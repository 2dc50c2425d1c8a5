/*
 * Pours an infinite fluid product from the source into the container of a bemar on the
 * destination, adding only as much as fits and subtracting the added amount from the source's
 * quantity. Initialize(true) is called whether or not both components were found.
 */
using Pizza;
using UnityEngine;
using LanleTix;

public class SushiFluidStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        InfiniteFluidProduct productInstance = srcData.GetComponent<InfiniteFluidProduct>();
        Sushi.SushiBemarBase bemarInstance = destData.GetComponent<Sushi.SushiBemarBase>();

        if (productInstance != null && bemarInstance != null)
        {
            var containComp = bemarInstance.BemarContains;
            
            // When overflow is enabled the maximum leaves room for the whole offered quantity, so
            // nothing is held back.
            bool isAddedAmountUnlimited = containComp.ProductVolumeOverflowEnabled;
            float maxAddableAmount = isAddedAmountUnlimited
                ? containComp.CurrentGramsWeight + productInstance.Quantity
                : containComp.CurrentContainsMaximumGramsWeight;
            float remainingFreeSpaceRange = maxAddableAmount - containComp.CurrentGramsWeight;
            
            // Example without overflow: 300 g held, 500 g maximum and 400 offered leave 200 g of
            // space, so 200 is added and the source keeps 200.
            var amountToAdd = Mathf.Clamp(productInstance.Quantity, 0, remainingFreeSpaceRange);
            containComp.TryAddIngredient(productInstance.group.id, amountToAdd, BemarInsidesType.Custom,
                BemarContainsComponent.AddType.ByHand);
            // The quantity is an integer, so the added amount is truncated before it is
            // subtracted.
            productInstance.Quantity -= (int)amountToAdd;
        }

        Initialize(true);

        return this;
    }
}
