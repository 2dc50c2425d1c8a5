/*
 * When a customer becomes alive, applies a randomly chosen material variant to every listed
 * renderer. The variant comes from the configuration entry whose prefab Id matches the owner.
 * Customers with no matching entry keep their current materials. Init, deinit and going inactive
 * do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Sushi.Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public sealed class SushiCustomerVisuals : SushiCustomerComponent
    {
        [SerializeField]
        private List<Renderer> renderersToApplyMaterial;

        private SushiCustomersConfiguration Config => Game.Configurations.Sushi.Customers;

        public override void OnCustomerInit()
        {
        }
        
        public override void OnCustomerDeinit()
        {
        }

        public override void OnCustomerSetAlive(bool customerIsAlive)
        {
            if (!customerIsAlive)
            {
                return;
            }

            SushiCustomerMaterialData customerMaterialData = Config.CustomerMaterialDataCollection
                .FirstOrDefault(x => x.CustomerPrefabId == Owner.PrefabId);
            
            if (customerMaterialData != null)
            {
                var assetBundleAssetReference = customerMaterialData.AvailableMaterialVariants.RandomElement();
                // A null variant reference yields a null material, and that null is still assigned
                // to the renderers.
                var material = assetBundleAssetReference?.LoadAsset<Material>();
                // Assigning sharedMaterial makes all renderers use the loaded asset itself rather
                // than per-renderer material instances.
                renderersToApplyMaterial.ForEach(x => x.sharedMaterial = material);
            }
        }
    }
}
