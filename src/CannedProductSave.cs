/*
 * Extends the product save with a can's empty and opened flags. Set records them only when the
 * movable is a CannedProduct, and loading lets the base product save build the object before
 * ApplySave restores the flags.
 */
using UnityEngine;

public class CannedProductSave : ProductSave
{
    public bool isEmpty;
    public bool isOpened;

    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);

        CannedProduct cannedProduct = movable as CannedProduct;
        if (cannedProduct != null)
        {
            isEmpty = cannedProduct.IsEmpty;
            isOpened = cannedProduct.IsOpened;
        }

        return this;
    }

    public override IMovable AfterLoadMovable()
    {

        // A result that is not a CannedProduct becomes null through the as cast and is returned as
        // null.
        CannedProduct cannedProduct = base.AfterLoadMovable() as CannedProduct;
        if (cannedProduct != null)
            cannedProduct.ApplySave(this);
        return cannedProduct;
    }
}
