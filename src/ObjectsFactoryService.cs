/*
 * Builds game objects from asset bundles by numeric id, using the id's string form as the asset
 * name: tools, containers, dummies and generic movables. The position-based overloads create and
 * place the instance. When pay is set, they charge the player only if cash covers the cost and
 * return null otherwise. The spawn-point overloads wrap them, take the position from the spawn
 * point, register the result with that spawn point and log an error on failure. Initialization
 * only sets the Initialized flag and calls the callback immediately.
 */
using System;

using UnityEngine;
using WI;

public class ObjectsFactoryService : IObjectsFactoryService
{
    #region Public Interface

    public bool Initialized { get; private set; }

    public void Initialize(Action initialized)
    {
        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;        
    }

    public void HandleLeavingKitchenGame()
    {
    }

    public void HandleKitchenSceneLoaded()
    {
        // nothing to do
    }

    public void HandleKitchenSceneShown()
    {
        // nothing to do
    }

    public Tool CreateTool(int id, SpawnPoint spawnPoint, bool copy, bool pay)
    {
        // Rotation follows the player's current look direction, and scale copies the spawn point's
        // local scale.
        Tool tool = CreateTool(id, spawnPoint.transform.position, Player.Me.LookRotation, spawnPoint.transform.localScale, pay);

        if(tool != null)
        {
            // Only tools that implement IMovable are registered with the spawn point; others are
            // still returned.
            if(tool is IMovable iTool)
                spawnPoint.RegisterMovable(iTool, copy, false, true, false);

            return tool;
        }

        UnityEngine.Debug.LogError("Couldnt create item with id:" + id + ", returning null");
        return null;
    }

    public Tool CreateTool(int id, Vector3 position, Quaternion rotation, Vector3 scale, bool pay = false)
    {
        // The asset name is the id as text, so id 12 loads the asset named "12" from the tools
        // bundle.
        var tool = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, id.ToString())?.GetComponent<Tool>()?.GetInstance();

        if (tool)
        {
            // Paying needs cash at least equal to the cost. With 50 cash and a cost of 80 the
            // check fails, the instance already created is destroyed and null is returned.
            if (!pay || (pay && PlayerStats.Me.Cash >= tool.Cost))
            {
                tool.transform.position = position;
                tool.transform.rotation = rotation;
                tool.transform.localScale = scale;

                // The cost is booked as a negative change in the TOOLS cash category.
                if (pay) PlayerStats.Me.ChangeCash(-tool.Cost, PlayerStats.CashType.TOOLS);

                return tool;
            }

            GameObject.Destroy(tool.gameObject);
        }

