/*
 * Runs the first-play tutorial as a sequence of quest phases taken from this object's children, in
 * the order GetComponentsInChildren returns them. StartTutorial applies setup elements, counts
 * plays in PlayerPrefs and instantiates the current or first phase. Each started phase is saved
 * and begun inside a coroutine chain around the quests panel, and its OnPhaseEnd event advances to
 * the next phase until none remain. EndTutorial marks the tutorial finished, ends the day after a
 * delay and starts the fame tutorial. The nested save pack records the finished flag, play count
 * and current phase ID, and resumes from that phase once a loaded game is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.CookingSchool;
using CS.GUI;
using CS.Quests;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class FirstPlayTutorial : MonoBehaviour, ISaveable
{
    public const string TutorialSavePath = "/FD";

    public static FirstPlayTutorial Me { get; set; }

    [SerializeField] [ReadOnly] private QuestPhase currentClass;

    public QuestPhase CurrentClass
    {
        get { return currentClass; }
        private set { currentClass = value; }
    }

    /// <summary>
    /// Active is true only while a phase instance is set; EndTutorial clears it.
    /// </summary>
    public static bool Active
    {
        get { return Me != null && Me.currentClass != null; }
    }

    private static bool blockShop;

    public static bool BlockShop
    {
        // The stored flag only counts while the tutorial is active; the stored value itself is
        // kept otherwise.
        get { return Active && blockShop; }
        set { blockShop = value; }
    }

    /// <summary>
    /// Replaced in Awake by the components found on this same GameObject, so any inspector value is
    /// overwritten.
    /// </summary>
    [SerializeField] private List<IFirstPlaySetupElement> tutorialSetupTasks;

    [HideInInspector] public CS.Quests.QuestPhase[] phases;

    /// <summary>
    /// Kept in memory and persisted only through the save pack.
    /// </summary>
    private bool firstPlayFinished = false;

    [Header("Skip tutorial")] [SerializeField]
    private List<int> basicRecipes;
    [SerializeField]
    private List<int> basicPerks;
    public CS.Quests.FameTutorial fameTutorial;
    
    public bool SaveInDefaultSave
    {
        get { return true; }
    }

    public int SavePriority
    {
        get { return 800; }
    }

    private void Awake()
    {
        Me = this;
        // Inactive children are included, and this array's order defines the phase order used by
        // NextPhase.
        phases = GetComponentsInChildren<QuestPhase>(true);
        tutorialSetupTasks = GetComponents<IFirstPlaySetupElement>().ToList();
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void Update()
    {
    }

    [ContextMenu("Test it")]
    public void StartTutorial(bool fromSave = false)
    {
        // A finished tutorial never restarts, whether the call comes from a save or a fresh start.
        if (GetFirstPlayFinished()) return;

        foreach (IFirstPlaySetupElement item in tutorialSetupTasks)
        {
            if (fromSave)
            {
                // When resuming from a save, only the elements flagged ApplyAfterLoad run again.
                if (item.ApplyAfterLoad)
                    item.Apply();
            }
            else
            {
                item.Apply();
            }
        }
        
        if (!fromSave)
        {
            // The counter lives in PlayerPrefs, separate from game saves, and grows by one on each
            // fresh start. SavePhase uses it in the name of each per-phase save slot.
            CurrentPlayCount = PlayerPrefs.GetInt("FirstDayPlayCount", 0);
            CurrentPlayCount ++;
            PlayerPrefs.SetInt("FirstDayPlayCount", CurrentPlayCount);
        }

        if (CurrentClass != null)
        {
            // On resume, the save pack has set CurrentClass to the child phase; StartPhase then
            // runs a new instance of it.
            StartPhase(CurrentClass);
        }
        else
        {
            StartPhase(phases[0]);
        }
        
        QuestsPanel.Me.Show();
    }

    public void SetFirstPlayFinished(bool finished)
    {
        firstPlayFinished = finished;
    }

    public bool GetFirstPlayFinished()
    {
        return firstPlayFinished;
    }

    public QuestPhase GetPhase(int lessonId)
    {
        return phases.FirstOrDefault(x => x.ID == lessonId);
    }

    public QuestPhase NextPhase(int lessonId)
    {
        // The loop stops one short of the end, so the last phase or an unknown ID yields null,
        // which StartNextPhase treats as the end of the tutorial.
        for (int i = 0; i < phases.Length - 1; i++)
        {
            if (phases[i].ID == lessonId)
                return phases[i + 1];
        }

        return null;
    }

    public bool StartPhase(int lessonId)
    {
        return StartPhase(GetPhase(lessonId));
    }

    /// <summary>
    /// A null phase, for example from an unknown lesson ID, starts nothing and returns false.
    /// Otherwise a new instance of the given phase becomes CurrentClass.
    /// </summary>
    public bool StartPhase(CS.Quests.QuestPhase c, int startTaskIndex = 0)
    {
        if (c != null)
        {
            var cinst = Instantiate(c);
            CurrentClass = cinst;

            SavePhase(CurrentClass);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Player movement is disabled while nested routines hide the quests panel, show and later hide
    /// the saving indicator, and reshow the panel. Movement is re-enabled in the innermost
    /// callback. The save, quick save, panel reset and phase start run in the saving indicator's
    /// callback, so Begin happens only once the chain reaches that point.
    /// </summary>
    private void SavePhase(QuestPhase newClass)
    {
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
        Game.Coroutines.StartCoroutine(QuestsPanel.Me.HideRoutine(
            GUISavingInfo.Me.ShowRoutine(GUISavingInfo.Me.HideRoutine(QuestsPanel.Me.ShowRoutine(null), () =>
            {
                Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
            }), () =>
            {
                // With play count 2 and phase ID 5, the slot name is FD_2_5, stored under /FD, the
                // same path as TutorialSavePath.
                Game.SaveLoadManager.Save("FD_" + CurrentPlayCount + "_" + CurrentClass.ID, "/FD");
                Game.SaveLoadManager.QuickSave();
                QuestsPanel.Me.ResetPanel(CurrentClass.PhaseDescriptionID);
                newClass.Begin();
                // Each phase instance gets its own subscription, and finishing it leads to
                // StartNextPhase.
                newClass.OnPhaseEnd += OnPhaseFinished;
            })));
    }

    private void OnPhaseFinished(QuestPhase finished)
    {
        StartNextPhase(finished);
    }

    private void StartNextPhase(QuestPhase finished)
    {
        var next = NextPhase(finished.ID);
        if (next == null)
        {
            EndTutorial();
            return;
        }

        StartPhase(next);
    }

    /// <summary>
    /// Stays at -1 until a fresh start reads PlayerPrefs or a load restores it.
    /// </summary>
    [HideInInspector]
    public int CurrentPlayCount = -1;

    private void EndTutorial()
    {
        Debug.Log("First play tutorial finished.");
        CurrentClass = null;

        SetFirstPlayFinished(true);
        
        // After 3 seconds, the day is moved to cleaning, then to the next day phase, and then
        // ended.
        Game.Coroutines.StartWaitForSeconds(() =>
        {
            Game.CurrentClassicGameService.StandardTime.SkipToCleaning();
            Game.CurrentGameService.Time.SkipToNextDayPhase();
            Game.CurrentGameService.DayFlow.EndDay();
        },3);
        
        Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.FinishTutorial);
        fameTutorial.StartTutorial();
    }

    /// <summary>
    /// Unlocks the configured basic recipes and perks that are still locked, then marks the
    /// tutorial finished. It runs no phases and no end-of-day sequence.
    /// </summary>
    public void SkipTutorial()
    {
        QuestsPanel.Me.Hide();
        // Copied with ToList so the loop does not enumerate lockedRecipes directly while recipes
        // are being unlocked.
        var copy = TemporalSingleton<RecipesManager>.Me.lockedRecipes.Where(x => basicRecipes.Contains(x.ID)).ToList();
        foreach (var recipe in copy)
        {
            TemporalSingleton<RecipesManager>.Me.UnlockRecipe(recipe, false, false, false);
        }

        foreach (int perkId in basicPerks)
        {
            // Perk IDs that are not found, or perks already unlocked, are skipped, so repeated
            // calls do not buy a perk twice.
            if (SkillSystem.TryGetPerkStatic<BasicPerk>(perkId, out var perk) && !perk.IsUnlock)
            {
                TemporalSingleton<SkillSystem>.Me.SaveBoughtPerkID(perk.ID);
                perk.Unlock();
            }
        }

        SetFirstPlayFinished(true);
    }
    
    #region Save
    /// <summary>
    /// All state travels in the public fields; no binary data is used.
    /// </summary>
    public class FirstPlayTutorialSave : ISavePack
    {
        public int CurrentClassId = -1;
        public bool FirstPlayFinished;
        public int CurrentPlayCount = -1;

        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;

            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        /// <summary>
        /// Reads from the static Me. A fresh pack comes from SaveYourself, so CurrentClassId stays
        /// -1 when no phase is running.
        /// </summary>
        public void BeforeSave()
        {
            FirstPlayFinished = Me.GetFirstPlayFinished();
            CurrentPlayCount = Me.CurrentPlayCount;
            if (Me.CurrentClass != null)
            {
                CurrentClassId = Me.CurrentClass.ID;
            }
        }

        public void AfterLoad()
        {
            if (Me == null) return;
            Me.SetFirstPlayFinished(FirstPlayFinished);
            Me.CurrentPlayCount = CurrentPlayCount;

            // Resumes only if the tutorial was mid-phase. A finished tutorial, or a save without a
            // phase (ID -1), only restores the flag and counter.
            if (!FirstPlayFinished && CurrentClassId >= 0)
            {
                Game.Coroutines.StartCoroutine(StartAfterLoad());
            }
        }

        IEnumerator StartAfterLoad()
        {
            QuestsPanel.Me.Hide();
            // Waits frame by frame until gameplay has started before restoring the phase.
            while (!GameManager.DuringGame)
            {
                yield return null;
            }

            // GetPhase returns null for an ID not among the children; in that case StartTutorial
            // falls back to the first phase.
            Me.CurrentClass = Me.GetPhase(CurrentClassId);
            Me.StartTutorial(true);
        }
    }

    public ISavePack SaveYourself()
    {
        return new FirstPlayTutorialSave();
    }

    #endregion
}
