/*
 * Liquid version of the limited sushi product. A click builds one temporary InfiniteProduct from
 * the template, passes it to TryCreateProduct for the chosen slot, and then destroys that
 * temporary object.
 */
using LanleTix;
using Spawnpoints;
using UnityEngine;

public class SushiLimitedLiquidProduct : SushiLimitedProduct {
    public override IMovable InstantiateTemplate()
    {
        LoadAsset(AssetBundleType.PRODUCTS);
        // Builds a product only when the template is loaded and exactly one part is to be spawned.
        // Otherwise it returns null and the click does nothing.
        if (pTemplate != null && partToSpawnCount == 1)
        {
            var product = Instantiate(pTemplate).GetComponent<InfiniteProduct>();
            // The clone of the group stats is tied to the new product.
            product.stats = group.stats.Clone(product);

            return product;
        }

        return null;
    }

    public override void OnLeftClick()
    {
        // Blocked while the player holds a container and blockTakeToContainers is set.
        if (!Player.Me.ActiveContainer.IsNull() && blockTakeToContainers) return;
        if (CanSpawnProduct())
        {
            var slot = WhereToCreate();
            if (slot != null)
            {
                var createdProduct = InstantiateTemplate();
                if (createdProduct != null)
                {
                    TryCreateProduct(createdProduct, slot);
                    if (createdProduct is Component probe)
                        Destroy(probe.gameObject);
                }
            }
        }
    }
}
