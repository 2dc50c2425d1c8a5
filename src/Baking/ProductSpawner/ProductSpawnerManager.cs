/*
 * Decides which spawner asset a delivered product gets and places it on the spot the player
 * selected. A spot stores itself in SelectedProductSpawner before CreateProductSpawner runs. That
 * method loads a big or small spawner prefab by product id, clears the spot, instantiates the
 * prefab, hands the found plate to the spot and then clears the selection. The plate data list
 * maps plate types to empty plate prefabs and a small flag used when restoring saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.ProductSpawner
{
    /// <summary>
    /// Inspector entry; lookups take the first entry per plate type, so later duplicates are
    /// ignored.
    /// </summary>
    [System.Serializable]
    public class PlateSpawnerData
    {
        public PlateSpawnerType PlateType;
        public GameObject PlatePrefab;
        public bool IsSmallSpawner;
    }

    public class ProductSpawnerManager : LanleTix.TemporalSingleton<ProductSpawnerManager>
    {
        [SerializeField]
        private int smallSpawnerTreshold;

        [SerializeField]
        private List<int> productSpawnerIdsIgnoredQuantityTreshold;

        public List<PlateSpawnerData> plateSpawnerData;

        public List<ProductSpawnerSpot> ProductSpawnerSpots { get; private set; }
        
        public ProductSpawnerSpot SelectedProductSpawner { get; set; }
        
        protected override void Init()
        {
            // Null when kitchen services or the object container is missing;
            // ProductSpawnerSpotSave.AfterLoad searches this list by spot ID.
            ProductSpawnerSpots = Game.KitchenServices?.ObjectContainer?.GetObjects<ProductSpawnerSpot>(false);
        }

        public void CreateProductSpawner(global::Parcel.ParcelElementData data, bool forceBigSpawner = false)
        {
            GameObject assetToInstantiate;
            int productId = data.PriceData.Id;
            // The big asset goes only to a non-liquid product outside the ignore list whose
            // quantity exceeds the threshold, or that is forced. With a threshold of 10, 12 units
            // of a solid product go big, while 12 units of a liquid go small.
            if (!IsLiquid(productId) && !productSpawnerIdsIgnoredQuantityTreshold.Contains(productId) && (data.Quantity > smallSpawnerTreshold || forceBigSpawner))
            {
                assetToInstantiate = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTSPAWNER, productId.ToString());
            }
            else
            {
                assetToInstantiate = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTSSPAWNERSMALL, productId.ToString());
            }

            // Both early returns happen before SelectedProductSpawner is cleared, so the selection
            // stays set after either one.
            if (assetToInstantiate == null)
            {
                Debug.LogError("AssetBundle not found.");
                return;
            }
            
            SelectedProductSpawner.DestoySpawnedObjects();
            
            GameObject productPlate = Instantiate(assetToInstantiate, SelectedProductSpawner.SpawnerParent);
            productPlate.transform.localPosition = Vector3.zero;
            
            SelectedProductSpawner.ProductCount = data.Quantity;
            SelectedProductSpawner.ClickAllowed = false;
            // The search includes inactive children; assigning the spot's ProductPlate subscribes
            // its purchase handler to the plate.
            ProductPlate spawnedObject = productPlate.GetComponentInChildren<ProductPlate>(true);
            if (spawnedObject == null)
            {
                Debug.LogError("Product not found.");
                return;
            }

            SelectedProductSpawner.ProductPlate = spawnedObject;
            SelectedProductSpawner = null;
        }

        bool IsLiquid(int id)
        {
            return LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(id).type == ProductType.Liquid;
        }

        public GameObject GetPlatePrefab(PlateSpawnerType plateType)
        {
            PlateSpawnerData data = plateSpawnerData.FirstOrDefault(x => x.PlateType == plateType);
            return data?.PlatePrefab;
        }

        /// <summary>
        /// Needs an entry for the type: without one, FirstOrDefault yields null and reading
        /// IsSmallSpawner throws.
        /// </summary>
        public bool IsSmallPlate(PlateSpawnerType plateType)
        {
            return plateSpawnerData.FirstOrDefault(x => x.PlateType == plateType)
                .IsSmallSpawner;
        }
    }
}
