/*
 * Drives every move between the main menu and the kitchen game modes, and holds the session's
 * mode, kitchen ID and content ID list. Each Start method releases the asset bundles of the
 * previous content, fills CurrentContentIDs, sets GameState, shows the loading screen and picks a
 * game service. It then runs LoadScene, which loads bundles and scenes through an intermediate
 * scene and applies the kitchen's time settings. The completion callback hands the scene to the
 * kitchen services, initialises the current service, may apply a default save, and calls
 * ShowKitchenScene, whose callback does the mode-specific setup and sets DuringGame. LoadGame
 * takes the same path from a save file, OpenMainMenu returns to the menu scene, and the class also
 * saves its own state and pauses or resumes time and audio.
 */
using BC.GamingPlatforms;
using BehaviorDesigner.Runtime;
using CS;
using CS.GUI;
using CS.Settings;
using DarkTonic.MasterAudio;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LanleTix;
using WI;

/// <summary>
/// SaveYourself, SaveInDefaultSave and SavePriority serve the save registration made in Init, and
/// SingletonClose removes that registration.
/// </summary>
public class GameManager : Singleton<GameManager>, ISaveable
{
	/// <summary>
	/// LoadScene loads this scene before every target scene. The intermediate callback runs while
	/// it is current, and CurrentSceneName holds this name until the target load starts.
	/// </summary>
	private const string INTERMEDIATE_SCENE_NAME = "SceneLoadingHelper";
	/// <summary>
	/// Raised by the GameState setter on every assignment, even when the new value equals the old
	/// one.
	/// </summary>
	public event Action GameStateChanged;
	/// <summary>
	/// Raised only at the end of ShowKitchenScene, after the caller's callback, so a return to the
	/// main menu does not raise it.
	/// </summary>
	public event Action OnLoadSceneComplete;
	/// <summary>
	/// Raised only by LoadGame, right after a loaded save is applied and before the kitchen is
	/// shown. A default save applied by a Start method does not raise it.
	/// </summary>
	public event Action SaveLoaded;

	private GameState gameState;

    /// <summary>
    /// Uses equality rather than GameStateHasFlag, so only the exact Baking value selects Baking
    /// logic.
    /// </summary>
    public GameLogicMode GameLogic => GameState == GameState.Baking ? GameLogicMode.Baking : GameLogicMode.Normal;

    public GameState GameState
    {
        get
        {
            return gameState;
        }
        // Private, so only this class changes the mode. Listeners run inside the assignment, and
        // each Start method assigns before its new scene is loaded, so listeners still see the old
        // scene.
        private set
		{
            gameState = value;
            GameStateChanged?.Invoke();
		}
    }

    /// <summary>
    /// A bit test, so any state that shares a bit with Sandbox counts as sandbox.
    /// </summary>
    public bool IsSandboxMode => GameStateHasFlag(GameState.Sandbox);

    /// <summary>
    /// Content IDs of the running session. LoadScene loads bundles for this list, and every Start
    /// method, LoadGame and OpenMainMenu release bundles for it before replacing it. It must
    /// therefore be filled before LoadScene starts and cleared only after the release.
    /// </summary>
    public List<string> CurrentContentIDs { get; private set; }

    /// <summary>
    /// True from the point where LoadGame sets it until ShowKitchenScene finishes. Start methods
    /// never set it, so during that window it marks a load from a save.
    /// </summary>
    private bool gameLoaded;
    public bool GameLoaded => gameLoaded;

    /// <summary>
    /// Static, so it can be read through the type without the singleton instance.
    /// </summary>
    private static bool duringGame;
    public static bool DuringGame
	{
        get { return duringGame; }
        // Setting true mutes the main-menu music and raises the radio every time; setting false
        // changes only the flag. ClearAndHideKitchenScene sets it false during every transition.
        private set
		{ 
            duringGame = value;
            if (value == true)
			{
                MusicManager.Me.InstantMute(MusicManager.MusicMode.MainMenu);
                MusicManager.Me.IncreaseRadio();
            }
		}
    }

    /// <summary>
    /// Scale stored by both PauseTimeScale and PauseTime and restored by both unpause methods. A
    /// stored 0 makes them restore 1 instead.
    /// </summary>
    private float timeScaleBackup = 0f;
    /// <summary>
    /// Static flag that only PauseTime sets and UnpauseTime clears. PauseTimeScale and
    /// UnPauseTimeScale leave it untouched.
    /// </summary>
    private static bool paused = false;
    public static bool Paused => paused;

    /// <summary>
    /// Set by every Start method, and by LoadGame once the kitchen is validated, before the scene
    /// loads. SaveYourself writes it out.
    /// </summary>
    public string KitchenID { get; private set; }
    /// <summary>
    /// The scene whose bundles LoadScene releases at the start of the next load. Within LoadScene
    /// it is first set to the intermediate scene and then to the target.
    /// </summary>
    public string CurrentSceneName { get; private set; }

    /// <summary>
    /// Career, PelneLor, Leaderboards and CookingSchool need an exact match. Sandbox, Baking, Pizza
    /// and Shelter are bit tests that also accept any state sharing those bits. States not named
    /// here, such as Sushi or SuperhotMode, count only if they share one of the tested bits.
    /// </summary>
    public bool IsPlaying => GameState == GameState.Career || GameStateHasFlag(GameState.Sandbox) || GameState == GameState.PelneLor ||
        GameState == GameState.Leaderboards || GameState == GameState.CookingSchool || GameStateHasFlag(GameState.Baking) || GameStateHasFlag(GameState.Pizza)
        || GameStateHasFlag(GameState.Shelter);
    /// <summary>
    /// Exact matches only, so states that merely share bits with PelneLor or Leaderboards give
    /// false.
    /// </summary>
    public bool DisableIntercomMessage => GameState == GameState.PelneLor || GameState == GameState.Leaderboards;
    public bool IsMenu => GameState == GameState.Menu;

    /// <summary>
    /// Bitwise test on the raw field: true when any bit of state is also set in the current value.
    /// With a multi-bit argument, one shared bit is enough.
    /// </summary>
    public bool GameStateHasFlag(GameState state) => (gameState & state) != 0;

    public bool SaveInDefaultSave => true;
    public int SavePriority => 10000;

