/*
 * Builds a product part in another form from the PARTS prefab of the given ID. It is placed at the
 * old position, backed up, and given a stats clone carrying the new product ID plus the old
 * virtual stats object.
 */
using UnityEngine;

public static class ProductPartCloneExtensions
{
    public static ProductPart CloneWithNewForm(this ProductPart oldProductPart, int productPartId)
    {
        var prefab = GameObject.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, productPartId.ToString()));
        prefab.transform.position = oldProductPart.transform.position;

        MovableBackup.AddBackup(prefab, false);

        ProductPart newProductPart = prefab.GetComponent<ProductPart>();
        newProductPart.stats = oldProductPart.stats.Clone();
        newProductPart.stats.productID = productPartId;
        newProductPart.virtualProductPartStats = oldProductPart.virtualProductPartStats;

        // This runs deferred to the end of the frame, so the old part must still exist then for
        // its thermal value to be read.
        Game.Coroutines.StartWaitForEndOfFrame(() => 
        {
            if (newProductPart.stats.thermalGoodness.AverageThermalGoodness > 0)
            {
				newProductPart.SetSingleThermalAreaVisualPointValue(oldProductPart.GetSingleThermalAreaVisualPointValue());
				newProductPart.TriggerBlendTextures();
          	}
        });
        
        return newProductPart;
    }
}
