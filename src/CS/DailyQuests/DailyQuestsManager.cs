/*
 * Owns the day's quest instances. PrepareQuests draws random quest assets for the player's fame
 * level while skipping the previous day's, and StartQuest builds each one from its questType name,
 * starts it and shows it. CheckQuests, FinishQuests and GetQuestsRewards walk the current list to
 * test completion and pay rewards, and ClearQuests moves that list into lastQuests for the next
 * draw. The save pack stores each quest's ID and done flag and rebuilds the quests through
 * LoadQuests. Initialize must run first so the dictionary is set and the manager is registered for
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.DailyQuests
{
    public class DailyQuestsManager : IDailyQuestsService, Initialization.IInitializable, ISaveable
    {
        private List<BaseDailyQuest> currentQuests = new List<BaseDailyQuest>();

        private DailyQuestsPackDictionary dailyQuestsDictionary;
        public bool Initialized { get; private set; }
        public bool HasQuests => currentQuests.Count > 0;

        /// <summary>
        /// Holds the previous day's quests, so PrepareQuests can exclude their assets from the next
        /// draw.
        /// </summary>
        private List<BaseDailyQuest> lastQuests = new List<BaseDailyQuest>();

        public IReadOnlyList<BaseDailyQuest> CurrentQuestsRead => currentQuests;

        public bool SaveInDefaultSave => true;
        public int SavePriority => 804;

        public void Initialize(Action initialized)
        {
            lastQuests.Clear();
            currentQuests.Clear();
            
            dailyQuestsDictionary = Game.Configurations.Common.DailyQuests.DailyQuestsDictionary;
            Game.SaveLoadManager.RegisterToSave(this);
            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            Initialized = false;
        }

        public void ClearLastQuests()
        {
            lastQuests.Clear();
        }

        public void ClearCurrentQuests()
        {
            currentQuests.Clear();
        }

        /// <summary>
        /// Candidates are the current fame level's assets minus those behind lastQuests. Each draw
        /// removes its pick, so one call never starts the same asset twice. questCount must not
        /// exceed the candidate count, because drawing from an empty list indexes past its end.
        /// </summary>
        public void PrepareQuests(int questCount = 1)
        {
            List<DailyQuest> questsForTheDay = QuestsForFameLevel(PlayerStats.Me.fameLevel);
            questsForTheDay.RemoveAll(x => lastQuests.Select(y => y.DailyQuestData).Contains(x));
            List<DailyQuest> questsToStart = new List<DailyQuest>();

            for (int i = 0; i < questCount; i++)
            {
                int randomQuest = UnityEngine.Random.Range(0, questsForTheDay.Count);
                questsToStart.Add(questsForTheDay[randomQuest]);
                questsForTheDay.RemoveAt(randomQuest);
            }

            for (int i = 0; i < questsToStart.Count; i++)
            {
                StartQuest(questsToStart[i]);
            }
        }

        public void LoadQuests(List<DailyQuestsManagerSave.QuestSave> savedQuests)
        {
            // Candidates from every fame level up to 5 are matched against the saved IDs. The
            // restore order follows the dictionary, not the save.
            List<DailyQuest> questsToRestore = QuestsForFameLevelCumulative(5).Where(
                x => savedQuests.Select(y => y.ID).Contains(x.ID)).ToList();

            for (int i = 0; i < questsToRestore.Count; i++)
            {
                // questType must name a BaseDailyQuest subclass that has a parameterless
                // constructor.
                BaseDailyQuest restoredQuest = Activator.CreateInstance(Type.GetType(questsToRestore[i].questType)) as BaseDailyQuest;
                
                restoredQuest.Initialize(questsToRestore[i]);
                restoredQuest.StartQuest();
                if (DailyQuestsPanel.Me != null)
                {
                    DailyQuestsPanel.Me.DisplayQuest(restoredQuest);
                }
                
                // Completed is assigned after StartQuest and the display step. This lets its
                // setter notify the UI item and, for recipe-checked quests, drop the subscription
                // that StartQuest just made.
                restoredQuest.Completed = savedQuests.First(x => x.ID == restoredQuest.DailyQuestData.ID).done;
                currentQuests.Add(restoredQuest);
            }
        }

        public void StartQuest(DailyQuest dailyQuestToStart, bool showInPanel = true)
        {
            BaseDailyQuest quest = Activator.CreateInstance(Type.GetType(dailyQuestToStart.questType)) as BaseDailyQuest;
            quest.Initialize(dailyQuestToStart);
            quest.StartQuest();
            
            currentQuests.Add(quest);

            if (showInPanel && DailyQuestsPanel.Me != null)
            {
                DailyQuestsPanel.Me.DisplayQuest(quest);
            }
        }

        public void CheckQuests()
        {
            foreach (var dq in currentQuests)
            {
                dq.CheckIfCompleted();
            }
        }

        /// <summary>
        /// Uses the stored Completed flag without re-checking. Done quests pay out, and the others
        /// record a FailedQuest milestone.
        /// </summary>
        public void FinishQuests()
        {
            foreach (var dq in currentQuests)
            {
                if (dq.Completed)
                    dq.GetReward();
                else
                    PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.FailedQuest);
            }
        }

        /// <summary>
        /// Re-checks each quest before paying, and raises the quest achievement event with the
        /// asset ID for each completed one.
        /// </summary>
        public void GetQuestsRewards()
        {
            foreach (var dq in currentQuests)
            {
                if (dq.CheckIfCompleted())
                {
                    dq.GetReward();
                    
                    LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Quest,dq.DailyQuestData.ID);
                }
            }
        }

        /// <summary>
        /// With saveLast false, the current list stays in place; AfterLoad clears both lists itself
        /// before calling this. The panel is hidden when the fame level is below 1.
        /// </summary>
        public void ClearQuests(bool saveLast = true)
        {
            if (DailyQuestsPanel.Me != null)
            {
                DailyQuestsPanel.Me.ClearPanel();
            }
            
            if (PlayerStats.Me.fameLevel < 1 && DailyQuestsPanel.Me != null)
            {
                DailyQuestsPanel.Me.Toggle(false);
            }

            if (saveLast)
            {
                SaveLastQuests();
            }
        }

        void SaveLastQuests()
        {
            lastQuests.Clear();
            lastQuests.AddRange(currentQuests);
            currentQuests.Clear();
        }

        public List<DailyQuest> QuestsForFameLevel(int level)
        {
            // Returns a copy, so PrepareQuests can remove entries without changing the dictionary.
            List<DailyQuest> questBunch = new List<DailyQuest>(dailyQuestsDictionary[level]);
            return questBunch;
        }

        public List<DailyQuest> QuestsForFameLevelCumulative(int level)
        {
            List<DailyQuest> questBunch = new List<DailyQuest>();
            foreach (KeyValuePair<int, List<DailyQuest>> questsInCurrentFame in dailyQuestsDictionary)
            {
                if (questsInCurrentFame.Key <= level)
                    questBunch.AddRange(questsInCurrentFame.Value);
            }
            
            // Distinct drops assets that are listed under several levels.
            return questBunch.Distinct().ToList();
        }

        #region Save
        
        public ISavePack SaveYourself()
        {
            // The pack starts empty; its BeforeSave fills it from the live quests.
            return new DailyQuestsManagerSave();
        }
        
        public class DailyQuestsManagerSave : ISavePack
        {
            public List<QuestSave> CurrentQuestsIDs = new List<QuestSave>();

            [Serializable]
            public struct QuestSave
            {
                public string ID;
                public bool done;
            }

            /// <summary>
            /// Skips when there is no classic game service or quest service. Otherwise it empties
            /// both lists and the panel before LoadQuests, so restored quests don't pile onto
            /// existing ones.
            /// </summary>
            public void AfterLoad()
            {
                if(Game.CurrentClassicGameService == null || Game.CurrentClassicGameService.DailyQuests == null)
                    return;
                
                Game.CurrentClassicGameService.DailyQuests.ClearLastQuests();
                Game.CurrentClassicGameService.DailyQuests.ClearCurrentQuests();
                Game.CurrentClassicGameService.DailyQuests.ClearQuests(false);
                Game.CurrentClassicGameService.DailyQuests.LoadQuests(CurrentQuestsIDs);
            }

            public void BeforeSave()
            {
                CurrentQuestsIDs = Game.CurrentClassicGameService.DailyQuests.CurrentQuestsRead.Select(x => new QuestSave() {ID = x.DailyQuestData.ID, done = x.Completed}).ToList();
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
        #endregion
    }
}
