/*
 * Turns game events into analytics sends. Init starts the DeltaDNA SDK when enabled, sends a
 * one-time hardware event and hooks fame, checkout and log-error events; a coroutine hooks recipe
 * starts and day starts once game initialization completes. Recipe-menu data is gathered in one
 * RecipeMenuInfoEvent: SubscribeRecipeMenuEvents creates it, the menu handlers update it, and
 * SendRecipeMenuInfoEvent sends and clears it, so that call order must be kept. Fame-change timing
 * and order counts live in properties that ChangeFameEvent resets and SaveYourself writes to the
 * save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DeltaDNA;
using Newtonsoft.Json;
using UnityEngine.Analytics;
using System.IO;
using System.Linq;
using LanleTix;
using Initialization;
using CS.GUI;
using CS.CookingSchool;
using System;
using WI;

public class AnalyticsManager : LanleTix.Singleton<AnalyticsManager>, ISaveable
{
    #region AnalyticsManager

    /// <summary>
    /// PlayerPrefs flag; 0 or missing means the hardware event has not yet been accepted.
    /// </summary>
    private const string SpecificationPrefsKey = "user_hardware_spec_beta";
    /// <summary>
    /// Prefix joined with a cook school id to form one PlayerPrefs flag per school.
    /// </summary>
    private const string CookSchoolStartPrefsKey = "cook_school_start_id";
    /// <summary>
    /// OnLogMessageReceived replaces any error containing this text with the fixed string, so every
    /// variant reports as the same error.
    /// </summary>
    private const string InfinityOrNaN = "Infinity or NaN floating point numbers appear when calculating the transform matrix for a Collider.";
    
    public bool UnityAnalyticsActive;
	public bool DeltaDNAActive;

    #endregion

    #region Public

    /// <summary>
    /// Seconds accumulated toward the next fame change event; ChangeFameEvent adds the time since
    /// the Last value and resets this to 0 after sending.
    /// </summary>
    public float RealtimeFromLastFameLevelChangeEvent { get; set; }
    public float LastRealtimeFromLastFameLevelChangeEvent { get; set; }
    public int OrdersCountFromLastFameLevelChangeEvent { get; set; }
    /// <summary>
    /// Holds the realtimeSinceStartup value at the start of a cook school class, not a duration;
    /// CookSchoolEnd subtracts it from the current time.
    /// </summary>
    public float RealtimeCookSchoolDuration { get; set; }

    #endregion

    #region Private

    private float sandboxModeSessionTime;
    private float sandboxModeLastTime;
    private float careerModeSessionTime;
    private float careerModeLastTime;
    private RecipeMenuInfoEvent recipeMenuInfoEvent;

    #endregion

    public bool SaveInDefaultSave => true;

    public int SavePriority => 803;

    protected override void Init()
    {
        base.Init();
        if (DeltaDNAActive)
        {
            DDNA.Instance.StartSDK();
        }

        /*
         * Non-traceable hardware specification of user
         * will be sent to analytics once till user progress will not be erased.
         * Once method will check PlayerPrefs if specification data was sent earlier,
         * and will set value if it was.
         */
        if (PlayerPrefs.GetInt(SpecificationPrefsKey, 0) == 0)
        {
            AnalyticsEvent
                .Create<HardwareSpecificationEvent>()
                .Send(AnalyticsEventType.All, () =>
                {
                    // The flag is set only in the callback, which runs only when Unity Analytics
                    // accepts the event, so a failed or DeltaDNA-only send is tried again on the
                    // next Init.
                    PlayerPrefs.SetInt(SpecificationPrefsKey, 1);
                });
        }

        PlayerStats.OnChangeFameLevel += OnChangeFameLevel;
        CheckoutStand.OnBringOutOrder += OnBringOutOrder;
        Application.logMessageReceived += OnLogMessageReceived;
        Game.SaveLoadManager.RegisterToSave(this);
    }

    protected override void SingletonClose()
    {
        base.SingletonClose();
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    /// <summary>
    /// In order to automatically add events (recipe count, meal clas, participance in contests/cusomt menu).
    /// </summary>
    public void SubscribeRecipeMenuEvents()
    {
        if (GameManager.Me.GameState != GameState.Career)
        {
            return;
        }

        // Each call replaces any unsent event with a fresh one.
        var recipeMenuInfoEventData = new RecipeMenuInfoEvent.EventData();
        recipeMenuInfoEvent = AnalyticsEvent.Create<RecipeMenuInfoEvent>(recipeMenuInfoEventData);

        if (Game.Services.TryGetService<ClassicGameService>(out var gameService))
        {
            // Removing each handler before adding it keeps repeated calls from subscribing twice.
            gameService.MenuService.MenuItemsManager.OldSaveIntegrated -= OnOldSaveIntegrated;
            gameService.MenuService.MenuItemsManager.OldSaveIntegrated += OnOldSaveIntegrated;
        }

        GUIKitchen.Me.BasicCustomMenu.TookPartInContest -= OnTookPartInContest;
        GUIKitchen.Me.BasicCustomMenu.TookPartInCustomMenu -= OnTookPartInCustomMenu;
        GUIKitchen.Me.BasicCustomMenu.MenuFinalizationDetails -= OnMenuFinalizationDetails;

        GUIKitchen.Me.BasicCustomMenu.TookPartInContest += OnTookPartInContest;
        GUIKitchen.Me.BasicCustomMenu.TookPartInCustomMenu += OnTookPartInCustomMenu;
        GUIKitchen.Me.BasicCustomMenu.MenuFinalizationDetails += OnMenuFinalizationDetails;
    }

    public void UnsubscribeRecipeMenuEvents()
    {
        if (GUIKitchen.Me.BasicCustomMenu.IsNull())
        {
            Debug.LogError("GUIMenuSelection singleton is null, early return");
            return;
        }

        GUIKitchen.Me.BasicCustomMenu.TookPartInContest -= OnTookPartInContest;
        GUIKitchen.Me.BasicCustomMenu.TookPartInCustomMenu -= OnTookPartInCustomMenu;
        GUIKitchen.Me.BasicCustomMenu.MenuFinalizationDetails -= OnMenuFinalizationDetails;
    }

    public void SendRecipeMenuInfoEvent()
    {
        if (recipeMenuInfoEvent == null)
        {
            Debug.LogError("recipeMenuInfoEvent not initialized, failed to send analytics data");
            return;
        }

        recipeMenuInfoEvent.Send();
        // Clearing the field makes a second send before the next SubscribeRecipeMenuEvents log an
        // error instead of sending again.
        recipeMenuInfoEvent = null;
    }

    /// <summary>
    /// These menu handlers use recipeMenuInfoEvent directly, so they rely on
    /// SubscribeRecipeMenuEvents having created it.
    /// </summary>
    private void OnOldSaveIntegrated()
    {
        recipeMenuInfoEvent.NotifyOldSaveParticipatedInCreatingMenu();
    }

    private void OnMenuFinalizationDetails(MenuFinalizedDetails menuDetails)
    {
        recipeMenuInfoEvent.ModifyMenuFinalizedDetails(menuDetails);
    }

    private void OnTookPartInCustomMenu(bool tookPart)
    {
        recipeMenuInfoEvent.ModifyParticipatedInCreatingMenu(tookPart, Time.realtimeSinceStartup);
    }

    private void OnTookPartInContest(string contestName, bool tookPart)
    {
        recipeMenuInfoEvent.ModifyContestsParticipationRatio(contestName, tookPart);
    }

    private void OnLogMessageReceived(string log, string stackTrace, LogType type)
    {
        // Only errors and exceptions are reported; warnings and plain logs are ignored.
        if (type == LogType.Error || type == LogType.Exception)
        {
            if (log.Contains(InfinityOrNaN))
            {
                log = InfinityOrNaN;
            }

            // GameMode falls back to an empty string when no GameManager exists.
            AnalyticsEvent
                .Create<HandleLogErrorEvent>(new HandleLogErrorEvent.EventData
                {
                    Error = log,
                    Stack = stackTrace,
                    GameMode = GameManager.Me != null ? GameManager.Me.GameState.ToString() : ""
                })
                .Send();
        }
    }

    protected override void ReInit()
    {
        base.ReInit();
    }

    void Start()
    {
        StartCoroutine(InitializeCoroutine());
    }

    IEnumerator InitializeCoroutine()
    {
        // Polls once per frame until GameInitializer reports it is initialized.
        while (!GameInitializer.Initialized)
            yield return null;

        RecipesManager.OnRecipeStart += OnRecipeStart;
        
        // The day handler is attached only if a classic game service with a day flow exists at
        // this moment; otherwise no day events are sent.
        if (Game.CurrentClassicGameService?.DayFlow != null)
        {
            Game.CurrentClassicGameService.DayFlow.DayStarted += OnNextDay;
        }
    }

    public void OnGameModeSelected(GameState gameState)
    {
        AnalyticsEvent
            .Create<GameModeSelectedEvent>(new GameModeSelectedEvent.EventData
            {
                GameModeID = (int)gameState
            })
            .Send(AnalyticsEventType.UnityAnalytics);
    }

    public void OnStartCookSchool(int id)
    {
        CookSchoolStart(id);
    }
    public void OnFinishedCookSchool(CookSchoolClass cookSchoolClass)
    {
        CookSchoolEnd(cookSchoolClass);
    }

    private void OnRecipeStart(Recipe recipe)
    {
        // Orders are counted only outside Sandbox, and the flag check also excludes combined
        // states that include Sandbox.
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            OrdersCountFromLastFameLevelChangeEvent++;
        }
    }

    private void OnChangeFameLevel(FameInfo fameInfo, bool isFameIncreased)
    {
        ChangeFameEvent(fameInfo, isFameIncreased);
    }

    private void OnBringOutOrder(Recipes.RecipeScoreData recipe)
    {
        AnalyticsEvent
            .Create<OrderInfoEvent>(new OrderInfoEvent.EventData {RecipeHistory = Recipes.RecipeScoreDataExtension.GetRecipeHistory(recipe), PlayerStats = PlayerStats.Me})
            .Send();
    }
    
    private void OnNextDay()
    {
        AnalyticsEvent
            .Create<DayInfoEvent>()
            .Send();
    }
    
    void OnApplicationQuit()
    {
        SessionInfoEvent();
        QualitySettingsEvent();
    }

    private void CookSchoolStart(int id)
    {
        RealtimeCookSchoolDuration = Time.realtimeSinceStartup;

        // The key includes the id, so id 3 uses cook_school_start_id3, and each school's start is
        // sent until one send is accepted.
        if (PlayerPrefs.GetInt($"{CookSchoolStartPrefsKey}{id}", 0) == 0)
        {
            CookSchoolStartEvent cookSchoolStartEvent =
                AnalyticsEvent.Create<CookSchoolStartEvent>(new CookSchoolStartEvent.EventData { CookSchoolId = id });

            cookSchoolStartEvent.Send(AnalyticsEventType.All, () =>
            {
                PlayerPrefs.SetInt($"{CookSchoolStartPrefsKey}{id}", 1);
            });
        }
    }

    private void CookSchoolEnd(CookSchoolClass cookSchoolClass)
    {
        AnalyticsEvent
           .Create<CookSchoolEndEvent>(new CookSchoolEndEvent.EventData { CookSchoolId = cookSchoolClass.id, CookSchoolTime = Time.realtimeSinceStartup - RealtimeCookSchoolDuration })
           .Send();
    }

    private void SessionInfoEvent()
    {
        AnalyticsEvent
            .Create<SessionInfoEvent>(new SessionInfoEvent.EventData
                { SandboxModeSessionTime = sandboxModeSessionTime, CareerModeSessionTime = careerModeSessionTime })
            .Send();
    }

    private void ChangeFameEvent(FameInfo fameInfo, bool isFameIncreased)
    {
        // Adds the time since the last fame event or save to the total, so with Last at 100 and a
        // change at 250, 150 seconds are sent.
        RealtimeFromLastFameLevelChangeEvent += Time.realtimeSinceStartup - LastRealtimeFromLastFameLevelChangeEvent;

        AnalyticsEvent
            .Create<ChangeFameEvent>(new ChangeFameEvent.EventData
            {
                PlayerStats = PlayerStats.Me,
                RealtimeFromLastFameLevelChangeEvent = RealtimeFromLastFameLevelChangeEvent,
                IsFameIncreased = isFameIncreased,
                OrdersCountFromLastFameLevelChangeEvent = OrdersCountFromLastFameLevelChangeEvent
            })
            .Send();

        RealtimeFromLastFameLevelChangeEvent = 0;
        OrdersCountFromLastFameLevelChangeEvent = 0;
        // Resetting after the send starts a new interval measured from now.
        LastRealtimeFromLastFameLevelChangeEvent = Time.realtimeSinceStartup;
    }

    private void QualitySettingsEvent()
    {
        AnalyticsEvent
            .Create<QualitySettingsEvent>()
            .Send();
    }

    #region ISaveable
    public ISavePack SaveYourself()
    {
        // Saves the accumulated time plus the part since Last, and stores now as the new Last.
        // With accumulated 0, Last 100 and a save at 180, it writes 80 and 180.
        return new AnalyticsSave
        {
            RealtimeFromLastFameLevelChangeEvent = RealtimeFromLastFameLevelChangeEvent + Time.realtimeSinceStartup -
                                                   LastRealtimeFromLastFameLevelChangeEvent,
            LastRealtimeFromLastFameLevelChangeEvent = Time.realtimeSinceStartup,
            OrdersCountFromLastFameLevelChangeEvent = OrdersCountFromLastFameLevelChangeEvent
        };
    }
    #endregion
}
