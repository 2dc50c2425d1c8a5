using WI;
using System;
using System.Collections.Generic;
using System.Linq;
using static Configuration.PricesConfigurationData;
using Parcel;

namespace Baking.Phone
{
    /// <summary>
    /// Cart of parcel elements, one entry per product, paid in cash and shipped as a single parcel.
    /// </summary>
    public class BakingMobileShopCart : Initialization.IInitializable, ISaveable
    {
        #region AVAILABLE PRODUCTS DATA

        private List<ParcelElementData> productsInCart = new();

        #endregion

        #region PUBLIC METHODS

        #region NEW METHODS

        public event Action OnShopCartChange;
        /// <summary>
        /// Price times quantity summed over entries, e.g. 2 at 3.5 plus 1 at 4 gives 11.
        /// </summary>
        public float TotalPrice => productsInCart.Sum(x => x.PriceData.Price * x.Quantity);
        public int TotalCount => productsInCart.Sum(x => x.Quantity);
        public List<ParcelElementData> ProductsInCart => productsInCart;

        public bool Initialized { get; private set; }

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSave(this);

            Initialized = true;

            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);

            // Deinitializing empties the cart without raising OnShopCartChange.
            ProductsInCart.Clear();

            Initialized = false;
        }

        public ISavePack SaveYourself()
        {
            return new BakingMobileShopCartSave();
        }

        public class BakingMobileShopCartSave : ISavePack
        {
            public List<ParcelElementData> productsInCart;

            public void AfterLoad()
            {
                Game.Services
                    .GetService<BakingService>()
                    .ShopCart?.ApplySaveData(this);
            }

            public void BeforeSave()
            {
                // Stores a reference to the live cart list, not a copy.
                productsInCart =
                    Game.Services.GetService<BakingService>().ShopCart.productsInCart;
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }


        /// <summary>
        /// Adds a new offer to the cart.
        /// </summary>
        /// <param name="newProduct">The product to be added to the cart. </param>
        public void AddProductToCart(ParcelElementData newProduct)
        {
            // Items without price data are ignored, since every cart lookup matches on PriceData.
            if (newProduct.PriceData == null)
            {
                return;
            }
            
            // Adding a product already in the cart raises its quantity instead of making a second
            // entry, e.g. 2 then 3 gives one entry of 5.
            ParcelElementData cartProduct =
                ProductsInCart.FirstOrDefault(x => x.PriceData.Is(newProduct.PriceData));

            if (cartProduct != null)
            {
                cartProduct.Quantity += newProduct.Quantity;
            }
            else
            {
                // The passed element itself is stored, so later changes to it by the caller change
                // the cart.
                ProductsInCart.Add(newProduct);
            }

            OnShopCartChange?.Invoke();
        }

        /// <summary>
        /// Removes the offer from the cart.
        /// </summary>
        /// <param name="product">The offer to be removed. </param>
        /// <returns> True if the operation was successful, otherwise false. </returns>
        public bool RemoveProductFromCart(ParcelElementData product)
        {
            return RemoveProductFromCart(product.PriceData);
        }

        public bool RemoveProductFromCart(PriceData priceData)
        {
            var cartProduct = ProductsInCart.FirstOrDefault(x => x.PriceData.Is(priceData));

            if (cartProduct != null)
            {
                ProductsInCart.Remove(cartProduct);
                OnShopCartChange?.Invoke();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the offer to the new value.
        /// </summary>
        /// <param name="product">The offer to be updated. </param>
        /// <returns> True if the operation was successful, otherwise false. </returns>
        public bool UpdateProductInCart(ParcelElementData product)
        {
            var cartProduct =
                ProductsInCart.FirstOrDefault(x => x.PriceData.Is(product.PriceData));
            if (cartProduct != null)
            {
                // Sets the quantity rather than adding to it; a product not in the cart is not
                // added.
                cartProduct.Quantity = product.Quantity;
                OnShopCartChange?.Invoke();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Clears the shopping cart.
        /// </summary>
        public void ClearShopCart()
        {
            ProductsInCart.Clear();
            OnShopCartChange?.Invoke();
        }

        /// <summary>
        /// Buys all products in the cart.
        /// </summary>
        /// <returns> True if the operation was successful, otherwise false. </returns>
        private bool SellCartProducts()
        {
            // Cash is checked against the whole cart first, so the loop below never leaves a
            // partial payment.
            if (!CanPayForProducts())
            {
                return false;
            }

            foreach (var product in ProductsInCart)
            {
                // Each product is charged in the cash type derived from its asset bundle type.
                PlayerStats.Me?.ChangeCash(
                    -product.Quantity * product.PriceData.Price,
                    product.PriceData.AssetBundleType.AssetBundleTypeToCashType());
            }

            return true;
        }

        /// <summary>
        /// Buys all products in the cart and clears it.
        /// </summary>
        /// <returns> True if the operation was successful, otherwise false. </returns>
        public bool PayForProductsInCart()
        {
            if (SellCartProducts())
            {
                // The parcel is created before the cart is cleared, because it is built from the
                // cart list.
                Game.CurrentBakingGameService.Parcels.CreateParcel(productsInCart, "BAKING"); 
                ClearShopCart();
                return true;
            }

            return false;
        }

        public bool CanPayForProducts()
        {
            float productsPrice = 0;
            foreach (var product in ProductsInCart)
            {
                productsPrice += product.Quantity * product.PriceData.Price;
            }
            // Compares the full total to Cash alone, regardless of the cash type each product is
            // charged in.
            return PlayerStats.Me.Cash >= productsPrice;
        }

        #endregion

        #region PRIVATE METHODS

        private void ApplySaveData(BakingMobileShopCartSave saveData)
        {
            // The loaded list replaces the live one without raising OnShopCartChange.
            productsInCart = saveData.productsInCart;
        }

        #endregion

        #endregion
    }
}
