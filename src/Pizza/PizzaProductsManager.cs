/*
 * Tracks which product IDs are unlocked, and separately which were unlocked recently and are not
 * yet usable. UnlockProduct adds a new ID to both lists, along with its configured connected
 * products and sliced variants, and activates matching scene products. The not-usable list is
 * cleared on each DayStarted and by UnlockAllProducts and UnlockProducts, making those unlocks
 * usable. UnlockProductsButSetNotUsable calls the base unlock without that clearing. Only the
 * not-usable list goes into the save pack. Init registers for saving and the day event, and
 * OnSingletonDestroy removes both.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Pizza
{
    public class PizzaProductsManager : ProductsManager, ISaveable
    {
        /// <summary>
        /// Hides the base Me; the as cast yields null when the registered ProductsManager is not
        /// this subclass.
        /// </summary>
        public static new PizzaProductsManager Me => TemporalSingleton<ProductsManager>.Me as PizzaProductsManager;

        private List<int> unlockedProducts = new List<int>();
        /// <summary>
        /// IDs unlocked since the last clear; GetAvailableAndUsableProductsIDs subtracts them from
        /// unlockedProducts.
        /// </summary>
        private List<int> unlockedButNotUsableProducts = new List<int>();

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public ISavePack SaveYourself()
        {
            return new PizzaProductsManagerSave().Set(this);
        }

        protected override void Init()
        {
            base.Init();
            Game.CurrentPizzaGameService.DayFlow.DayStarted += Me_DayStarted;
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected override void OnSingletonDestroy()
        {
            base.OnSingletonDestroy();
            Game.CurrentPizzaGameService.DayFlow.DayStarted -= Me_DayStarted;
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        private void Me_DayStarted()
        {
            unlockedButNotUsableProducts.Clear();
        }
        
        public override List<int> GetAvailableProductsIDs()
        {
            // Returns the live list, so a caller that modifies it changes this manager's state.
            return unlockedProducts;
        }

        public List<int> GetAvailableAndUsableProductsIDs()
        {
            // Example: unlocked [1, 2, 3] and not usable [2] give [1, 3]; Except also drops
            // duplicate IDs.
            return unlockedProducts.Except(unlockedButNotUsableProducts).ToList();
        }

        public override bool IsProductUnlocked(int id)
        {
            return unlockedProducts.Contains(id);
        }

        public bool IsProductUnlockedAndUsable(int id)
        {
            // Builds a new filtered list on every call.
            return GetAvailableAndUsableProductsIDs().Contains(id);
        }

        public override void ResetProducts()
        {
            FindProductsInScene();
            // If the scan leaves productsInScene null, no starting products are unlocked either.
            if (productsInScene == null)
            {
                return;
            }
            foreach (ProductGroup pg in additionalStartingProducts)
            {
                UnlockProduct(pg.id);
            }
            foreach (int product in Game.Configurations.Common.Products.UnlockedAtStartProductsIDs)
            {
                UnlockProduct(product);
            }
            foreach (Product product in productsInScene)
            {
                // Every scene product is set active or inactive here, so products from locked
                // groups are hidden.
                product.gameObject.SetActive(product != null && product.group != null && IsProductUnlocked(product.group.id));
            }
        }

        public override void UnlockAllProducts()
        {
            base.UnlockAllProducts();
            unlockedButNotUsableProducts.Clear();
        }

        public override void UnlockProducts(List<int> listOfAvailableProducts, bool shouldNotify = false)
        {
            base.UnlockProducts(listOfAvailableProducts, shouldNotify);
            unlockedButNotUsableProducts.Clear();
        }

        public void UnlockProductsButSetNotUsable(List<int> listOfAvailableProducts, bool shouldNotify = false)
        {
            base.UnlockProducts(listOfAvailableProducts, shouldNotify);
        }

        public override void UnlockProduct(int id, bool notify = false)
        {
            // An already unlocked ID is not re-added to the not-usable list, so unlocking it again
            // keeps it usable.
            if (!unlockedProducts.Contains(id))
            {
                unlockedProducts.Add(id);
                unlockedButNotUsableProducts.Add(id);
            }

            // Visibility covers the ID and its connected products even when they were unlocked
            // before.
            List<int> idsToUpdateProductVisibility = new List<int> { id };
            List<int> connectedProducts = Game.Configurations.Common.Products.GetConnectedProducts(id);
            foreach (int prod in connectedProducts)
            {
                if (!unlockedProducts.Contains(prod))
                {
                    unlockedProducts.Add(prod);
                    unlockedButNotUsableProducts.Add(prod);
                }
                idsToUpdateProductVisibility.Add(prod);
            }
            
            // Sliced variants from the pizza configuration unlock together with the product; null
            // entries are skipped.
            if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductDefinition(id, out SlicedProductDefinition slicedProductDefinition))
            {
                foreach (SlicedProductData data in slicedProductDefinition.SlicedProductData)
                {
                    if (data.IsNull())
                    {
                        continue;
                    }
                    idsToUpdateProductVisibility.Add(data.ProductID);
                    if (!unlockedProducts.Contains(data.ProductID))
                    {
                        unlockedProducts.Add(data.ProductID);
                        unlockedButNotUsableProducts.Add(data.ProductID);
                    }
                }
            }

            // Only activates products; nothing is hidden on this path.
            foreach (Product product in productsInScene)
            {
                if (!product.IsNull() && !product.group.IsNull() && idsToUpdateProductVisibility.Contains(product.group.id))
                {
                    product.gameObject.SetActive(true);
                }
            }
        }

        [UnityEngine.ContextMenu("Clear unlocked products")]
        public void ClearUnlockedProducts()
        {
            // Only the unlocked list is cleared; the not-usable list keeps its IDs.
            unlockedProducts.Clear();
        }

        private void SetFromSave(List<int> unlockedButNotUsableProducts)
        {
            // Takes the save pack's list instance as its own rather than copying it.
            this.unlockedButNotUsableProducts = unlockedButNotUsableProducts;
        }

        public class PizzaProductsManagerSave : ISavePack
        {
            public List<int> unlockedButNotUsableProducts = new List<int>();

            public void AfterLoad()
            {
                if (PizzaProductsManager.Me != null)
                {
                    PizzaProductsManager.Me.SetFromSave(unlockedButNotUsableProducts);
                }
            }

            public void BeforeSave()
            {
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                // The pack has no binary part, so it reports none.
                id = int.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public ISavePack Set(PizzaProductsManager questManager)
            {
                // Stores a reference to the live list, so changes made before serialization appear
                // in the pack.
                unlockedButNotUsableProducts = questManager.unlockedButNotUsableProducts;
                return this;
            }
        }
    }
}
