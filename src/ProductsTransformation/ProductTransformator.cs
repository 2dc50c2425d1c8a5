/*
 * Maps an ObjectType and an asset id to the factory or manager call that creates that kind of
 * object, plus a reverse mapping from a movable to its ObjectType. CreateObject places the object
 * at a spawn point and returns it, or null for an unknown type. TryCreateObject places it at a
 * position and rotation and passes it to a callback, returning false only for an unknown type. For
 * products, the callback waits for a temporary spawn point's MovableRegistered event, so it may
 * run after TryCreateObject has returned.
 */
using Baking;
using BELLATIX;
using System;
using UnityEngine;
using LanleTix;

namespace ProductsTransformation
{
    public static class ProductTransformator
    {
        public static Clickable CreateObject(ObjectType objectType, int id, SpawnPoint sp)
        {
            switch (objectType)
            {
                case ObjectType.InfiniteProduct:
                    // The infinite product is created through the generic asset factory from the
                    // PRODUCTS bundle. The `as` cast gives null if the asset is not an
                    // InfiniteProduct.
                    return CreateInfiniteProduct(id, sp);
                case ObjectType.Product:
                    return CreateProductObject(id, sp);
                case ObjectType.Container:
                    return CreateContainerObject(id, sp);
                case ObjectType.Tool:
                    return CreateToolObject(id, sp);
                case ObjectType.DummyMovable:
                    return CreateDummyMovableObject(id, sp);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the spawn point's position and rotation are passed on, not the spawn point itself.
        /// </summary>
        public static bool TryCreateObject(ObjectType objectType, int id, SpawnPoint spawnPoint, Action<Clickable> performOnSuccess)
            => TryCreateObject(objectType, id, spawnPoint.transform.position, spawnPoint.transform.rotation, performOnSuccess);

        public static bool TryCreateObject(ObjectType objectType, int id, Vector3 position, Quaternion rotation, Action<Clickable> performOnSuccess)
        {
            switch (objectType)
            {
                case ObjectType.InfiniteProduct:
                    // For every type except Product, the callback runs at once with the factory's
                    // result, which may be null, and true is returned whatever that result is.
                    performOnSuccess?.Invoke(CreateInfiniteProduct(id, position, rotation));
                    return true;
                case ObjectType.Product:
                    // The value returned by CreateProductObject is ignored; the product reaches
                    // the callback only when it registers on this temporary spawn point.
                    var spawnPoint = SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(position, rotation);
                    spawnPoint.MovableRegistered += OnMovableSpawned;
                    CreateProductObject(id, spawnPoint, position, rotation);
                    return true;

                    // Unsubscribes itself so the callback runs at most once. The movable is passed
                    // as Clickable, or null if it is not one.
                    void OnMovableSpawned(IMovable movable)
                    {
                        performOnSuccess?.Invoke(movable as Clickable);
                        spawnPoint.MovableRegistered -= OnMovableSpawned;
                    }
                case ObjectType.Container:
                    performOnSuccess?.Invoke(CreateContainerObject(id, position, rotation));
                    return true;
                case ObjectType.Tool:
                    performOnSuccess?.Invoke(CreateToolObject(id, position, rotation));
                    return true;
                case ObjectType.DummyMovable:
                    performOnSuccess?.Invoke(CreateDummyMovableObject(id, position, rotation));
                    return true;
                default:
                    // False is returned only for an ObjectType not handled above.
                    return false;
            }
        }

        #region CreateObjectMethods
        private static Product CreateProductObject(int id, SpawnPoint sp)
        {
            return TemporalSingleton<ProductsManager>.Me.CreateProduct(id, sp, false);
        }

        /// <summary>
        /// The InfiniteProduct result is returned as a Product, which CastImovableToObjectType
        /// depends on when testing InfiniteProduct first.
        /// </summary>
        private static Product CreateInfiniteProduct(int id, SpawnPoint sp)
        {
            Transform trans = sp.transform;
            return Game.KitchenServices.ObjectsFactory.CreateAsset(id, trans.position, trans.rotation,
                AssetBundleType.PRODUCTS) as InfiniteProduct;
        }

        private static Container CreateContainerObject(int id, SpawnPoint sp)
        {
            return Game.KitchenServices.ObjectsFactory.CreateContainer(id,sp,false,false,false);
        }

        private static Tool CreateToolObject(int id, SpawnPoint sp)
        {
            return Game.KitchenServices.ObjectsFactory.CreateTool(id, sp, false, false);
        }

        private static DummyMovable CreateDummyMovableObject(int id, SpawnPoint sp)
        {
            return Game.KitchenServices.ObjectsFactory.CreateDummy(id, sp, false, false);
        }

        private static Product CreateProductObject(int id, Vector3 position, Quaternion rotation)
        {
            return TemporalSingleton<ProductsManager>.Me.CreateProduct(id, position, Vector3.one, rotation, false);
        }

        private static Product CreateProductObject(int id, SpawnPoint spawnPoint, Vector3 position, Quaternion rotation)
        {
            return TemporalSingleton<ProductsManager>.Me.CreateProduct(id, spawnPoint, position, Vector3.one, rotation, false, true);
        }

        private static Container CreateContainerObject(int id, Vector3 position, Quaternion rotation)
        {
            return Game.KitchenServices.ObjectsFactory.CreateContainer(id, position, Vector3.one, rotation, false, false);
        }

        private static Tool CreateToolObject(int id, Vector3 position, Quaternion rotation)
        {
            return Game.KitchenServices.ObjectsFactory.CreateTool(id, position, rotation, Vector3.one, false);
        }

        private static InfiniteProduct CreateInfiniteProduct(int id, Vector3 position, Quaternion rotation)
        {
            return Game.KitchenServices.ObjectsFactory.CreateAsset(id, position, rotation,
                AssetBundleType.PRODUCTS) as InfiniteProduct;
        }

        private static DummyMovable CreateDummyMovableObject(int id, Vector3 position, Quaternion rotation)
        {
            return Game.KitchenServices.ObjectsFactory.CreateDummy(id, position, rotation, false);
        }
        #endregion

        /// <summary>
        /// InfiniteProduct is tested first because it is returned as a Product and would otherwise
        /// map to Product. Anything unmatched, including null, maps to DummyMovable.
        /// </summary>
        public static ObjectType CastImovableToObjectType(IMovable movable)
        {
            if (movable is InfiniteProduct) { return ObjectType.InfiniteProduct; }
            if (movable is ProductPart || movable is Product) { return ObjectType.Product; }
            if (movable is MovableTool) { return ObjectType.Tool; }
            if (movable is Container) { return ObjectType.Container; }
            return ObjectType.DummyMovable;
        }
    }
}