        return null;
    }

    public GameObject GetContainerTemplate(int id, bool isCheckout = false)
    {
        // Checkout containers are looked up by the same id in a separate bundle.
        if (!isCheckout)
            return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.CONTAINERS, id.ToString());
        else
            return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.CHECKOUT, id.ToString());
    }

    /// <summary>
    /// Creates a container with copy and spawnpoint logic.
    /// 
    /// Outdated, but works just the same. Please use CreateContainer(int id, Vector3 position, Vector3 scale, Quaternion rotation, bool pay = false, bool isCheckout = false)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="sp"></param>
    /// <param name="copy"></param>
    /// <param name="pay"></param>
    /// <param name="isCheckout"></param>
    /// <returns></returns>
    public Container CreateContainer(int id, SpawnPoint sp, bool copy, bool pay, bool isCheckout = false)
    {
        Container container = null;
        try
        {
            // Scale is fixed at one and rotation at identity here; the rotation is replaced below
            // from the spawn point.
            container = CreateContainer(id, sp.transform.position, Vector3.one, Quaternion.identity, pay, isCheckout);
        }
        catch (Exception)
        {
            Debug.LogError("Create Containter failed " + id);
        }

        if(container != null)
        {
            // The rotation comes from GetMoveEndRotation for this spawn point; OnCreate then runs
            // before registration with the spawn point.
            container.transform.rotation = container.GetMoveEndRotation(sp);

            container.OnCreate(sp);
            sp.RegisterMovable(container, copy, false, true, false);
            return container;
        }

        Debug.LogError("Couldnt create item with id:" + id + ", returning null");
        return null;
    }

	/// <summary>
	/// Creates the container.
	/// 
	/// If can't find container template or can't create instance of container, returns null.
	/// </summary>
	/// <returns>The container.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="position">Position.</param>
	/// <param name="scale">Scale.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="pay">If set to <c>true</c> pay.</param>
	/// <param name="isCheckout">If set to <c>true</c> is checkout.</param>
    public Container CreateContainer(int id, Vector3 position, Vector3 scale, Quaternion rotation, bool pay = false, bool isCheckout = false)
    {
        var containerTemplate = GetContainerTemplate(id, isCheckout);
        if (containerTemplate != null)
        {
            var containerTemplateComponent = containerTemplate.GetComponent<Container>();
            if (containerTemplateComponent != null)
            {
                // The cost is checked on the template before any instance exists, so a refused
                // purchase leaves nothing to destroy.
                if (!pay || (pay && PlayerStats.Me.Cash >= containerTemplateComponent.Cost))
                {
                    var container = containerTemplateComponent.GetInstance();
                    // Init runs before the transform is placed.
                    container.Init();
                    container.transform.position = position;
                    container.transform.rotation = rotation;
                    container.transform.localScale = scale;

                    // The charge uses the instance's Cost, while the check above used the
                    // template's.
                    if (pay) PlayerStats.Me.ChangeCash(-container.Cost, PlayerStats.CashType.CONTAINERS);

                    return container;
                }
            }
        }

        return null;
    }

    public GameObject GetDummyTemplate(int id)
    {
        return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, id.ToString());
    }

    public DummyMovable CreateDummy(int id, SpawnPoint spawnPoint, bool copy, bool pay)
    {
        // No scale argument is passed for dummies, unlike tools.
        DummyMovable dummy = CreateDummy(id, spawnPoint.transform.position, Player.Me.LookRotation, pay);

        if(dummy != null)
        {
            if(dummy is DummyMovable)
                spawnPoint.RegisterMovable(dummy, copy, false, true, false);

            return dummy;
        }

        Debug.LogError("Couldnt create item with id:" + id + ", returning null");
        return null;
    }

    public DummyMovable CreateDummy(int id, Vector3 position, Quaternion rotation, bool pay = false)
    {
        var dummyTemplate = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, id.ToString());

        if(dummyTemplate != null)
        {
            var dummyTemplateComponent = dummyTemplate.GetComponent<DummyMovable>();
            if (dummyTemplateComponent != null)
            {
                // The instance is created before the cash check and destroyed if the check fails.
                var dummy = dummyTemplateComponent.GetInstance();
                if (!pay || (pay && PlayerStats.Me.Cash >= dummy.Cost))
                {
                    dummy.transform.position = position;
                    dummy.transform.rotation = rotation;

                    if (pay) PlayerStats.Me.ChangeCash(-dummy.Cost, PlayerStats.CashType.DUMMY);

                    return dummy;
                }

                GameObject.Destroy(dummy.gameObject);
            }
        }

        return null;
    }

    public IMovable CreateAsset(int id, Vector3 position, Quaternion rotation, AssetBundleType bundleType)
    {
        var assetTemplate = Game.AssetBundles.LoadAsset<GameObject>(bundleType, id.ToString());
        if (assetTemplate != null)
        {
            // Generic assets are plain Instantiate copies with no payment check and no spawn point
            // registration. The caller gets the root's IMovable component.
            var asset = GameObject.Instantiate(assetTemplate);
            asset.transform.position = position;
            asset.transform.rotation = rotation;
            return asset.GetComponent<IMovable>();
        }

        Debug.LogError("Couldnt create item with id:" + id + ", returning null");
        return null;
    }

    public IMovable CreateAsset(int id, Vector3 position, Quaternion rotation, Vector3 scale, AssetBundleType bundleType)
    {
        var assetTemplate = Game.AssetBundles.LoadAsset<GameObject>(bundleType, id.ToString());
        if (assetTemplate != null)
        {
            var asset = GameObject.Instantiate(assetTemplate);
            asset.transform.position = position;
            asset.transform.rotation = rotation;
            // Same as the overload above, plus the given local scale.
            asset.transform.localScale = scale;
            return asset.GetComponent<IMovable>();
        }

        Debug.LogError("Couldnt create item with id:" + id + ", returning null");
        return null;
    }

    #endregion

    #region Private Methods

    #endregion
}
