/*
 * Saves the seasoning index of an infinite spice product and sets it back after the base product
 * save rebuilds the object. A missing or mismatched object is logged and yields null.
 */
using UnityEngine;

public class InfiniteSpiceProductSave : ProductSave
{
    public int currentIndex;

    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);

        InfiniteSpiceProduct spiceProduct = movable as InfiniteSpiceProduct;
        if (spiceProduct != null)
        {
            // For any other movable type, currentIndex stays at its default of 0.
            currentIndex = spiceProduct.GetCurrentSeasoningIndex();
        }

        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        InfiniteSpiceProduct spiceProduct = base.AfterLoadMovable() as InfiniteSpiceProduct;
        if (spiceProduct != null)
        {
            spiceProduct.SetSeasoningIndex(currentIndex);

        }
        else {
            Debug.LogError("Null after load, return");
            return null;
        }

        return spiceProduct;
    }

}
