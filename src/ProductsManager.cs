/*
 * Abstract per-scene singleton that indexes product groups, fluid data and fluid frying visuals by
 * integer id, and creates product instances from asset-bundle templates. Init fills the three
 * dictionaries: fluid data from Resources folders, product groups from the shared product
 * configuration. The creation overloads all reach one private CreateProduct, which checks the
 * player's BuyProducts ability and optionally charges cash. Subclasses define how products are
 * unlocked, listed and reset; they can report unlocks through InvokeUnlockProductEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using WI;

public abstract class ProductsManager : TemporalSingleton<ProductsManager>
{
    /// <summary>
    /// Filled in Init with whatever ScriptableObjectExtended GetInstance returns for each
    /// configured group; Products keeps the configured list itself.
    /// </summary>
    protected Dictionary<int, ProductGroup> productsDict;

    protected Dictionary<int, FluidData> fluidDatas;

    protected Dictionary<int, FluidFryingVisualsData> fluidFryingVisualsDataCollection;

    [SerializeField]
    protected List<ProductGroup> additionalStartingProducts;

    [SerializeField]
    protected List<Product> productsInScene;
    public bool PreserveThermalAreas;

    public event Action<int> ProductUnlocked;

    public List<ProductGroup> Products
    {
        get;
        private set;
    }

    public IReadOnlyList<Product> ProductsInScene
    {
        get { return productsInScene; }
    }

    public string GetProductNameLocalizationKey(int productID)
    {
        return $"product_{productID}";
    }

    public bool IsProductMeltedVersionOfAnotherProduct(int productID)
    {
        if (Products == null || Products.Count < 1)
            return false;

        // Returns true when any configured group names this id as its melted product.
        return Products.Find(x => x.stats.meltedProductID == productID) != null;
    }

    protected override void Init()
    {
        productsDict = new Dictionary<int, ProductGroup>();
        fluidDatas = new Dictionary<int, FluidData>();
        fluidFryingVisualsDataCollection = new Dictionary<int, FluidFryingVisualsData>();

        FluidData[] allFluidDatas = Resources.LoadAll<FluidData>("FluidsData");
        // Dictionary.Add throws on a repeated fluid Id here, unlike the product loop below, which
        // catches duplicates.
        foreach (FluidData data in allFluidDatas)
        {
            fluidDatas.Add(data.Id, data);
        }

        FluidFryingVisualsData[] allFryingVisualsData = Resources.LoadAll<FluidFryingVisualsData>("FluidsFryingVisualsData");
        foreach (var fluidFryingVisualsData in allFryingVisualsData)
        {
            fluidFryingVisualsDataCollection.Add(fluidFryingVisualsData.productID, fluidFryingVisualsData);
        }

        Products = Game.Configurations.Common.Products.AllProducts;
        foreach (ProductGroup pr in Products)
        {
            if (pr != null)
            {
                // On a duplicate id the first group stays in the dictionary and the later one is
                // only logged.
                try
                {
                    productsDict.Add(pr.id, ScriptableObjectExtended<ProductGroup>.GetInstance(pr));
                }
                catch (ArgumentException e)
                {
                    Debug.LogError(string.Concat("DUPLICATE KEY: ", pr.id, "\n", e.Message));
                }
            }
        }
        // Runs after the dictionaries are built, so it is the last step of Init.
        FindProductsInScene();
    }

    /// <summary>
    /// Returns null when the id is unknown instead of throwing.
    /// </summary>
    public FluidData GetFluidData(int id)
    {
        FluidData fd = null;
        fluidDatas.TryGetValue(id, out fd);

        return fd;
    }

    public FluidFryingVisualsData GetFluidFryingVisualsData(int id)
    {
        FluidFryingVisualsData fd = null;
        fluidFryingVisualsDataCollection.TryGetValue(id, out fd);

        return fd;
    }


    /// <summary>
    /// Logs a warning and returns null for an unknown id; the other lookups below depend on this
    /// null.
    /// </summary>
    public ProductGroup GetProductGroup(int id)
    {
        ProductGroup pr = null;
        if (productsDict.TryGetValue(id, out pr))
        {
            return pr;
        }
        else
        {
            Debug.LogWarningFormat("There is no such product with id: {0}", id.ToString());
            return null;
        }
    }

    public ProductStats GetProductStatsTemplate(int id)
    {
        ProductGroup pr = GetProductGroup(id);
        if (pr != null)
        {
            return pr.stats;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Loads the prefab named by the id's decimal string from the products bundle and returns the
    /// first Product found on it or its children.
    /// </summary>
    public Product GetProductTemplate(int id)
    {
        GameObject go = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, id.ToString());
        if (go != null)
        {
            return go.GetComponentInChildren<Product>();
        }
        else
        {
            return null;
        }
    }

    public Product CreateProduct(int id, SpawnPoint spawnPoint, bool pay)
    {
        // A null spawn point gives Vector3.zero as the position.
        return CreateProduct(id, spawnPoint, spawnPoint ? spawnPoint.transform.position : Vector3.zero, pay);
    }

    public Product CreateProduct(int id, SpawnPoint spawnPoint, Vector3 position, bool pay)
    {
        Product template = GetProductTemplate(id);
        if (template != null)
        {
            return CreateProduct(template, id, spawnPoint, position, Vector3.one, Quaternion.identity, pay, false);
        }
        else
        {
            return null;
        }
    }


    public Product CreateProduct(int id, SpawnPoint spawnPoint, Vector3 position, Vector3 scale, Quaternion rotation, bool pay, bool useProductRotationForParts = false)
    {
        Product template = GetProductTemplate(id);
        if (template != null)
        {
            return CreateProduct(template, id, spawnPoint, position, scale, rotation, pay, useProductRotationForParts);
        }
        else
        {
            return null;
        }
    }

    public Product CreateProduct(int id, Vector3 position, Vector3 scale, Quaternion rotation = default(Quaternion), bool pay = false)
    {
        Product template = GetProductTemplate(id);
        if (template != null)
        {
            return CreateProduct(template, id, null, position, scale, rotation, pay, false);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Unless the player lacks the BuyProducts ability or, when paying, cannot afford the product,
    /// returns a new positioned instance. In the unaffordable case the instance is destroyed and
    /// null is returned. The price is read after the group is assigned, because it is taken from
    /// the instance.
    /// </summary>
    private Product CreateProduct(Product template, int id, SpawnPoint spawnPoint, Vector3 position, Vector3 scale, Quaternion rotation, bool pay, bool useProductRotationForParts = false)
    {
        if (Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyProducts))
        {
            Product product = template.GetInstance();
            product.group = GetProductGroup(id);
            product.UseSelfRotationForParts = useProductRotationForParts;
            product.transform.position = position;
            product.transform.rotation = rotation;
            product.transform.localScale = scale;
            if (!pay || pay && PlayerStats.Me.Cash >= PresentationUtils.GetPrice(product))
            {
                if (spawnPoint != null)
                {
                    // With a spawn point, a movable product's rotation from the spawn point
                    // replaces the rotation passed in.
                    if (product is IMovable)
                    {
                        product.transform.rotation = ((IMovable)product).GetMoveEndRotation(spawnPoint);
                    }
                    product.OnCreate(spawnPoint);
                }

                // Cash is taken only after OnCreate has run.
                if (pay)
                {
                    PlayerStats.Me.ChangeCash(-PresentationUtils.GetPrice(product), PlayerStats.CashType.PRODUCTS);
                }
                return product;
            }
            UnityEngine.Object.Destroy(product.gameObject);
        }

        return null;
    }

    /// <summary>
    /// FindObjectsOfTypeAll also returns assets and inactive objects; the hide-flag check and the
    /// non-empty scene name keep only products that belong to a loaded scene.
    /// </summary>
    List<Product> GetAllProductsInScene()
    {
        List<Product> ret = new List<Product>();
        foreach (Product go in Resources.FindObjectsOfTypeAll(typeof(Product)) as Product[])
        {
            if (go.hideFlags != HideFlags.NotEditable && go.hideFlags != HideFlags.HideAndDontSave)
            {
                if (!string.IsNullOrEmpty(go.gameObject.scene.name))
                    ret.Add(go);
            }
        }

        return ret;
    }

    public void FindProductsInScene()
    {
        productsInScene = GetAllProductsInScene();
    }

    public virtual void UnlockProducts(List<int> listOfAvailableProducts, bool shouldNotify = false)
    {
        foreach (int id in listOfAvailableProducts)
        {
            UnlockProduct(id, shouldNotify);
        }
    }

    [ContextMenu("Unlock all products")]
    public virtual void UnlockAllProducts()
    {
        // Unlocks every id found in the dictionary, without notifications.
        UnlockProducts(productsDict.Keys.ToList(), false);
    }

    public ProductGroup[] GetProductGroupsTemplates()
    {
        // Returns a new array, while the list version below returns the live Products list.
        return Products.ToArray();
    }

    public List<ProductGroup> GetProductGroupsTemplatesList()
    {
        return Products;
    }

    /// <summary>
    /// Static and reads the configuration directly, so it works before Init; an unknown id leaves
    /// cost 0, quantity 0 and type Regular.
    /// </summary>
    public static void GetProductCostData(int id, out float cost, out float startingQ, out ProductType type)
    {
        cost = 0f;
        startingQ = 0f;
        type = ProductType.Regular;
        ProductGroup pr = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(d => d.id == id);
        if (pr != null)
        {
            cost = pr.Cost;
            type = pr.type;
            startingQ = pr.stats.quantity;
        }
    }

    protected void InvokeUnlockProductEvent(int productId)
    {
        ProductUnlocked?.Invoke(productId);
    }

    public abstract List<int> GetAvailableProductsIDs();
    public abstract bool IsProductUnlocked(int id);
    public abstract void UnlockProduct(int id, bool notify = false);
    public abstract void ResetProducts();
}