    /// <summary>
    /// Captures the kitchen ID, a new array holding the content IDs, and the state. LoadGame reads
    /// these three back to choose the kitchen, the content and the service. The list is created in
    /// Init, so this must not run before Init.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new GameGeneralSaveData(KitchenID, CurrentContentIDs.ToArray(), GameState);
    }

    /// <summary>
    /// Creates the content list before any save or start can read it, resets the kitchen
    /// registries, and registers as a unique saveable. SingletonClose undoes the registration.
    /// </summary>
    protected override void Init()
	{
        base.Init();
        CurrentContentIDs = new List<string>();
        INI.DeInitGlobal();
        // Passing false skips the EventSystem removal that the transitions perform.
        ClearAndHideKitchenScene(false);
        Game.SaveLoadManager.RegisterToSaveAsUnique(this);
    }

	protected override void SingletonClose()
	{
        base.SingletonClose();
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    /// <summary>
    /// Runs the same global teardown on quit as Init runs at start.
    /// </summary>
    private void OnApplicationQuit()
    {
        INI.DeInitGlobal();
    }

    /// <summary>
    /// Follows the shared load sequence, but with only "base" content, cash forced to 750, no
    /// default save, and onComplete run last.
    /// </summary>
    public void StartCookSchool(string kitchenId, Action onComplete = null)
	{
        // Releases the bundles of whatever content ran before. After OpenMainMenu the list is
        // empty, so nothing is released.
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        ClearUsedContentIDs();
        AddUsedContentID("base");
        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        // Clears the static registries, stops all audio, starts hiding the old kitchen and
        // destroys the EventSystem, all before the new mode is announced.
        ClearAndHideKitchenScene(true);
        // The assignment raises GameStateChanged before LoadScene starts, so listeners see
        // CookingSchool while the old scene is still loaded.
        GameState = GameState.CookingSchool;
        Game.UIFacade.ShowLoadingScreen();
        PlayerStats.Me.ForceSetCash(750f);
        // The service is chosen before LoadScene, so the InitializeCurrentService call in the
        // callback initialises this service.
        Game.Services.SwitchCurrentService<ClassicGameService>();

        // LoadScene calls back once the kitchen is loaded and its time settings are applied. No
        // intermediate callback is passed, because the service has already been switched.
        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            // The nesting fixes the order every Start method follows: the kitchen services see the
            // scene, then the service initialises, and only inside its callback is the scene
            // shown.
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    // TurnOn runs only when an AmbientManager instance exists.
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();
                    // ClearAndHideKitchenScene emptied the recipe lists, and they are refreshed
                    // here, before onComplete runs.
                    TemporalSingleton<RecipesManager>.Me.RefreshRecipesLists(true);
                    onComplete?.Invoke();
                }));
            });
        }));
    }

    /// <summary>
    /// Starts Career in the given kitchen with "base" content, plus "pelnelor" when dlc1 is
    /// owned. The bundles of the previous content are released before the ID list is replaced,
    /// because the release is worked out from the old list.
    /// </summary>
    public void StartBaseCareer(string kitchenId, int levelStart = 0, bool tutorial = false, bool startOrSkipTutorial = true, bool applySave = true, bool timeConstrained = false)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        KitchenID = kitchenId;
        ClearUsedContentIDs();
        AddUsedContentID("base");

        // The call result and the out flag are combined with a non-short-circuit &, so both are
        // evaluated and both must be true for "pelnelor" to be added.
        if (GamingPlatformManager.InAppPurchases.IsDlcPurchased("dlc1", out var dlcKey) & dlcKey)
        {
            AddUsedContentID("pelnelor");
        }

        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        // The coroutine waits for each stage in turn with yield instead of nesting callbacks.
        StartCoroutine(BaseCareerCoroutine(kitchenSceneName, levelStart, tutorial, startOrSkipTutorial, applySave, timeConstrained));
    }

    /// <summary>
    /// Unlike most modes, the service is switched and Career is set before
    /// ClearAndHideKitchenScene. The coroutine then yields on LoadScene, polls for service
    /// initialisation, applies the default save, shows the scene, and finally sets up fame,
    /// products and the tutorial.
    /// </summary>
    private IEnumerator BaseCareerCoroutine(string kitchenSceneName, int levelStart = 0, bool tutorial = false, bool startOrSkipTutorial = true, bool applySave = true, bool timeConstrained = false)
    {
        Game.Services.SwitchCurrentService<ClassicGameService>();
        GameState = GameState.Career;
        ClearAndHideKitchenScene(true);
        Game.UIFacade.ShowLoadingScreen();

        yield return StartCoroutine(LoadScene(kitchenSceneName, null, null));

        Game.KitchenServices.HandleKitchenSceneLoaded();

        // Local flag captured by the callback. The loop below yields one frame at a time until it
        // turns true, and it does not end if the callback never runs.
        bool serviceInitialized = false;
        Game.Services.InitializeCurrentService(() =>
        {
            serviceInitialized = true;
        });

        while (!serviceInitialized)
            yield return null;

        if (applySave)
        {
            // Reads KitchenID, which StartBaseCareer sets before this coroutine starts, and asks
            // for the tutorial variant of the Career default save when tutorial is true.
            CookingSave save = Game.SaveLoadManager.Load(Game.Configurations.Common.Kitchens.GetKitchenData(KitchenID).GetDefaultSave(GameState.Career, tutorial));

            if (save != null)
                save.ApplyLoad();
        }

        yield return StartCoroutine(ShowKitchenScene(null));

        Game.UIFacade.HideLoadingScreen();
        DuringGame = true;
        if (TemporalSingleton<AmbientManager>.Me != null)
            TemporalSingleton<AmbientManager>.Me.TurnOn();

        PlayerStats.Me.OnNewGameStart();
        // Sets the level from levelStart. For a level above 0, fame becomes 40% of the span up to
        // the next level's minFame, rounded up. For example, minFame 1000 at levelStart and 1350
        // at the next level gives ceil(350 * 0.4) = 140. At level 0, fame stays as the calls above
        // left it.
        PlayerStats.Me.ChangeFameLevel(Constants.Me.GetFameLevelInfo(levelStart), false, false);
        if (levelStart > 0)
        {
            PlayerStats.Me.fame = Mathf.CeilToInt((Constants.Me.GetFameLevelInfo(levelStart + 1).minFame - Constants.Me.GetFameLevelInfo(levelStart).minFame) * 0.4f);
        }

        TemporalSingleton<ProductsManager>.Me.ResetProducts();

        StandsStartStateManager.Me.RefreshState();

        Singleton<Hintorial>.Me.Raise(HintorialType.Start, new HintorialArgs("hintorial_start", "hintorial_start_desc"));

        FpsCamera.Me.SetCameraActive(true);
        Game.CurrentGameService.DayFlow.PrepareDay();
        FirstPlayTutorial.Me?.SetFirstPlayFinished(false);
        TemporalSingleton<RecipesManager>.Me.OnNewGameStart();

        // Deferred by one frame. If startOrSkipTutorial is false, the day stays prepared but not
        // started. If tutorial is true, the tutorial starts and StartDay is not called here.
        // Otherwise the tutorial is skipped and the day starts. The time-constraint setting
        // applies in every case.
        Game.Coroutines.StartWaitForNextFrame(() =>
        {
            if (startOrSkipTutorial)
            {
                if (tutorial)
                {
                    FirstPlayTutorial.Me?.StartTutorial(false);
                }
                else
                {
                    FirstPlayTutorial.Me?.SkipTutorial();
                    Game.CurrentGameService.DayFlow.StartDay();
				}
            }
            Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(timeConstrained);

            // Without a time limit, the perks tied to recipe time are made not unlockable.
            if (!timeConstrained)
                DisableRecipeTimeRelatedPerks();
		});
        
    }

    /// <summary>
    /// Each perk is changed only if the skill system finds it; a missing perk is passed over
    /// without error.
    /// </summary>
    private void DisableRecipeTimeRelatedPerks()
    {
		if (SkillSystem.TryGetPerkStatic(out TimeEnhancerPerk timeEnhancerPerk))
		{
            timeEnhancerPerk.ChangeUnlockability(false);
        }

        if (SkillSystem.TryGetPerkStatic(out ResetDishTimePerk resetDishTimePerk))
		{
            resetDishTimePerk.ChangeUnlockability(false);
        }
    }
    
    /// <summary>
    /// Starts a PelneLor challenge. starsTarget and the time limit are stored in statics before
    /// loading. For example, timeInMinutes 12 gives StartingTime = GameTime = 720 seconds. "base"
    /// is included only with classic recipes.
    /// </summary>
    public void StartPelneLor(string kitchenId, int timeInMinutes, int starsTarget, bool useClassicRecipes, bool tutorial, bool applySave = true)
    {
        // Without classic recipes the session holds only "pelnelor", so LoadScene loads just its
        // bundles plus the scene's own.
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        ClearUsedContentIDs();
        if(useClassicRecipes)
            AddUsedContentID("base");
        AddUsedContentID("pelnelor");

        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.PelneLor;
        Game.UIFacade.ShowLoadingScreen();

        StarsController.MaxStars = starsTarget;
        PelneLorManager.StartingTime = timeInMinutes * 60f;
        PelneLorManager.GameTime = PelneLorManager.StartingTime;
        PelneLorUI.TutorialAtStart = tutorial;
        Game.Services.SwitchCurrentService<ClassicGameService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    // The tutorial flag chooses both this default save variant and the
                    // PelneLorUI.TutorialAtStart value set earlier.
                    CookingSave save = Game.SaveLoadManager.Load(Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).GetDefaultSave(GameState.PelneLor, tutorial));

                    if (save != null)
                        save.ApplyLoad();
                }

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    // Cash is forced after the save is applied and the scene is shown, so any cash
                    // value in the default save is replaced. The sandbox-like modes below do the
                    // same with 1,000,000.
                    PlayerStats.Me.ForceSetCash(1000000f);
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                    TemporalSingleton<SandboxManager>.Me.Initialize();

                    TemporalSingleton<StarsController>.Me.GenerateSpawn();
                    TemporalSingleton<StarsController>.Me.CreateSelectedStandardStar();

                    // The manager and UI for PelneLor live in the scene and may register a
                    // frame late. InitPelneLor waits for both before calling Init.
                    Game.Coroutines.StartCoroutine(InitPelneLor());
                }));
            });
        }));
    }

    /// <summary>
    /// Waits without limit until both PelneLor singletons exist. The manager is initialised
    /// after the UI.
    /// </summary>
    private IEnumerator InitPelneLor()
    {
        while (PelneLorManager.Me == null || PelneLorUI.Me == null)
            yield return null;
        PelneLorUI.Me.Init();
        PelneLorManager.Me.Init();
    }

    /// <summary>
    /// Starts the holiday dinner with "base" and "pelnelor". Its data is stored statically
    /// before loading, so ChristmasDinnerManager can read it once the scene exists. SetDefaultData
    /// runs after the default save, so the save cannot replace it.
    /// </summary>
    public void StartChristmasDinner(string kitchenID, ChristmasDinnerData christmasDinnerData, bool applySave = true)
    {
        // Bundle names are read from the old list before it changes. The scene name depends only
        // on kitchenID.
        List<string> assetBundles = Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs);
        string scene = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;

        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(assetBundles);
        ClearUsedContentIDs();
        AddUsedContentID("base");
        AddUsedContentID("pelnelor");
        KitchenID = kitchenID;
        // Unlike most Start methods, the state is set before ClearAndHideKitchenScene, so
        // GameStateChanged listeners see the new state before the old registries are cleared.
        GameState = GameState.ChristmasDinner;

        ClearAndHideKitchenScene(true);
        Game.UIFacade.ShowLoadingScreen();

        ChristmasDinnerManager.ChristmasDinnerData = christmasDinnerData;
        Game.Services.SwitchCurrentService<ClassicGameService>();

        StartCoroutine(LoadScene(scene, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);

                if (applySave)
                {
                    var textAsset = kitchenData.GetDefaultSave(GameState.ChristmasDinner);
                    Game.SaveLoadManager.Load(textAsset)?.ApplyLoad();
                }

                TemporalSingleton<ChristmasDinnerManager>.Me.SetDefaultData();

                StartCoroutine(ShowKitchenScene(() =>
                {
                    DuringGame = true;
                    Game.UIFacade.HideLoadingScreen();
                    PlayerStats.Me.ForceSetCash(1000000f);
                    TemporalSingleton<AmbientManager>.Me?.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                    TemporalSingleton<SandboxManager>.Me.Initialize();
                }));
            });
        }));
    }

    /// <summary>
    /// Starts the classic sandbox with "base" and "pelnelor", 1,000,000 cash and every product
    /// unlocked. onComplete runs after SandboxManager is initialised.
    /// </summary>
    public void StartBaseSandbox(string kitchenId, Action onComplete = null, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        ClearUsedContentIDs();

        AddUsedContentID("base");
        AddUsedContentID("pelnelor");

        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.Sandbox;
        Game.UIFacade.ShowLoadingScreen();

        Game.Services.SwitchCurrentService<ClassicGameService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId);
                    var textAsset = kitchenData.GetDefaultSave(GameState.Sandbox);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    PlayerStats.Me.ForceSetCash(1000000f);
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                    TemporalSingleton<SandboxManager>.Me.Initialize();
                    onComplete?.Invoke();
                }));
            });
        }));
    }

    /// <summary>
    /// Baking mode writes "base" and "baking" straight into the list; after Clear, no duplicate
    /// check is needed. It uses the baking service and the baking default save and starts the day
    /// at once. With the tutorial active, time is paused while the introductory tutorials play.
    /// </summary>
    public void StartBaking(string kitchenId, bool tutorial, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add("base");
        CurrentContentIDs.Add("baking");

        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.Baking;
        Game.UIFacade.ShowLoadingScreen();

        // If the baking service already exists, its tutorial triggers are set before it becomes
        // current. Otherwise the setting waits for the call made after the save.
        if (Game.Services.TryGetService(out Baking.BakingService _service))
            _service.Data.BakingTutorialData.SetTutorialTriggersActive(tutorial);

        Game.Services.SwitchCurrentService<Baking.BakingService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId);
                    var textAsset = kitchenData.GetDefaultSave(GameState.Baking, tutorial);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                // These flags are set again after the save is applied, so the argument, not the
                // save data, decides their final values. Passing !tutorial marks the intro as
                // already seen when no tutorial is wanted.
                Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetTutorialTriggersActive(tutorial);
                Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetInitialTutorialShown(!tutorial);

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();

                    // Reads TutorialActive after the flags above are set. PauseTime stops time and
                    // audio first, and then the named ambient sound plays. The nested callbacks
                    // mark the intro as shown, stop that sound and unpause. The code after this
                    // block runs in this same call once ShowBakingInitialTutorials returns; it
                    // does not wait for those callbacks.
                    if (Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.TutorialActive)
                    {
                        PauseTime();
                        MasterAudio.PlaySound("BakingInitialTutorialAmbient");

                        Game.UIFacade.ShowBakingInitialTutorials(() =>
                        {
                            TemporalSingleton<BakingSceneTutorialFlow>.Me.Show(() =>
                            {
                                Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetInitialTutorialShown(true);

                                MasterAudio.StopAllOfSound("BakingInitialTutorialAmbient");

                                UnpauseTime();
                                return;
                            });
                        });
                    }

                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();

                    // PrepareDay always comes before StartDay, in every mode that starts the day
                    // here.
                    Game.CurrentGameService.DayFlow.PrepareDay();
                    Game.CurrentGameService.DayFlow.StartDay();

                    // Starting stats come from the baking service's own PlayerStats, not from the
                    // classic PlayerStats singleton.
                    Game.Services.GetService<Baking.BakingService>().PlayerStats.InitStartingStats();
                }));
            });
        }));
    }

    /// <summary>
    /// Same path as StartBaking but with tutorials off. The triggers are disabled before and after
    /// the save, the intro is marked as shown, and SandboxManager initialises after the day starts.
    /// </summary>
    public void StartBakingSandbox(string kitchenId, Action onComplete = null, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        ClearUsedContentIDs();

        AddUsedContentID("base");
        AddUsedContentID("baking");

        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.BakingSandbox;
        Game.UIFacade.ShowLoadingScreen();

        // GetService is called here before the service becomes current, unlike the guarded
        // TryGetService in StartBaking.
        Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetTutorialTriggersActive(false);
        Game.Services.SwitchCurrentService<Baking.BakingService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId);
                    var textAsset = kitchenData.GetDefaultSave(GameState.BakingSandbox);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetTutorialTriggersActive(false);
                Game.Services.GetService<Baking.BakingService>().Data.BakingTutorialData.SetInitialTutorialShown(true);

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();

                    Game.CurrentGameService.DayFlow.PrepareDay();
                    Game.CurrentGameService.DayFlow.StartDay();

                    Game.Services.GetService<Baking.BakingService>().PlayerStats.InitStartingStats();

                    TemporalSingleton<SandboxManager>.Me.Initialize();

                    onComplete?.Invoke();
                }));
            });
        }));
    }

    /// <summary>
    /// Pizza mode uses only "pizza" content and the pizza service. The default save is picked with
    /// the current GameState, which is Pizza by then, and with the tutorial flag.
    /// </summary>
    public void StartPizza(string kitchenID, bool tutorial, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add("pizza");

        KitchenID = kitchenID;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.Pizza;
        Game.UIFacade.ShowLoadingScreen();

        Game.Services.SwitchCurrentService<Pizza.PizzaService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);
                    var textAsset = kitchenData.GetDefaultSave(GameState, tutorial);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                // Set after the save is applied, so the argument decides whether the tutorial
                // counts as finished.
                TemporalSingleton<PizzaTutorialController>.Me.IsTutorialFinished = !tutorial;

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();

                    Game.CurrentGameService.DayFlow.PrepareDay();

                    Game.CurrentGameService.DayFlow.StartDay();

                    // With a tutorial, it is prepared and started after StartDay. The clock then
                    // skips to the next day phase if a Time object exists.
                    if (tutorial)
                    {
                        TemporalSingleton<PizzaTutorialController>.Me.PrepareTutorial();
                        TemporalSingleton<PizzaTutorialController>.Me.StartTutorial(false);
                        Game.CurrentGameService.Time?.SkipToNextDayPhase();
                    }
                }));
            });
        }));
    }

    /// <summary>
    /// Pizza sandbox unlocks all products and, if the pizza service is found, every configured
    /// pizza recipe. It then starts the day, initialises the sandbox and shows an intercom notice
    /// before onComplete.
    /// </summary>
    public void StartPizzaSandbox(string kitchenId, Action onComplete = null, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        ClearUsedContentIDs();

        AddUsedContentID("pizza");

        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.PizzaSandbox;
        Game.UIFacade.ShowLoadingScreen();

        Game.Services.SwitchCurrentService<Pizza.PizzaService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId);
                    var textAsset = kitchenData.GetDefaultSave(GameState.PizzaSandbox);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();

                    if (Game.Services.TryGetService(out Pizza.PizzaService pizzaService))
                    {
                        foreach (Pizza.PizzaRecipeBase recipe in Game.Configurations.Pizza.Recipes.AllRecipes)
                            pizzaService.RecipesManager.UnlockRecipe(recipe, false);
                    }

                    Game.CurrentGameService.DayFlow.PrepareDay();
                    Game.CurrentGameService.DayFlow.StartDay();

                    TemporalSingleton<SandboxManager>.Me.Initialize();

                    // The notice key and the 20f value go to PizzaIntercomNotice unchanged.
                    // Nothing is shown if it has no instance.
                    if (TemporalSingleton<PizzaIntercomNotice>.Me != null)
                        TemporalSingleton<PizzaIntercomNotice>.Me.ShowMessage("Pizza_DLC_PepeGoodAdvice", 20f);

                    onComplete?.Invoke();
                }));
            });
        }));
    }

    /// <summary>
    /// Shelter mode uses "shelter" content, the kitchen's additional scenes and the shelter
    /// service. The tutorial and fast-delivery settings are applied before the default save. After
    /// the scene is shown, DuringGame is set and the cinematic intro plays, and the rest of the
    /// setup waits for the intro's callback.
    /// </summary>
    public void StartShelter(string kitchenID, bool tutorial, bool fastDeliveryActive, bool startTutorial = true, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add("shelter");

        KitchenID = kitchenID;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;
		string[] additionalScenes = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).AdditionalScenesToLoad;

		ClearAndHideKitchenScene(true);
		GameState = GameState.Shelter;
		// Shelter and sushi starts pass false here. LoadGame and OpenMainMenu pass false only for
		// the two shelter states.
		Game.UIFacade.ShowLoadingScreen(false);

		Game.Services.SwitchCurrentService<Shelter.ShelterService>();
        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                // Tutorial on selects DayFiveMode.Day5 and off selects Disabled. The ?. chain
                // skips the call when the service or its Tutorial is null.
                Game.CurrentShelterGameService?.Tutorial?.SetActive(tutorial, tutorial == true ? Shelter.Tutorial.DayFiveMode.Day5 : Shelter.Tutorial.DayFiveMode.Disabled);
				Game.CurrentShelterGameService?.Trade?.SetFastDeliveryActive(fastDeliveryActive);
				if (applySave)
				{
					var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);
					// GameState is Shelter at this point, so this asks for the Shelter default
					// save, using the tutorial variant when tutorial is true.
					var textAsset = kitchenData.GetDefaultSave(GameState, tutorial);
					var save = Game.SaveLoadManager.Load(textAsset);

					if (save != null)
						save.ApplyLoad();
				}

                StartCoroutine(ShowKitchenScene(() =>
                {
                    DuringGame = true;
					// Ambient sound, products, factions and the day all wait for this callback, so
					// none of them start until PlayCinematicIntro calls back.
					Game.CurrentShelterGameService.Lore.PlayCinematicIntro(() =>
					{
                        if (TemporalSingleton<AmbientManager>.Me != null)
                            TemporalSingleton<AmbientManager>.Me.TurnOn();

                        TemporalSingleton<ProductsManager>.Me.ResetProducts();

                        Game.CurrentShelterGameService?.FactionsService?.FinishInitialization();
                        Game.CurrentShelterGameService?.DayFlow?.PrepareDay();
                        Game.CurrentShelterGameService?.DayFlow?.StartDay();

                        // With startTutorial false, the tutorial mode is still set up, but no
                        // attempt is made to start it.
                        if (startTutorial)
                        {
                            Game.CurrentShelterGameService?.Tutorial?.TryStartTutorial();
                        }
                    });
                }));
            });
        }, additionalScenes));
	}

    /// <summary>
    /// Shelter sandbox disables the tutorial before the save. After the scene is shown, it unlocks
    /// every product and every recipe for the current content, starts the day, unlocks the farm
    /// boosters and initialises the sandbox.
    /// </summary>
    public void StartShelterSandbox(string kitchenID, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add("shelter");

        KitchenID = kitchenID;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;
        string[] additionalScenes = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).AdditionalScenesToLoad;

        ClearAndHideKitchenScene(true);
        GameState = GameState.ShelterSandbox;
        Game.UIFacade.ShowLoadingScreen(false);

        Game.Services.SwitchCurrentService<Shelter.ShelterService>();
        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                Game.CurrentShelterGameService?.Tutorial?.SetActive(false, Shelter.Tutorial.DayFiveMode.Disabled);

                if (applySave)
                {
                    var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);
                    var textAsset = kitchenData.GetDefaultSave(GameState);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();

                    // CurrentContentIDs holds only "shelter" here, so only recipes for that
                    // content are unlocked.
                    var recipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(CurrentContentIDs);
                    foreach (var recipe in recipes)
                        TemporalSingleton<RecipesManager>.Me.UnlockRecipe(recipe, true, false, false);

                    Game.CurrentShelterGameService.DayFlow.PrepareDay();
                    Game.CurrentShelterGameService.DayFlow.StartDay();
                    Game.CurrentShelterGameService.Farm.UnlockBoosters();
                    TemporalSingleton<SandboxManager>.Me.Initialize();
                }));
            });
        }, additionalScenes));
	}

    /// <summary>
    /// Sushi mode sets tutorials on the sushi service right after the switch, before the scene
    /// loads. A missing or unreadable default save is logged and play continues. After the scene is
    /// shown, the time limit, tutorials and day are set up and a welcome popup appears.
    /// </summary>
    public void StartSushi(string kitchenID, bool tutorial, bool timeConstrained, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add("sushi");

        KitchenID = kitchenID;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;
        string[] additionalScenes = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).AdditionalScenesToLoad;

        ClearAndHideKitchenScene(true);
        GameState = GameState.Sushi;
        Game.UIFacade.ShowLoadingScreen(false);

        Game.Services.SwitchCurrentService<Sushi.SushiGameService>();
        Game.CurrentSushiGameService.Tutorial.SetTutorialsActive(tutorial);

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                // Because of &&, TryLoadingDefaultSave runs only when applySave is true, and the
                // error is logged only when it ran and returned false.
                if (applySave && !TryLoadingDefaultSave(kitchenID, tutorial))
                    Debug.LogError("Default save couldn't be loaded. Proceeding without.");

                StartCoroutine(ShowKitchenScene(() =>
                {
                    // Here products are reset before the loading screen is hidden, unlike in the
                    // other modes.
                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    Game.UIFacade.HideLoadingScreen();

                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    Game.CurrentSushiGameService.SushiTime.ChangeTimeLimitState(timeConstrained);
                    Game.CurrentSushiGameService.Tutorial.PrepareTutorials();
                    Game.CurrentSushiGameService.DayFlow.PrepareDay();
                    Game.CurrentSushiGameService.DayFlow.StartDay();

                    Game.CurrentSushiGameService.Notifications.ShowWelcomePopup();
                }));
            });
        }, additionalScenes));
    }

    /// <summary>
    /// Sushi sandbox takes its content ID from DLCService.SUSHI_DLC_NAME. After the scene is shown,
    /// it unlocks all products and upgrades every recipe to the maximum before the day starts.
    /// SandboxManager initialises last.
    /// </summary>
    public void StartSushiSandbox(string kitchenID, bool applySave = true)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CurrentContentIDs.Clear();
        CurrentContentIDs.Add(DLCService.SUSHI_DLC_NAME);

        KitchenID = kitchenID;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;
        string[] additionalScenes = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).AdditionalScenesToLoad;

        ClearAndHideKitchenScene(true);
        GameState = GameState.SushiSandbox;
        Game.UIFacade.ShowLoadingScreen(false);

        Game.Services.SwitchCurrentService<Sushi.SushiGameService>();
        Game.CurrentSushiGameService.Tutorial.SetTutorialsActive(false);

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave && !TryLoadingDefaultSave(kitchenID))
                    Debug.LogError("Default save couldn't be loaded. Proceeding without.");

                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                    Game.CurrentSushiGameService.Recipes.MaxUpgradeAllRecipes();

                    DuringGame = true;
                    if (TemporalSingleton<AmbientManager>.Me != null)
                        TemporalSingleton<AmbientManager>.Me.TurnOn();

                    Game.CurrentSushiGameService.DayFlow.PrepareDay();
                    Game.CurrentSushiGameService.DayFlow.StartDay();

                    TemporalSingleton<SandboxManager>.Me.Initialize();
                }));
            });
        }, additionalScenes));
    }

    /// <summary>
    /// Reads the current GameState, so the caller must set the state first. Returns false when
    /// there is no save asset or the load fails, and true only after ApplyLoad has run.
    /// </summary>
    private bool TryLoadingDefaultSave(string kitchenID, bool tutorial = false)
    {
        var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);
        var textAsset = kitchenData.GetDefaultSave(GameState, tutorial);
        if (textAsset == null)
            return false;

        var save = Game.SaveLoadManager.Load(textAsset);
        if (save == null)
            return false;

        save.ApplyLoad();
        return true;
    }

    /// <summary>
    /// Superhot mode loads only "superhot" content on the classic service. Cash is forced to
    /// 1,000,000 after the save, and the leaderboard objects are initialised with recipe through
    /// the same waiter that StartLeaderboards uses.
    /// </summary>
    public void StartSuperhotMode(string kitchenID, Recipe recipe, bool applySave = true)
    {
        var prevAssetBundles = Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs);
        string nextScene = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).KitchenSceneName;

        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(prevAssetBundles);
        ClearUsedContentIDs();

        AddUsedContentID("superhot");
        KitchenID = kitchenID;
        GameState = GameState.SuperhotMode;

        ClearAndHideKitchenScene(true);
        Game.UIFacade.ShowLoadingScreen();

        Game.Services.SwitchCurrentService<ClassicGameService>();

        StartCoroutine(LoadScene(nextScene, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                if (applySave)
                {
                    var textAsset = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID).GetDefaultSave(GameState.SuperhotMode);
                    var save = Game.SaveLoadManager.Load(textAsset);

                    if (save != null)
                        save.ApplyLoad();
                }

                StartCoroutine(ShowKitchenScene(() =>
                {
                    DuringGame = true;
                    Game.UIFacade.HideLoadingScreen();
                    PlayerStats.Me.ForceSetCash(1000000f);

                    TemporalSingleton<AmbientManager>.Me?.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();

                    TemporalSingleton<SandboxManager>.Me.Initialize();

                    // Started on Game.Coroutines rather than on this component, like the PelneLor
                    // waiter.
                    Game.Coroutines.StartCoroutine(InitLeaderboards(recipe));
                }));
            });
        }));
    }

    /// <summary>
    /// The Leaderboards default save is always applied; there is no applySave switch. onComplete
    /// runs before InitLeaderboards starts, so the caller runs before the leaderboard manager and
    /// UI are initialised.
    /// </summary>
    public void StartLeaderboards(string kitchenId, Recipe recipe, Action onComplete = null)
    {
        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        ClearUsedContentIDs();
        AddUsedContentID("base");
        AddUsedContentID("pelnelor");
        KitchenID = kitchenId;
        string kitchenSceneName = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).KitchenSceneName;

        ClearAndHideKitchenScene(true);
        GameState = GameState.Leaderboards;
        Game.UIFacade.ShowLoadingScreen();
        Game.Services.SwitchCurrentService<ClassicGameService>();

        StartCoroutine(LoadScene(kitchenSceneName, null, () =>
        {
            Game.KitchenServices.HandleKitchenSceneLoaded();
            Game.Services.InitializeCurrentService(() =>
            {
                var save = Game.SaveLoadManager.Load(Game.Configurations.Common.Kitchens.GetKitchenData(kitchenId).GetDefaultSave(GameState.Leaderboards));

                if (save != null)
                    save.ApplyLoad();

                // A missing key reads as 1, so session perks are unlocked unless some other value
                // is stored. The unlock comes after the save and before the scene is shown.
                if (PlayerPrefs.GetInt("perksLeaderboards", 1) == 1)
                {
                    Game.Leaderboards.SessionData.UnlockSessionUsedPerks();
                }
                
                StartCoroutine(ShowKitchenScene(() =>
                {
                    Game.UIFacade.HideLoadingScreen();
                    DuringGame = true;
                    PlayerStats.Me.ForceSetCash(1000000f);

                    TemporalSingleton<AmbientManager>.Me?.TurnOn();

                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<SandboxManager>.Me.Initialize();

                    onComplete?.Invoke();

                    Game.Coroutines.StartCoroutine(InitLeaderboards(recipe));
                }));
            });
        }));
    }

    /// <summary>
    /// Polls every frame with no limit until both singletons exist. The manager is initialised
    /// before the UI, the reverse of the order in InitPelneLor.
    /// </summary>
    private IEnumerator InitLeaderboards(Recipe recipe)
    {
        while (LeaderboardsManager.Me == null || LeaderboardsUI.Me == null)
            yield return null;
        LeaderboardsManager.Me.Init(recipe);
        LeaderboardsUI.Me.Init();
    }

    /// <summary>
    /// Rebuilds a session from a save file. The kitchen, content IDs and state come from
    /// GameGeneralSaveData, or fall back to the default kitchen, "base" and Career. The matching
    /// service is chosen while the intermediate scene is loaded. The save is applied only after the
    /// kitchen scene is in and the service has initialised.
    /// </summary>
    public void LoadGame(string filepath, bool fromResources)
    {
        // A running kitchen is left first; when called from the menu, this step is skipped.
        if (DuringGame)
            Game.KitchenServices.HandleLeavingKitchenGame();

        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        CookingSave saveInstance = Game.SaveLoadManager.Load(filepath, fromResources);

        // With a null saveInstance these reads give null, so the defaults below apply, and the
        // callback below skips applying the save.
        var generalSaveData = saveInstance?.FindSaveData<GameGeneralSaveData>();
        var starsControllerSaveData = saveInstance?.FindSaveData<StarsController.StarsControllerSave>();

        var kitchenID = generalSaveData == null ? Game.Configurations.Common.Kitchens.DefaultKitchenId : generalSaveData.kitchenId;

        var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenID);
        // An unknown kitchen ID sends the player to the main menu and logs the ID, and the rest of
        // this method does not run.
        if (kitchenData == null)
        {
            OpenMainMenu();
            Debug.LogErrorFormat("Trying to play kitchen which is not available! Kitchen id: [{0}]", kitchenID);
            return;
        }

        var kitchenSceneName = kitchenData == null ? string.Empty : kitchenData.KitchenSceneName;
        var additionalScenes = kitchenData.AdditionalScenesToLoad;

        // KitchenID changes only after the kitchen has been validated.
        KitchenID = kitchenID;

        ClearUsedContentIDs();
        saveInstance?.FindSaveData<SandboxManager.SandboxManagerSave>();

        // Content IDs stored in the save are restored as they are. "pelnelor" is added on top
        // whenever the dlc1 check passes, so a save made before that purchase still loads the
        // purchased content. The check uses & rather than &&, so both the call result and dlcKey
        // are always evaluated, and both must be true.
        if (generalSaveData != null && generalSaveData.contentIDCollection != null && generalSaveData.contentIDCollection.Length > 0)
        {
            AddUsedContentIDs(generalSaveData.contentIDCollection);
            if (GamingPlatformManager.InAppPurchases.IsDlcPurchased("dlc1", out var dlcKey) & dlcKey)
            {
                AddUsedContentID("pelnelor");
            }
        }
        else
        {
            AddUsedContentID("base");
            if (GamingPlatformManager.InAppPurchases.IsDlcPurchased("dlc1", out var dlcKey) & dlcKey)
            {
                AddUsedContentID("pelnelor");
            }
        }


        // A save without general data is treated as Career. The setter raises GameStateChanged
        // here, before any scene work.
        if (generalSaveData != null)
		{
            GameState = generalSaveData.gameState;
        }
        else
		{
            GameState = GameState.Career;
		}

        if (GameState == GameState.Shelter || GameState == GameState.ShelterSandbox)
            Game.UIFacade.ShowLoadingScreen(false);
        else
            Game.UIFacade.ShowLoadingScreen();

        // Set before the scene clear and reset at the end of ShowKitchenScene.
        gameLoaded = true;
        ClearAndHideKitchenScene(true);

        // PelneLor clocks are static and are normally set by StartPelneLor. On load they
        // are taken from the star controller save, and the tutorial is skipped. If that save data
        // is missing, the old static values stay as they were.
        if (GameState == GameState.PelneLor)
        {
            if (starsControllerSaveData != null)
            {
                PelneLorManager.StartingTime = starsControllerSaveData.StartingTime;
                PelneLorManager.GameTime = starsControllerSaveData.TimeLeft;
                PelneLorUI.TutorialAtStart = false;
            }
        }

        // Runs after the chosen service has initialised. It applies the save if one loaded and
        // raises SaveLoaded, then shows the kitchen. What follows the show depends on the state:
        // states with the Sandbox bit get every product, while other states refresh events and
        // reset products, and unlock them all when the Baking bit is set.
        Action afterLoadCallback = () =>
        {
            if (saveInstance != null)
            {
                saveInstance.ApplyLoad();
                SaveLoaded?.Invoke();
            }
            StartCoroutine(ShowKitchenScene(() =>
            {
                if (TemporalSingleton<AmbientManager>.Me != null)
                    TemporalSingleton<AmbientManager>.Me.TurnOn();

                // Only when a classic service exists and its IsRecipeTimeConstrained reports null:
                // time stops, the pause menu is blocked, and the time-constraint selection opens
                // over a lightened fade.
                if (Game.CurrentClassicGameService.IsNotNull() && Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained.IsNull())
                {
                    Game.UIFacade.BlockPauseMenu(true);
                    Game.CurrentClassicGameService.Time.timeRunning = false;
                    Game.UIFacade.ChangeFadeBackgroundImageToLight();
                    Game.UIFacade.EnableFadeBackgroundImage();
                    Game.UIFacade.OpenTimeConstraintSelection();
                }

                Game.UIFacade.HideLoadingScreen();

                if (GameStateHasFlag(global::GameState.Sandbox))
                {
                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                }
                else
                {
                    EventsManager.Me.RefreshEvents();
                    TemporalSingleton<ProductsManager>.Me.ResetProducts();
                    if (GameStateHasFlag(global::GameState.Baking))
                        TemporalSingleton<ProductsManager>.Me.UnlockAllProducts();
                }

                DuringGame = true;
                FpsCamera.Me.SetCameraActive(true);

                // The PelneLor clocks were restored above, and its manager and UI start through
                // the same waiter StartPelneLor uses. BakingSandbox gets its own sandbox
                // initialiser.
                if (this.GameState == GameState.PelneLor)
                    Game.Coroutines.StartCoroutine(InitPelneLor());
                if (GameState == GameState.BakingSandbox)
                    TemporalSingleton<SandboxManager>.Me.InitializeBakingSandbox();
            }));
        };

        // Branch order matters for states with several bits: Baking is tested first, then Pizza,
        // Shelter and Sushi, and any other state gets the classic service. Each branch switches to
        // no service and then to its own while the intermediate scene is loaded, and passes the
        // kitchen's additional scenes.
        if (GameStateHasFlag(GameState.Baking))
        {
            StartCoroutine(LoadScene(kitchenSceneName, () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
                Game.Services.SwitchCurrentService<Baking.BakingService>();
            }, () =>
            {
                Game.KitchenServices.HandleKitchenSceneLoaded();
                Game.Services.InitializeCurrentService(afterLoadCallback);
            },
            additionalScenes));
        }
        else if (GameStateHasFlag(global::GameState.Pizza))
        {
            StartCoroutine(LoadScene(kitchenSceneName, () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
                Game.Services.SwitchCurrentService<Pizza.PizzaService>();
            }, () =>
            {
                Game.KitchenServices.HandleKitchenSceneLoaded();
                Game.Services.InitializeCurrentService(afterLoadCallback);
            },
            additionalScenes));
        }
        else if (GameStateHasFlag(GameState.Shelter))
        {
            StartCoroutine(LoadScene(kitchenSceneName, () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
                Game.Services.SwitchCurrentService<Shelter.ShelterService>();
            }, () =>
            {
                Game.KitchenServices.HandleKitchenSceneLoaded();
                Game.Services.InitializeCurrentService(afterLoadCallback);
            },
            additionalScenes));
		}
        else if (GameStateHasFlag(GameState.Sushi))
        {
            StartCoroutine(LoadScene(kitchenSceneName, () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
                Game.Services.SwitchCurrentService<Sushi.SushiGameService>();
            }, () =>
            {
                Game.KitchenServices.HandleKitchenSceneLoaded();
                Game.Services.InitializeCurrentService(afterLoadCallback);
            }, additionalScenes));
        }
        else
        {
            StartCoroutine(LoadScene(kitchenSceneName, () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
                Game.Services.SwitchCurrentService<ClassicGameService>();
            }, () =>
            {
                Game.KitchenServices.HandleKitchenSceneLoaded();
                Game.Services.InitializeCurrentService(afterLoadCallback);
            }, additionalScenes));
        }
    }

    /// <summary>
    /// Leaves the kitchen unconditionally, releases the content bundles and empties the content
    /// list, so LoadScene then loads only the menu scene's bundles.
    /// </summary>
    public void OpenMainMenu(Action onComplete = null)
    {
        Game.KitchenServices.HandleLeavingKitchenGame();

        Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));

        ClearUsedContentIDs();

        ClearAndHideKitchenScene(true);

        DuringGame = false;
        // The loading-screen variant is chosen from the state being left, so this check must stay
        // before GameState becomes Menu.
        if (GameState == GameState.Shelter || GameState == GameState.ShelterSandbox)
            Game.UIFacade.ShowLoadingScreen(false);
        else
            Game.UIFacade.ShowLoadingScreen(true, true);

        GameState = GameState.Menu;
        MusicManager.Me.ChangeMusicSource(MusicManager.MusicMode.MainMenu, true);

        // The intermediate callback drops the current service before the menu scene loads.
        // Completion hides the loading screen and clears again with false, which leaves the
        // EventSystem in place.
        StartCoroutine(LoadScene("Main Menu Scene",
            () =>
            {
                Game.Services.SwitchCurrentServiceToNone();
            },
            () =>
            {
                Game.UIFacade.HideLoadingScreen();
                ClearAndHideKitchenScene(false);

                onComplete?.Invoke();
            }
        ));
    }

    /// <summary>
    /// Resets shared kitchen state between sessions. It empties the static registries of stands,
    /// destructibles, doors, lights, TVs and fans, stops recipe work, clears plates and stops all
    /// MasterAudio sound. It also starts hiding the kitchen, turns off the mop and chaos tool, and
    /// enables saving again.
    /// </summary>
    private void ClearAndHideKitchenScene(bool setLock)
	{
        DuringGame = false;

        // The ?. check lets this run when KitchenServices or its Stands is null.
        if(Game.KitchenServices?.Stands != null)
        {
            Game.KitchenServices.Stands.WorkingStands.Clear();
            Game.KitchenServices.Stands.BrokenStands.Clear();
        }
        ActionDestructable.ActionDestructables.Clear();
        Stand.LockedStand = null;
        if (TemporalSingleton<RecipesManager>.Me != null)
		{
            // Coroutines are stopped before the lists are cleared and the manager is marked
            // inactive. ShowKitchenScene sets active back to true.
            TemporalSingleton<RecipesManager>.Me.StopAllCoroutines();
            TemporalSingleton<RecipesManager>.Me.currentRecipes.Clear();
            TemporalSingleton<RecipesManager>.Me.forThisDayRecipes.Clear();
            TemporalSingleton<RecipesManager>.Me.pinnedRecipeTemplates.Clear();
            TemporalSingleton<RecipesManager>.Me.active = false;
        }
        DoorDestruction.BrokableDoors.Clear();
        DestructibleBase.DestructibleBases.Clear();
        LightDestruction.Lights.Clear();
        TVDestruction.TVList.Clear();
        FanDestruction.Fans.Clear();
        LightSwitch.startIntensity = 0f;
        LightSwitch.allLights.Clear();
        // Drops the static reference to the previous scene's instance.
        StandsStartStateManager.Me = null;

        if (TemporalSingleton<PlateCounter>.Me != null)
        {
            TemporalSingleton<PlateCounter>.Me.ClearPlates();
        }

        MasterAudio.StopEverything();

        // Hiding starts as a coroutine on this object and is not awaited, so the rest of the reset
        // runs in this same frame.
        if (KitchenSceneSetter.Me != null)
            StartCoroutine(KitchenSceneSetter.Me.SetKitchen(false));

        Mop.IsActive = false;
        CS.ChaosTool.ChaosTool.Active = false;

        Game.SaveLoadManager.EnableSaving();

        TemporalSingleton<AmbientManager>.Me?.CloseAllSounds();

        // Transitions into a new scene pass true, and DestroyImmediate removes the object named
        // EventSystem within this call. Init and the last step of OpenMainMenu pass false.
        if (setLock)
        {
            var eventSystem = GameObject.Find("EventSystem");
            if (eventSystem != null)
                DestroyImmediate(eventSystem);
        }
    }

    /// <summary>
    /// Waits for the kitchen setter to finish, reactivates recipes, sets timeScale and the stand
    /// tick modifier to 1 and notifies the kitchen services. It then runs OnSetEnd, raises
    /// OnLoadSceneComplete and clears gameLoaded. KitchenSceneSetter.Me is used without a check, so
    /// an instance must exist by then.
    /// </summary>
    private IEnumerator ShowKitchenScene(Action OnSetEnd)
    {
        yield return StartCoroutine(KitchenSceneSetter.Me.SetKitchen());

        if (TemporalSingleton<RecipesManager>.Me != null)
            TemporalSingleton<RecipesManager>.Me.active = true;
        // This replaces the DefaultTimeScale that LoadTimeSettings applied when the scene loaded.
        Time.timeScale = 1;
        Game.KitchenServices.Stands.simTickTimeMod = 1f;
        Game.KitchenServices.HandleKitchenSceneShown();

        if (OnSetEnd != null)
        {
            Time.timeScale = 1;
            OnSetEnd();
        }

        OnLoadSceneComplete?.Invoke();

        gameLoaded = false;
    }

    /// <summary>
    /// Stores the current scale without any check, so a second call while time is already at 0
    /// stores 0, and UnPauseTimeScale then restores 1. For example, at 0.5, pausing stores 0.5 and
    /// unpausing gives 0.5 back.
    /// </summary>
    public void PauseTimeScale()
    {
        timeScaleBackup = Time.timeScale;
        Time.timeScale = 0;
        MasterAudio.PauseEverything();
    }
    
    public void UnPauseTimeScale()
    {
        if (timeScaleBackup != 0)
            Time.timeScale = timeScaleBackup;
        else
            Time.timeScale = 1;
        MasterAudio.UnpauseEverything();
    }

    /// <summary>
    /// Does nothing when time is already stopped, so PauseTime itself never overwrites the stored
    /// scale with 0.
    /// </summary>
    public void PauseTime()
	{
        if (Time.timeScale != 0)
		{
            timeScaleBackup = Time.timeScale;
            Time.timeScale = 0;
            paused = true;
            MasterAudio.PauseEverything();
        }
    }
    
    /// <summary>
    /// Always clears paused and resumes audio, even without a matching PauseTime. A stored 0
    /// resumes time at 1.
    /// </summary>
    public void UnpauseTime()
    {
        if (timeScaleBackup != 0)
            Time.timeScale = timeScaleBackup;
        else
            Time.timeScale = 1;

        paused = false;

        MasterAudio.UnpauseEverything();
    }

    /// <summary>
    /// Fades the menu music and waits for it, releases the previous scene's bundles, then loads the
    /// bundles for the content and the new scene and unloads unused ones. It next loads the
    /// intermediate scene, runs intermediateSceneLoaded, loads the target and each additional
    /// scene, applies the time settings and runs onComplete. Each step waits for the one before it
    /// to complete.
    /// </summary>
    private IEnumerator LoadScene(string sceneName, Action intermediateSceneLoaded, Action onComplete, string[] additionalScenesToLoad = null)
    {
        var operationHandle = MusicManager.Me.DecreaseMenuMusic();
        while(!operationHandle.Completed)
            yield return null;

        MusicManager.Me.StopAllCoroutines();
        MusicManager.Me.InstantMute(MusicManager.MusicMode.MainMenu);

        // Empty before the first load, so nothing is released then.
        if (!string.IsNullOrEmpty(CurrentSceneName))
            Game.AssetBundles.DecreaseAssetBundlesReferenceCount(Game.Configurations.AssetBundles.GetAssetBundleNamesForScene(CurrentSceneName));

        // The unused-bundle pass runs only after every requested bundle has finished loading. The
        // second wait covers any loading still reported after that pass.
        Game.AssetBundles.LoadAssetBundles(Game.Configurations.AssetBundles.GetAssetBundleNamesForContentIDCollection(CurrentContentIDs));
        Game.AssetBundles.LoadAssetBundles(Game.Configurations.AssetBundles.GetAssetBundleNamesForScene(sceneName));

        while (Game.AssetBundles.IsLoadingAnyAssetBundle)
            yield return null;
        Game.AssetBundles.UnloadUnusedAssetBundles();

        while (Game.AssetBundles.IsLoadingAnyAssetBundle)
            yield return null;

        // The name is updated before each load starts, so CurrentSceneName names the scene being
        // loaded.
        CurrentSceneName = INTERMEDIATE_SCENE_NAME;
        Game.SceneLoader.LoadScene(INTERMEDIATE_SCENE_NAME, null);
        while (!Game.SceneLoader.CurrentSceneLoadHandle.Completed)
            yield return null;

        if (intermediateSceneLoaded != null)
            intermediateSceneLoaded();

        CurrentSceneName = sceneName;
        Game.SceneLoader.LoadScene(sceneName, null);
        while (!Game.SceneLoader.CurrentSceneLoadHandle.Completed)
            yield return null;

        if (additionalScenesToLoad != null)
        {
            // Additional scenes load additively, one at a time in array order, each awaited before
            // the next starts.
            for (var i = 0; i < additionalScenesToLoad.Length; i++)
            {
                Game.SceneLoader.LoadScene(additionalScenesToLoad[i], null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                while (!Game.SceneLoader.CurrentSceneLoadHandle.Completed)
                    yield return null;
            }
        }

        // Applied after all scenes are loaded, so the Player and ContextStrategyController
        // instances in the new scenes receive the flags.
        LoadTimeSettings(sceneName);

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Looks the scene up as a kitchen. With no match, the defaults stand: scaled time, timeScale 1
    /// and fixedDeltaTime 0.01, which gives 100 physics steps per second of game time. Both
    /// unscaled-time flags are read from the kitchen's UseUnscaledDeltaTime.
    /// </summary>
    private void LoadTimeSettings(string sceneName)
    {
        bool useUnscaledTime = false;
        bool useUnscaledDeltaTime = false;

        float defaultTimeScale = 1f;
        float defaultFixedDeltaTime = 0.01f;

        var kitchenData = Game.Configurations.Common.Kitchens.GetKitchenDataByKitchenName(sceneName);
        if (kitchenData != null)
        {
            useUnscaledTime = kitchenData.UseUnscaledDeltaTime;
            useUnscaledDeltaTime = kitchenData.UseUnscaledDeltaTime;

            defaultTimeScale = kitchenData.DefaultTimeScale;
            defaultFixedDeltaTime = kitchenData.DefaultFixedDeltaTime;
        }

        if(Player.Me != null)
        {
            Player.Me.UseUnscaledDeltaTime = useUnscaledTime;
        }

        if (Singleton<ContextStrategyController>.Me != null)
        {
            Singleton<ContextStrategyController>.Me.UseUnscaledTime = useUnscaledDeltaTime;
        }

        Time.timeScale = defaultTimeScale;
        Time.fixedDeltaTime = defaultFixedDeltaTime;
    }

    private void ClearUsedContentIDs()
    {
        CurrentContentIDs.Clear();
    }

    /// <summary>
    /// Keeps the list free of duplicates, so adding "base" twice leaves one entry.
    /// </summary>
    private void AddUsedContentID(string contentID)
    {
        if (CurrentContentIDs.Contains(contentID) == false)
            CurrentContentIDs.Add(contentID);
    }

    /// <summary>
    /// Each entry goes through the same duplicate check.
    /// </summary>
    private void AddUsedContentIDs(List<string> contentIDs)
    {
        foreach (var id in contentIDs)
            AddUsedContentID(id);
    }

    /// <summary>
    /// Array form used by LoadGame for the IDs stored in a save, so duplicates within the array are
    /// dropped.
    /// </summary>
    private void AddUsedContentIDs(string[] contentIDs)
    {
        foreach (var id in contentIDs)
            AddUsedContentID(id);
    }
}
