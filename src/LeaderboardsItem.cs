/*
 * Marks a spot in the leaderboards scene where one item is created on request. Outside the
 * leaderboards game state it stays active only if it already has child objects. Start waits for
 * the leaderboards manager and registers with it, and the manager can then call Spawn. Spawn
 * builds the object with this transform's position, rotation and scale, and reports the result for
 * some item types.
 */
using System.Collections;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

public class LeaderboardsItem : MonoBehaviour
{
    [Header("Spawner Settings")]
    public AssetBundleType type = AssetBundleType.PRODUCTS;
    public int id = -1;
    public ProductType productType;

    public event System.Action<IMovable> OnAfterSpawn;
    /// <summary>
    /// Any child object counts as already spawned, and Spawn refuses to run in that case.
    /// </summary>
    public bool PreInited => transform.childCount > 0;
    [HideInInspector] public bool Registered { get; private set; }

    /// <summary>
    /// Outside the leaderboards state, an empty spawner turns itself off, while one with preplaced
    /// children stays visible.
    /// </summary>
    void Awake()
    {
        if (Singleton<GameManager>.Me.GameState != GameState.Leaderboards)
        {
            gameObject.SetActive(PreInited);
        }
    }

    /// <summary>
    /// Checks once per frame until the manager exists, so registration may happen some frames after
    /// Start.
    /// </summary>
    IEnumerator Start()
    {
        while (LeaderboardsManager.Me == null)
            yield return null;

        LeaderboardsManager.Me.RegisterProductSpawner(this);
        Registered = true;
    }

    public void Spawn()
    {
        if (PreInited)
        {
            Debug.LogErrorFormat("[LeaderboardsItem] Cannot spawn preinited object! Obj: {0}", gameObject.name);
            return;
        }

        switch (type)
        {
            case AssetBundleType.CONTAINERS:
                var container = Game.KitchenServices.ObjectsFactory.CreateContainer(id, transform.position, transform.localScale, transform.rotation, false, false);
                OnAfterSpawn?.Invoke(container);
                break;
            // Products and parts are created without raising OnAfterSpawn, unlike the other cases.
            case AssetBundleType.PRODUCTS:
            case AssetBundleType.PARTS:
                TemporalSingleton<ProductsManager>.Me.CreateProduct(id, transform.position, transform.localScale, transform.rotation, false);
                break;
            case AssetBundleType.DUMMY:
                var dummy = Game.KitchenServices.ObjectsFactory.CreateDummy(id, transform.position, transform.rotation, false);
                OnAfterSpawn?.Invoke(dummy);
                break;
            case AssetBundleType.TOOLS:
                var tool = Game.KitchenServices.ObjectsFactory.CreateTool(id, transform.position, transform.rotation, transform.localScale, false);
                // The "as" cast passes null to listeners when the created tool is not a
                // MovableTool.
                OnAfterSpawn?.Invoke(tool as MovableTool);
                break;
        }
    }
}
