/*
 * Pours loose product by spawning physical particles and throwing them. Initialize stores the
 * throw force and direction and rebuilds the product list. Each CreateSphere call takes one
 * sphere's worth from the stock, gives every listed product a particle carrying that amount, and
 * reports the loss.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Pizza
{
    public class VirtualLooseProductTransporter : VirtualProductTransporter
    {
        public float ProductThrowForce { get; private set; }
        public Vector3 ForceDirection { get; private set; }

        /// <summary>
        /// Stores the throw settings, then rebuilds the product list.
        /// </summary>
        public void Initialize(float productThrowForce, Vector3 forceDirection)
        {
            ProductThrowForce = productThrowForce;
            ForceDirection = forceDirection;
            SetupProducts();
        }

        /// <summary>
        /// The list holds only the endless product, with weight 1. Without an endless product or
        /// its stats the list stays empty, and spheres spawn nothing.
        /// </summary>
        protected override void SetupProducts()
        {
            currentProducts.Clear();

            if (infiniteProduct != null && infiniteProduct.stats != null)
            {
                currentProducts.Add(infiniteProduct.group.stats.CloneToPartStats(infiniteProduct, infiniteProduct.stats.quantity), 1.0f);
            }
        }

        public override void CreateSphere(StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes desiredType)
        {
            if (infinite || this.Quantity > 0.0f)
            {
                if (DoPourPredicate == null || DoPourPredicate.Invoke())
                {
                    // Each sphere takes quantityPerSphere, clamped to what remains unless endless. With 0.3 left
                    // and 0.5 per sphere, the last sphere carries 0.3.
                    var quantity = infinite || quantityPerSphere <= this.Quantity ? quantityPerSphere : this.Quantity;

                    this.Quantity -= quantity;

                    // Each listed product gets a particle carrying the full sphere quantity. The
                    // particle is loaded from the parts bundle by product ID and reported to the
                    // pouring display.
                    foreach(var productAndQuantity in currentProducts)
                    {
                        var productID = productAndQuantity.Key.productID;

                        var particleObject = Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, productID.ToString()), particleStartPosition.position, Quaternion.identity);
                        var particle = particleObject.GetComponent<ProductPart>();

                        var productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);
                        particle.stats = productGroup.stats.CloneToPartStats(productID, productGroup.type, quantity);

                        CS.GUI.GUIKitchen.Me.pouring.ReportDelta(quantity, this.gameObject, false, true,
                            new Dictionary<ProductPartStats, float>()
                            { { particle.stats, quantity } }
                        );

                        // A zero ForceDirection falls back to straight down.
                        LanleTix.Singleton<ActionsManager>.Me.Throw(particle, ForceDirection != Vector3.zero ? ForceDirection : Vector3.down, true, ProductThrowForce, true);
                    }

                    // Loss is reported once per sphere, and OnQuantityEnd fires when the stock
                    // reaches zero or below.
                    OnQuantityLoss(quantity);

                    if (this.Quantity <= 0.0f)
                    {
                        OnQuantityEnd();
                    }
                }
            }
        }
    }
}
