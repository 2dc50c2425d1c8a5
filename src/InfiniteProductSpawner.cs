/*
 * Reports mass as the group's quantity divided by 1000, or -1 without a group, and instantiates
 * its template as an InfiniteProduct with cloned stats.
 */
using UnityEngine;

public class InfiniteProductSpawner : Product
{
	public override float GetMass()
	{
		if (group == null)
		{
			return -1f;
		}
		return group.stats.quantity / 1000f;
	}

	public override IMovable InstantiateTemplate()
	{
		LoadAsset(AssetBundleType.PRODUCTS);
		// Only a loaded template with exactly one part produces an instance; otherwise the result
		// is null.
		if (pTemplate != null && partToSpawnCount == 1)
		{
			InfiniteProduct product = UnityEngine.Object.Instantiate(pTemplate).GetComponent<InfiniteProduct>();
			product.stats = group.stats.Clone(product);
			return product;
		}
		return null;
	}
}
