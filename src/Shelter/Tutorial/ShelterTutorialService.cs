/*
 * Runs the shelter tutorial as a sequence of QuestPhases ordered by ascending ID, and saves and
 * restores its progress. SetData supplies the phases and subscribes to their end and step-finished
 * events. TryStartTutorial starts the lowest ID, and each PhaseEnded starts the next higher ID
 * until none is left, which marks the tutorial completed and calls TutorialEnd. StartPhase runs
 * the quests panel and saving routines, makes a per-phase save and then begins the phase, with
 * player movement disabled until the saving routine calls back. Ladder and clock blocks only count
 * while IsActive, and ApplySave resumes the saved phase once the game is running.
 */
using System;
using System.Collections;
using CS.Quests;
using Initialization;
using Shelter.GUI;
using Shelter.Tutorial;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class ShelterTutorialService : IInitializable, ISaveable
    {
        #region Events

        public event Action TutorialStarted;
        public event Action TutorialEnded;
        public event Action TutorialLoaded;

        #endregion

        #region Shelter tutorial properties

        public bool IsActive { get; private set; }
        public bool Completed { get; private set; }
        public bool Initialized { get; private set; }
        public bool SaveInDefaultSave { get; }
        public int SavePriority { get; }
        public int CurrentPhaseID { get; private set; }
        /// <summary>
        /// Starts at -1 until TryStartTutorial reads the play count from PlayerPrefs or a save sets
        /// it; it forms part of each phase save's ID.
        /// </summary>
        public int CurrentPlayCount { get; private set; } = -1;

        /// <summary>
        /// Reads true only while the tutorial is active, so a block set by BlockLadder has no
        /// effect once the tutorial turns inactive.
        /// </summary>
        public bool LadderBlocked
        {
            get => IsActive && ladderBlocked;
            private set => ladderBlocked = value;
        }

        public bool ClockBlocked
        {
            get => IsActive && clockBlocked;
            private set => clockBlocked = value;
        }

        public bool WeaponBought { get; set; }
        public ShelterTutorialDayFiveController DayFiveController { get; private set; } = new ShelterTutorialDayFiveController();
        public ShelterTutorialGlobalData GlobalData { get; private set; }

        public const string TUTORIAL_COMPLETED_PREF = "ShelterTutorialCompleted";

        #endregion

        #region Fields

        private bool ladderBlocked;
        private bool clockBlocked;
        private bool started;
        private Action callbackOnEnd;
        private QuestPhase[] tutorialPhases;

        #endregion

        #region Utils in game

        /// <summary>
        /// Registers for saving and seeds GlobalData with an entry for each configured tutorial
        /// before reporting completion through the callback.
        /// </summary>
        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSave(this);
            GlobalData = new ShelterTutorialGlobalData();
            AddAllTutorialsRuntimeData();
            Initialized = true;
            initialized?.Invoke();
        }

        /// <summary>
        /// Unsubscribes from every phase handed to SetData and resets completion and WeaponBought;
        /// IsActive and the phase array are left as they are.
        /// </summary>
        public void Deinitialize()
        {
            if (tutorialPhases != null)
                for (int i = 0; i < tutorialPhases.Length; i++)
                {
                    QuestPhase phase = tutorialPhases[i];
                    phase.OnPhaseEnd -= PhaseEnded;
                    phase.SingleStepFinished -= HandleStepFinished;
                }
            
            Game.SaveLoadManager.UnregisterFromSave(this);

            Initialized = false;
            Completed = false;
            WeaponBought = false;
        }

        /// <summary>
        /// Turning the tutorial off also clears both the ladder and clock blocks, so a later
        /// activation starts unblocked. The day five mode is set on every call and defaults to
        /// Day5.
        /// </summary>
        public void SetActive(bool isActive, DayFiveMode day5 = DayFiveMode.Day5)
        {
            IsActive = isActive;

            if (!IsActive)
            {
                LadderBlocked = false;
                ClockBlocked = false;
            }

            DayFiveController.SetMode(day5);
        }

        /// <summary>
        /// Subscribes PhaseEnded and HandleStepFinished to every phase in the array. The array and
        /// the end callback are kept until replaced, and the handlers are removed only by
        /// Deinitialize.
        /// </summary>
        public void SetData(QuestPhase[] phases, Action onTutorialEnd = null)
        {
            tutorialPhases = phases;
            callbackOnEnd = onTutorialEnd;

            for (int i = 0; i < tutorialPhases.Length; i++)
            {
                QuestPhase phase = tutorialPhases[i];
                phase.OnPhaseEnd += PhaseEnded;
                phase.SingleStepFinished += HandleStepFinished;
            }
        }

        void HandleStepFinished(QuestStep questData)
        {
            QuestsPanel.Me.EndStep(questData);
        }

        private void PhaseEnded(QuestPhase phase)
        {
            var nextPhase = GetNextPhaseID(phase.ID);

            // If no phase with higher id exists, or failed to start new phase - complete entire tutorial
            if (nextPhase == int.MinValue || !StartPhase(nextPhase))
            {
                // Completed is set before TutorialEnd, so its hide callback sees true and skips
                // faction quest progression.
                Completed = true;
                TutorialEnd();
                Game.CurrentShelterGameService.AchievementsService.UpdateTutorialAchievementState();
            }
        }

        /// <summary>
        /// The end callback and the completed flag in PlayerPrefs take effect immediately.
        /// Deactivation and the TutorialEnded event run in the callback passed to the quests
        /// panel's HideRoutine.
        /// </summary>
        private void TutorialEnd()
        {
            callbackOnEnd?.Invoke();
            PlayerPrefs.SetInt(TUTORIAL_COMPLETED_PREF, 1);
            Game.Coroutines.StartCoroutine(QuestsPanel.Me.HideRoutine(null, () =>
            {
                // Only an end without completion, such as when TryStartTutorial could not start
                // any phase, advances faction quests here.
                if (!Completed)
                {
                    Game.CurrentShelterGameService.FactionsService.ProgressQuests();
                }

                SetActive(false);
                TutorialEnded?.Invoke();
            }));
        }

        public void BlockLadder(bool state = true)
        {
            ladderBlocked = state;
        }

        public void BlockClock(bool state = true)
        {
            clockBlocked = state;
        }

        void DisablePlayerMovement()
        {
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
        }

        void EnablePlayerMovement()
        {
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
        }

        /// <summary>
        /// Only an active tutorial can start. The play count in PlayerPrefs is incremented first,
        /// so a stored 2 becomes 3, and then the lowest-ID phase is started. If nothing started,
        /// the tutorial is ended at once and the welcome popup is shown with the given localization
        /// keys.
        /// </summary>
        public void TryStartTutorial()
        {
            started = false;

            if (IsActive)
            {
                CurrentPlayCount = PlayerPrefs.GetInt("ShelterTutorialPlayCount", 0);
                CurrentPlayCount++;
                PlayerPrefs.SetInt("ShelterTutorialPlayCount", CurrentPlayCount);
                var phaseToStart = GetLowestIdPhase();
                if (phaseToStart != null)
                    started = StartPhase(phaseToStart.ID);
            }

            if (started)
            {
                TutorialStarted?.Invoke();
            }
            else
            {
                TutorialEnd();
                GUIShelter.Me.WelcomePopup.Show("shelterTut_1_1_0_popup_title", "shelter_no_tut_popup");
            }
        }

        private QuestPhase GetPhaseByID(int phaseID)
        {
            if (tutorialPhases == null)
                return null;

            return System.Array.Find(tutorialPhases, phaseData => phaseData.ID == phaseID);
        }

        /// <summary>
        /// Returns the smallest phase ID above lastPhase, or int.MinValue when there is none. For
        /// example, with phases 1, 3 and 5, lastPhase 3 gives 5 and lastPhase 5 gives int.MinValue,
        /// which PhaseEnded treats as the end of the tutorial.
        /// </summary>
        private int GetNextPhaseID(int lastPhase)
        {
            if (tutorialPhases == null)
                return int.MinValue;

            var ids = System.Array.FindAll(tutorialPhases, data => data.ID > lastPhase);
            if (ids.Length == 0)
                return int.MinValue;

            return System.Array.Find(ids, data => data.ID == System.Linq.Enumerable.Min(System.Linq.Enumerable.Select(ids, phase => phase.ID))).ID;
        }

        /// <summary>
        /// Returns false when the tutorial is inactive, has no phases or has no phase with this ID,
        /// and PhaseEnded then finishes the tutorial. When the phase is found, it returns true
        /// immediately, before the phase has begun, because beginning happens inside the scheduled
        /// coroutine.
        /// </summary>
        private bool StartPhase(int phaseID)
        {
            if (!IsActive || tutorialPhases == null)
                return false;
            
            if (!QuestsPanel.Me.Active)
            {
                QuestsPanel.Me.Show();
            }

            var phaseToStart = GetPhaseByID(phaseID);

            if (phaseToStart != null)
            {
                // Set before the coroutine is scheduled, because SaveCurrentPhaseInstance builds
                // the save ID from it.
                CurrentPhaseID = phaseID;
                DisablePlayerMovement();
                Game.Coroutines.StartCoroutine(
                    QuestsPanel.Me.HideRoutine(
                        GUISavingInfo.Me.ShowHideRoutine(
                            ShowQuestsPanelIfTutorialActive(), () =>
                            {
                                // Saving comes before Begin, so the phase save is written before
                                // the phase starts.
                                SaveCurrentPhaseInstance();
                                phaseToStart.Begin();
                            }, EnablePlayerMovement)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Yields nothing when the tutorial is inactive, so the quests panel is only shown again
        /// for an active tutorial.
        /// </summary>
        private IEnumerator ShowQuestsPanelIfTutorialActive()
        {
            if (!IsActive)
            {
                yield break;
            }
            
            yield return QuestsPanel.Me.ShowRoutine(null);
        }

        /// <summary>
        /// Writes one save per play count and phase under the "/ST" path, followed by a quick save;
        /// for example, play count 3 and phase 2 give "ST_3_2". If a save with that ID already
        /// exists, nothing is written. Any exception is logged and not rethrown, so the phase still
        /// begins.
        /// </summary>
        private void SaveCurrentPhaseInstance()
        {
            try
            {
                string id = string.Concat("ST_", CurrentPlayCount, "_", CurrentPhaseID);
                if (Game.SaveLoadManager.SaveExists(id, "/ST"))
                {
                    return;
                }
                
                Game.SaveLoadManager.Save(id, "/ST");
                Game.SaveLoadManager.QuickSave();
            }
            catch (Exception e)
            {
                Debug.LogError("Fatal Error. Failed to create save for tutorial phase." +
                               "\n" + "Error message: " + e.Message + "." +
                               "\n" + "Error stack trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Scans linearly for the phase with the smallest ID, keeping the first one on ties, and
        /// returns null for an empty array.
        /// </summary>
        private QuestPhase GetLowestIdPhase()
        {
            QuestPhase lowestIdPhase = null;

            foreach (QuestPhase phase in tutorialPhases)
            {
                if (lowestIdPhase == null || phase.ID < lowestIdPhase.ID)
                    lowestIdPhase = phase;
            }

            return lowestIdPhase;
        }

        private void AddAllTutorialsRuntimeData()
        {
            foreach (var tutData in Game.Configurations.Shelter.Tutorial.TutorialDataCollection)
            {
                GlobalData.AddDataForTutorial(tutData.TutorialID);
            }
        }

        #endregion

        #region ISaveable implementation

        public ISavePack SaveYourself()
        {
            return new ShelterTutorialServiceSaveData().Set(this);
        }

        [Serializable]
        public class ShelterTutorialServiceSaveData: ISavePack
        {
            public bool tutorialActive;
            public bool tutorialCompleted;
            public bool weaponBought;
            public DayFiveMode dayFiveMode;
            public int currentPhase;
            public int currentPlayCount;
            public ShelterTutorialGlobalData globalData;

            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data) { }

            public void BeforeSave() { }

            /// <summary>
            /// Hands the loaded pack to the current service's ApplySave, and does nothing if no
            /// game service or tutorial exists.
            /// </summary>
            public void AfterLoad()
            {
                Game.CurrentShelterGameService?.Tutorial?.ApplySave(this);
            }
            
            public ISavePack Set(ShelterTutorialService shelterTutorialService)
            {
                tutorialActive = shelterTutorialService.IsActive;
                tutorialCompleted = shelterTutorialService.Completed;
                currentPhase = shelterTutorialService.CurrentPhaseID;
                currentPlayCount = shelterTutorialService.CurrentPlayCount;
                globalData = shelterTutorialService.GlobalData;
                dayFiveMode = shelterTutorialService.DayFiveController.Mode;
                weaponBought = shelterTutorialService.WeaponBought;
                return this;
            }
        }

        /// <summary>
        /// Restores the flags and global data, then calls SetActive, so an inactive save also
        /// clears the blocks. Runtime data is then added again for every configured tutorial on top
        /// of the loaded GlobalData. For an active tutorial, the saved phase is started and
        /// TutorialLoaded is raised only once GameManager.DuringGame is true. CurrentPhaseID is
        /// updated by StartPhase only if that phase exists.
        /// </summary>
        public void ApplySave(ShelterTutorialServiceSaveData saveData)
        {
            Completed = saveData.tutorialCompleted;
            GlobalData = saveData.globalData;
            SetActive(saveData.tutorialActive, saveData.dayFiveMode);
            WeaponBought = saveData.weaponBought;
            CurrentPlayCount = saveData.currentPlayCount;
            
            AddAllTutorialsRuntimeData();
            
            if (IsActive)
            {
                Game.Coroutines.StartWaitForPredicate(() => GameManager.DuringGame, () =>
                {
                    StartPhase(saveData.currentPhase);
                    TutorialLoaded?.Invoke();
                });
            }
        }

        #endregion
    }
}
