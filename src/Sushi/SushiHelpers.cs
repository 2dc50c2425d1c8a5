/*
 * Spawning helpers for sushi items: makis built from recipe records, nigiri carrying rice stats,
 * and full-size blobs created through BlobProductHelpers. A lookup of maki size by product ID is
 * included. Stats come from product groups in the products manager and are cloned into part stats.
 */
using Configuration;
using ProductsTransformation;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public static class SushiHelpers
    {
        public static void SpawnMaki(Vector3 spawnPos, IReadOnlyList<SushiRecipeProductRecord> productRecords, int prefabId)
        {
            var maki = (Maki)Game.KitchenServices.ObjectsFactory.CreateAsset(prefabId, spawnPos, Quaternion.identity, AssetBundleType.PARTS);

            // Each record attaches RequiredCount copies of its product, each at the group's
            // default quantity.
            foreach (var record in productRecords)
            {
                var productId = record.ProductData.ProductId;
                var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
                for (var i = 0; i < record.RequiredCount; i++)
                {
                    var stats = productGroup.stats.CloneToPartStats(productId, productGroup.type, productGroup.stats.quantity);
                    maki.AddAttachedProduct(new SushiProductData(stats));
                }
            }

            // The maki's quantity is the sum of its attached products: two of 10 g plus one of 5 g
            // gives 25 g. SetFillingMaterials runs last, after every product is attached.
            var massSum = maki.AttachedProducts.Sum(x => x.Quantity);
            var baseProductGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(prefabId);
            maki.stats = baseProductGroup.stats.CloneToPartStats(prefabId, baseProductGroup.type, massSum);
            maki.SetFillingMaterials();
        }

        public static Nigiri SpawnNigiri(Vector3 spawnPos, ProductPartStats ricePartStats)
        {
            var nigiri = (Nigiri)Game.KitchenServices.ObjectsFactory.CreateAsset(6000, spawnPos, Quaternion.identity, AssetBundleType.PARTS);
            var prodGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(6000);
            nigiri.stats = prodGroup.stats.CloneToPartStats(6000, prodGroup.type, prodGroup.stats.quantity);
            // The prefab group's thermal goodness is replaced with the rice's, taken through
            // Clone, before SetRiceStats receives the rice stats.
            nigiri.stats.thermalGoodness = ricePartStats.thermalGoodness.Clone();
            nigiri.SetRiceStats(ricePartStats);
            
            return nigiri;
        }

        public static void SpawnWasabiBlob(Vector3 spawnPos)
        {
            var quantity = Game.Configurations.Sushi.BlobProducts.WasabiBlobSettings.MaximumGramQuantity;
            // Spawns at the configured maximum; the success result of TryCreateBlob is ignored.
            BlobProductHelpers.TryCreateBlob(6039, quantity, spawnPos, Quaternion.identity, null);
        }

        public static void SpawnCookedRiceBlob(Vector3 spawnPos)
        {
            var quantity = Game.Configurations.Sushi.BlobProducts.RiceBlobSettings.MaximumGramQuantity;
            BlobProductHelpers.TryCreateBlob(Game.Configurations.Sushi.Rice.CookedRiceId, quantity, spawnPos, Quaternion.identity, null);
        }

        public static MakiSize DetermineMakiSize(int makiProductId)
        {
            // Returns MakiSize.Unknown when no configured entry has this product ID.
            return Game.Configurations.Sushi.SushiMaki.MakiDataCollection
                .Find(x => x.ProductId == makiProductId)?.MakiSize ?? MakiSize.Unknown;
        }
    }
}
