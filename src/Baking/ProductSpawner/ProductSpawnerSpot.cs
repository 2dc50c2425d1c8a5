/*
 * Clickable kitchen spot that holds one product spawner. Clicking selects it in the spawner
 * manager and opens the phone's supply shop, and assigning a ProductPlate hooks the plate's spawn
 * event so each spawned product lowers ProductCount. When the count reaches zero, the spot
 * unhooks, destroys its children and falls back to an empty plate prefab of the last plate type.
 * It registers with the object container and save system on Awake and unregisters on destroy, and
 * its save record rebuilds the spawner through the manager after loading.
 */
using static Configuration.PricesConfigurationData;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using Baking.GUI.PhoneUI.CookBay;
using UnityEngine.Serialization;
using Parcel;

namespace Baking.ProductSpawner
{
    public class ProductSpawnerSpot : Clickable, ISaveable
    {
        [Header("Product Spawner Spot")]
        public int ID;
        public ShopTab ShopTab;
        [SerializeField]
        private Transform spawnerParent;
        /// <summary>
        /// Kept in step with productID and PlateType by the ProductPlate setter, so write through
        /// the property rather than the field.
        /// </summary>
        private ProductPlate productPlate;
        /// <summary>
        /// -1 when no plate is set; saved as ProductID.
        /// </summary>
        protected int productID;
        public int ProductCount;
        public PlateSpawnerType PlateType;
        
        public Transform SpawnerParent => spawnerParent;

        public ProductPlate ProductPlate 
        {
            get => productPlate;
            // Every assignment, null included, raises the product-changed notification after the
            // plate or placeholder is in place.
            set
            { 
                productPlate = value; 
                productID = productPlate != null? productPlate.ID : -1;
                if (productPlate != null) {
                    PlateType = productPlate.PlateType;
                    productPlate.OnSpawn += OnBuyProductFromSpawner;
                }
                else
                {
                    // A null plate puts an empty plate prefab for the current PlateType under
                    // SpawnerParent.
                    GameObject.Instantiate(LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.GetPlatePrefab(PlateType), SpawnerParent);
                }
                
                Game.Services.GetService<BakingService>()?.ProductSpawnerSpotsEvents?.NotifyProductSpawnerSpotProductChanged(this);
            }
        }

        public int SavePriority => 1;

        public bool SaveInDefaultSave => true;

        public override void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);

			Game.SaveLoadManager.RegisterToSave(this);
        }


        public virtual void Update()
        {
            TryDisplayHint();
        }

        protected virtual void TryDisplayHint()
        {
            // The buy hint shows while the cursor hovers an empty spot.
            if (IsHovered && ProductCount == 0)
            {
                Game.Input.LeftClick.ShowUIHint("tut_buyprod");
            }
        }

        /// <summary>
        /// Runs on the plate's OnSpawn: a count of 3 goes 2, 1, 0 over three spawns, and the third
        /// spawn removes the spawner.
        /// </summary>
        void OnBuyProductFromSpawner()
        {
            ProductCount--;
            
            Game.Services.GetService<BakingService>()?.ProductSpawnerSpotsEvents?.NotifyProductSpawnerSpotProductCountChanged(this);
            
            if (ProductCount <= 0)
            {
                RemoveSpawner();
            }
        }

        void RemoveSpawner()
        {
            // Unsubscribes first because the setter below drops the plate reference. Children are
            // destroyed before the setter runs, so the placeholder it creates is not among the
            // enumerated children.
            productPlate.OnSpawn -= OnBuyProductFromSpawner;
            DestoySpawnedObjects();
            ProductPlate = null;
        }

        public void DestoySpawnedObjects()
        {
            // Destroy is deferred to the end of the frame, so the children stay in place while
            // this loop enumerates them.
            foreach (Transform child in spawnerParent)
            {
                Destroy(child.gameObject);
            }
        }
        
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick, LookForRange);
            Game.Services.GetService<BakingService>()?.ProductSpawnerSpotsEvents?.NotifyProductSpawnerSpotHovered(this);
        }

        public override void OnLeftClick()
        {
            Game.Services.GetService<BakingService>()?.ProductSpawnerSpotsEvents?.NotifyProductSpawnerSpotClicked(this);
            // CreateProductSpawner later fills whichever spot is selected here.
            LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.SelectedProductSpawner = this;
            PhoneController.Me.ForceOpenApp<CookBayApp, SupplyShopView>();
            PhoneController.Me.ForceShowPhone();
        }

        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);

            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        public ISavePack SaveYourself()
        {
            // productID is -1 for an empty spot, while PlateType still records the placeholder's
            // plate type.
            ProductSpawnerSpotSave productSpawnerSpotSave = new ProductSpawnerSpotSave
            {
                ID = ID,
                ProductID = productID,
                ProductCount = ProductCount,
                PlateType = PlateType
            };

            return productSpawnerSpotSave;
        }

        public class ProductSpawnerSpotSave : ISavePack
        {
            public int ProductID;
            public int ProductCount;
            public int ID;
            public PlateSpawnerType PlateType;
            public void AfterLoad()
            {
                // Relies on the manager's Init having filled ProductSpawnerSpots; a saved ID with
                // no matching spot is skipped.
                ProductSpawnerSpot productSpawnerSpot = LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.ProductSpawnerSpots
                    .FirstOrDefault(x => x.ID == ID);
                if (productSpawnerSpot != null)
                {
                    productSpawnerSpot.PlateType = PlateType;
                    if (ProductCount > 0)
                    {
                        // CreateProductSpawner works on the selected spot, so the selection is set
                        // before the price lookup.
                        LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.SelectedProductSpawner = productSpawnerSpot;
                        productSpawnerSpot.ID = ID;
                        string kitchenId = LanleTix.Singleton<GameManager>.Me.KitchenID;
                        ShopTab shopTab = LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.SelectedProductSpawner.ShopTab;
                        // Price data comes from the spot's shop tab and the current kitchen; if
                        // the saved product id is absent there, nothing is rebuilt.
                        List<PriceData> priceDataCollection = Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(shopTab, kitchenId);
                        PriceData priceData = priceDataCollection.FirstOrDefault(x => x.Id == ProductID);
                        if (priceData != null)
                        {
                            ParcelElementData parcelElementData = new ParcelElementData(priceData, ProductCount);
                            // Forcing the big spawner keeps a saved big plate even when the
                            // remaining count has fallen below the threshold, e.g. 3 units left;
                            // liquids and ignore-listed ids still get the small asset.
                            if (!LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.IsSmallPlate(PlateType))
                            {
                                LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.CreateProductSpawner(parcelElementData, true);
                            }
                            else
                            {
                                LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.CreateProductSpawner(parcelElementData);
                            }
                        }
                    }
                    else
                    {
                        // An emptied spot gets only the placeholder plate for the saved type.
                        productSpawnerSpot.DestoySpawnedObjects();
                        GameObject.Instantiate(
                            LanleTix.TemporalSingleton<ProductSpawnerManager>.Me.GetPlatePrefab(PlateType),
                            productSpawnerSpot.SpawnerParent);
                    }
                }
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Reports no binary payload, so only the field values are saved.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
    }
}
