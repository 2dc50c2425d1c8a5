/*
 * Spawn point that creates a product on Start, either at itself or at an optional target, and
 * reports it once through ProductSpawned. Every static RequestSpawn overload ends in the
 * pose-based one. That overload builds a temporary GameObject, adds this component and wires the
 * callbacks, and Unity then calls Start, which creates the product. Once a product exists, the
 * temporary holder is destroyed a second later.
 */
using System;
using UnityEngine;
using LanleTix;

public class SpawnPointThatSpawnsProductPart : SpawnPoint
{
    public int idToCreate;
    //Optional
    public SpawnPoint optionalSpawnTarget;

    //Optional
    public bool UseSelfTransformSetup { get; set; }

    public bool ImmediateUnregisterMovable { get; set; } = false;

    //Optional
    public event Action<Product> ProductSpawned;
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Vector3 position)
    {
        return RequestSpawn(productID, position, Quaternion.identity, null, null);
    }
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Vector3 position, Action<Product> productSpawned)
    {
        return RequestSpawn(productID, position, Quaternion.identity, productSpawned, null);
    }
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Vector3 position, Action<ProductPart> productPartSpawned)
    {
        return RequestSpawn(productID, position, Quaternion.identity, null, productPartSpawned);
    }
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Transform positionSetup)
    {
        return RequestSpawn(productID, positionSetup, null, null);
    }

    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Transform positionSetup, Action<Product> productSpawned)
    {
        return RequestSpawn(productID, positionSetup, productSpawned, null);
    }
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Transform positionSetup, Action<ProductPart> productPartSpawned)
    {
        return RequestSpawn(productID, positionSetup, null, productPartSpawned);
    }
    
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Transform positionSetup, Action<Product> productSpawned, Action<ProductPart> productPartSpawned)
    {
        return RequestSpawn(productID, positionSetup.position, positionSetup.rotation, productSpawned, productPartSpawned);
    }
    
    /// <summary>
    /// Handlers run in the order added: the caller's product callback, then forwarding of the part
    /// callback onto the product, then the delayed destroy. Because Start is deferred, the returned
    /// point can still have UseSelfTransformSetup or optionalSpawnTarget set before the product is
    /// created.
    /// </summary>
    public static SpawnPointThatSpawnsProductPart RequestSpawn(int productID, Vector3 position, Quaternion rotation, Action<Product> productSpawned, Action<ProductPart> productPartSpawned)
    {
        GameObject spawnHolder = new GameObject();
        spawnHolder.transform.position = position;
        spawnHolder.transform.rotation = rotation;
        
        SpawnPointThatSpawnsProductPart point = spawnHolder.AddComponent<SpawnPointThatSpawnsProductPart>();
        point.idToCreate = productID;
        
        point.ProductSpawned += productSpawned;
        point.ProductSpawned += (product) =>
        {
            product.ProductPartSpawned += productPartSpawned;
        };

        point.ProductSpawned += (p) =>
        {
            // Runs only when a product was created, since Start raises the event only for a
            // non-null product.
            Destroy(spawnHolder.gameObject, 1f);
        };

        return point;
    }
    public override void Start()
    {
        base.Start();
        Product product = null;
        if (optionalSpawnTarget != null)
        {
            // With UseSelfTransformSetup, this object's position, scale and rotation are passed
            // on. Otherwise placement is left to CreateProduct.
            if (UseSelfTransformSetup)
                product = ProductsManager.Me.CreateProduct(idToCreate, optionalSpawnTarget, transform.position, transform.localScale, transform.rotation, false, true);
            else
                product = ProductsManager.Me.CreateProduct(idToCreate, optionalSpawnTarget, false);
        }
        else
        {
            if (UseSelfTransformSetup)
                product = ProductsManager.Me.CreateProduct(idToCreate, this, transform.position, transform.localScale, transform.rotation, false, true);
            else
                product = ProductsManager.Me.CreateProduct(idToCreate, this, false);
        }

        if (ProductSpawned != null && product != null)
        {
            ProductSpawned.Invoke(product);
            // Cleared after invoking so every handler runs at most once.
            ProductSpawned = null;
        }
    }

    /// <summary>
    /// With ImmediateUnregisterMovable set, whatever is registered here is released at once,
    /// leaving the point free.
    /// </summary>
    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        
        if(ImmediateUnregisterMovable)
            UnregisterMovable();
    }

    void OnDestroy()
    {
        ProductSpawned = null;
    }
}
