/*
 * Fluid product whose template yields one InfiniteProduct with cloned group stats, or null unless
 * exactly one part spawns.
 */
using UnityEngine;
using LanleTix;

public class LiquidProduct : InfiniteFluidProduct
{
    [Header("Liquid Product")]
    [SerializeField] private GameObject visualInsideFilling;
    
    public override IMovable InstantiateTemplate()
    {
        LoadAsset(AssetBundleType.PRODUCTS);
        if (pTemplate != null && partToSpawnCount == 1)
        {
            InfiniteProduct pp = Object.Instantiate(pTemplate).GetComponent<InfiniteProduct>();
            pp.stats = group.stats.Clone(pp);
            return pp;
        }

        return null;
    }
    
    /// <summary>
    /// Once Quantity reaches zero or below, the inner filling object is hidden before the base
    /// EndAdd runs.
    /// </summary>
    public override void EndAdd()
    {
        if (!visualInsideFilling.IsNull() && Quantity <= 0)
        {
            visualInsideFilling.SetActive(false);
        }

        base.EndAdd();
    }
}
