/*
 * Builds the game-wide services once and exposes them statically, then initializes them in a fixed
 * order. During play it creates a persistent coroutine host, waits each frame until the gaming
 * platform layer is ready, then initializes DLC. After that it runs two initialization queues:
 * save loading, asset bundles and configurations first, then input, services, scenes, UI,
 * settings, leaderboards and kitchen services. The caller's callback runs only when the second
 * queue finishes. Outside play mode the platform wait is skipped and the queues run straight away.
 */
using System.Collections;
using Baking;
using CS.GUI;
using Initialization;
using Pizza;
using Scenes;
using UnityEngine;
using Settings;
using SaveLoad;
using Shelter;
using BC.GamingPlatforms;
using Sushi;


using System;

public static class Game
{
    public const string PELNELOR_KITCHEN_ID = "PelneLorKitchen";
    public const string BAKING_KITCHEN_ID = "BakingKitchen";
    public const string PIZZA_KITCHEN_ID = "PizzaKitchen";
    public const string SHELTER_KITCHEN_ID = "ShelterKitchen";
    public const string SUSHI_SCENE_ID = "SushiKitchen";

    public static Coroutines.ICoroutinesService Coroutines { get; private set; }
    public static DLCService DLC { get; private set; }
    public static Saves Saves { get; private set; }
    public static AssetBundles.IAssetBundlesService AssetBundles { get; private set; }
    public static Configuration.Configurations Configurations { get; private set; }
    public static KitchenServices KitchenServices { get; private set; }

    /// <summary>
    /// Each typed accessor uses "as", so it returns null when the current game service is of
    /// another type.
    /// </summary>
    public static IGameService CurrentGameService => Services.CurrentGameService;

    public static ShelterService CurrentShelterGameService => CurrentGameService as ShelterService;
    public static BakingService CurrentBakingGameService => CurrentGameService as BakingService;
    public static PizzaService CurrentPizzaGameService => CurrentGameService as PizzaService;
    public static ClassicGameService CurrentClassicGameService => CurrentGameService as ClassicGameService;
    public static SushiGameService CurrentSushiGameService => CurrentGameService as SushiGameService;

    public static ServicesManager Services { get; private set; }
    public static ISceneLoader SceneLoader { get; private set; }
    public static ISaveLoadManager SaveLoadManager { get; private set; }
    public static UIFacade UIFacade { get; private set; }
    public static GameSettings Settings { get; private set; }
    public static LeaderboardsService Leaderboards { get; private set; }
    public static InputManager Input { get; private set; }

    /// <summary>
    /// Kept so the callback can be handed to the second queue, which starts only after the first
    /// queue completes asynchronously.
    /// </summary>
    private static Action InitializedCallbackToInvoke { get; set; }

    public static void Initialize(Action initialized)
    {
        SaveLoadManager = new SaveLoadManager();
        DLC = new DLCService();
        AssetBundles = new AssetBundles.AssetBundlesService();
        Configurations = new Configuration.Configurations(AssetBundles, false);
        Saves = new Saves();
        Services = new ServicesManager();        
        SceneLoader = new SceneLoader();
        UIFacade = new UIFacade();
        Settings = new GameSettings();
        Leaderboards = new LeaderboardsService();
        KitchenServices = new KitchenServices();
        Input = new InputManager();

        InitializedCallbackToInvoke = initialized;

        // Coroutines need a MonoBehaviour host, so the platform wait only happens in play mode;
        // otherwise the queues run without it.
        if (Application.isPlaying)
        {
            CreateCoroutineHolder();
            Coroutines.StartCoroutine(InitializeAfterGamingPlatformsInitialized());
        }
        else
        {
            InitializeInternal();
        }
    }

    /// <summary>
    /// Sets up a lighter stack for editor use, with fake asset bundles and the configuration flag
    /// set to true; the other static services keep their previous values.
    /// </summary>
    public static void InitializeForEditor(System.Action callback)
    {
        DLC = new DLCService();
        AssetBundles = new AssetBundles.AssetBundlesFakeService();
        Configurations = new Configuration.Configurations(AssetBundles, true);

        var queue = new InitializationQueue();

        queue.Add(AssetBundles);
        queue.Add(Configurations);
        queue.InitializeAll(callback);
    }

    public static void Deinitialize()
    {
        // Each call is null-conditional, so this can run even when some services were never
        // created.
        SaveLoadManager?.Deinitialize();
        AssetBundles?.Deinitialize();
        Configurations?.Deinitialize();
        Services?.Deinitialize();
        SceneLoader?.Deinitialize();
        UIFacade?.Deinitialize();
        Leaderboards?.Deinitialize();
        Input?.Deinitialize();
    }

    private static void CreateCoroutineHolder()
    {
        var coroutineHolder = new GameObject("CoroutineHolder");
        Coroutines = coroutineHolder.AddComponent<Coroutines.CoroutinesService>();

        // Keeps the coroutine host alive across scene loads, because every service starts
        // coroutines through it.
        GameObject.DontDestroyOnLoad(coroutineHolder);
    }

    private static IEnumerator InitializeAfterGamingPlatformsInitialized()
    {
        while (!GamingPlatformManager.IsInitialized)
        {
            // Polls once per frame until the platform reports it is ready.
            yield return null;
        }
        // The overlay predicate and DLC setup depend on the platform being initialized, which is
        // why they come after the wait.
        GamingPlatformManager.InAppPurchases.DlcPurchaseBultinOverlayUsagePredicate = GamingPlatformHelperMethods.DlcPurchaseBultinOverlayUsagePredicate;
        DLC.Initialize();
    

        InitializeInternal();
    }

    private static void InitializeInternal()
    {
        var queue = new InitializationQueue();

        queue.Add(SaveLoadManager);
        queue.Add(AssetBundles);
        queue.Add(Configurations);
        // The second queue is built inside the first queue's completion callback, so input,
        // services, scenes and UI start only after saves, asset bundles and configurations are
        // ready.
        queue.InitializeAll(() =>
        {
            var queue2 = new InitializationQueue();

            queue2.Add(Input);
            queue2.Add(Services);
            queue2.Add(SceneLoader);
            queue2.Add(UIFacade);
            queue2.Add(Settings);
            queue2.Add(Leaderboards);
            queue2.Add(KitchenServices);
            queue2.InitializeAll(InitializedCallbackToInvoke);
        });
    }
}
