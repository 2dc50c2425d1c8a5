/*
 * Builds one InfiniteProduct from the template with cloned group stats, searching the instance's
 * children for it; returns null unless exactly one part is to spawn.
 */
using UnityEngine;
using LanleTix;

public class LimitedSpiceProduct : LimitedProduct
{
    public override IMovable InstantiateTemplate()
    {
        LoadAsset(AssetBundleType.PRODUCTS);
        if (pTemplate != null && partToSpawnCount == 1)
        {
            InfiniteProduct pp = Object.Instantiate(pTemplate).GetComponentInChildren<InfiniteProduct>();
            pp.stats = group.stats.Clone(pp);
            return pp;
        }

        return null;
    }
}
