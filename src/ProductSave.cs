/*
 * Saves a product's pose, and stats for infinite products. On load it recreates the product
 * through ProductsManager, but only when its asset id is among the manager's group templates.
 */
using UnityEngine;
using System.Linq;

public class ProductSave : MovableSave
{

    public ProductStats stats;


    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);

        InfiniteProduct p = movable as InfiniteProduct;
        if (p != null)
        {
            stats = p.stats;
        }

        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        if (!IsAttachedToProductsManager(assetId))
        {
            Debug.LogWarning("LOAD: SaveLoadManager tries to load a product which is not attached to productsmanager");
            return null;
        }

        // The stats are reapplied before OnCreate runs. A null product logs an error and falls
        // through to the final check, which returns null for it as well as for any product that is
        // not IMovable.
        Product product = ProductsManager.Me.CreateProduct(assetId, position, scale, rotation, false);
        if (product != null)
        {
            if (product is InfiniteProduct)
            {
                ((InfiniteProduct)product).stats = stats;
            }
            product.OnCreate(null);
        }
        else
        {
            Debug.LogError("LOAD: Missing Product " + movableId + " " + assetId);
        }

        if (!(product is IMovable)) return null;

        return (IMovable)product;
    }
    private bool IsAttachedToProductsManager(int ProductID)
    {
        return ProductsManager.Me
                .GetProductGroupsTemplates()
                .ToList()
                .Exists(x => x.id == ProductID);
    }
}
