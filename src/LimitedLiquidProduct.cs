/*
 * Limited product for liquids that spawns from a temporary instance of its template.
 * InstantiateTemplate returns a new InfiniteProduct with cloned group stats only when exactly one
 * part is to spawn, and null otherwise. OnLeftClick replaces the base click with this path.
 */
using UnityEngine;
using LanleTix;

public class LimitedLiquidProduct : LimitedProduct
{	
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
    
    public override void OnLeftClick()
    {
        if (!Player.Me.ActiveContainer.IsNull() && blockTakeToContainers)
            return;
        
        if (CanSpawnProduct())
        {
            var point = WhereToCreate();
            if (point != null)
            {
                var created = InstantiateTemplate();
                if (created != null)
                {
                    TryCreateProduct(created, point);
                    // The instance exists only for TryCreateProduct and is destroyed right after
                    // it.
                    if (created is Component probe)
                        Destroy(probe.gameObject);
                }
            }
        }
    }
}
