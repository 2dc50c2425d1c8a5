/*
 * Tracks counts per limited product ID and stores them in the default save. Add and Load both add
 * into one dictionary, and each change asks the first registered LimitedProduct with that ID to
 * refresh its model; a product-unlock event does the same. Initialize registers for saving and
 * subscribes to unlocks, and Deinitialize undoes both and clears all data. On load, the save pack
 * hands itself to the manager of whichever game mode is active.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Shelter
{
    public class LimitedProductManager : ISaveable
    {
        #region Save
        public bool SaveInDefaultSave => true;

        public int SavePriority => 650;

        [System.Serializable]
        public class Save : ISavePack
        {
            public List<DataCell> data = new List<DataCell>();

            /// <summary>
            /// A null dictionary leaves data as the empty list from its initializer, so a save
            /// never holds a null list.
            /// </summary>
            public Save(Dictionary<int, int> products)
            {
                if (products == null)
                    return;

                data = new List<DataCell>();

                foreach (var product in products)
                    data.Add(new DataCell() {ID = product.Key, Count = product.Value});
            }

            #region ISavePack

            /// <summary>
            /// Returns false with no payload, since this pack keeps its state only in the
            /// serializable data list.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data) { }

            public void BeforeSave() { }

            public void AfterLoad()
            {
                // Shelter wins when both flags are set; if neither is set, the loaded data is not
                // applied anywhere.
                if(GameManager.Me.GameState.HasFlag(GameState.Shelter))
                    Game.CurrentShelterGameService.LimitedProductManager.Load(this);
                else if (GameManager.Me.GameState.HasFlag(GameState.Sushi))
                    Game.CurrentSushiGameService.LimitedProductManager.Load(this);

                #endregion
            }

            [System.Serializable]
            public class DataCell
            {
                public int ID;
                public int Count;
            }
        }

        public void Initialize()
        {
            Game.SaveLoadManager.RegisterToSave(this);
            ProductsManager.Me.ProductUnlocked += OnProductUnlocked;
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);

            if (ProductsManager.Me != null)
                ProductsManager.Me.ProductUnlocked -= OnProductUnlocked;
            
            limitedProducts.Clear();
            limitedProductsData.Clear();
        }

        #endregion

        /// <summary>
        /// Products join the list through Register and are only removed when Deinitialize clears
        /// it.
        /// </summary>
        private List<LimitedProduct> limitedProducts = new List<LimitedProduct>();
        private Dictionary<int, int> limitedProductsData = new Dictionary<int, int>();
        
        public void Register(LimitedProduct limitedProduct)
        {
            limitedProducts.Add(limitedProduct);
        }

        private void AddProductData(int productID, int productCount)
        {
            // Counts add up rather than replace: Add(7, 3) and then Add(7, -1) leave 2 for ID 7,
            // and a new ID starts from 0.
            if (!limitedProductsData.ContainsKey(productID))
                limitedProductsData.Add(productID, 0);
            
            limitedProductsData[productID] += productCount;
            UpdateProductModel(productID);
        }

        private void UpdateProductModel(int productId)
        {
            // Only the first registered product with a matching ID is refreshed; if none matches,
            // nothing happens.
            limitedProducts
                .FirstOrDefault(x => x.ID == productId)
                ?.UpdateModel();
        }

        public void Add(int id, int count)
        {
            AddProductData(id, count);
        }

        public bool TryGetProductCount(int id, out int count)
        {
            return limitedProductsData.TryGetValue(id, out count);
        }

        public bool IsProductLimited(int productId)
        {
            // A product counts as limited once any count, even zero, has been recorded for it.
            return limitedProductsData.ContainsKey(productId);
        }

        private void OnProductUnlocked(int productId)
        {
            UpdateProductModel(productId);
        }

        public ISavePack SaveYourself()
        {
            return new Save(limitedProductsData);
        }

        public void Load(Save save)
        {
            // Starts from a fresh dictionary so loaded counts replace the current ones; a
            // duplicate ID in the save is summed.
            limitedProductsData = new Dictionary<int, int>();

            foreach (var productData in save.data)
                AddProductData(productData.ID, productData.Count);
        }
    }
}
