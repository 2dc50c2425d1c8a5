/*
 * Gathers shelter gameplay statistics for analytics and saves part of them. Initialize runs once:
 * it builds a zeroed table of deaths per mutant type, hooks counters to rifle shots, plant growth,
 * mutant deaths and every teleport and launcher found in the scene, and registers for saving. Send
 * builds an analytics payload from the counters, with key names suffixed in sandbox mode, and then
 * resets the shot, teleport, seedling and mutant counters. The day, seedling, teleport, dish and
 * launch figures are also written to and restored from the nested Save pack.
 */
using System;
using System.Collections.Generic;
using Configuration;
using Shelter.Farm;
using Shelter.Mutants;
using UnityEngine;

namespace Shelter
{
    public class ShelterEvent : AnalyticsEvent, IAnalyticsEvent, ISaveable
    {
        private static readonly string AnalyticsKey = "ShelterData";
        private static readonly string SandboxSuffix = "_sandbox";

        public bool SaveInDefaultSave => true;
        public int SavePriority => 666;

        public int DayCount => dayCount;
        public int GrownSeedlingsCount => grownSeedlingsCount;
        public int TeleportCount => teleportCount;
        public  int TeleportCountOnEndOfDay => teleportCountOnEndOfDay;
        public int DishCount => dishCount;
        public float DishScoreAverage => dishScoreAverage;
        public int LaunchCount => launchCount;

        /// <summary>
        /// Rebuilt on every Send and holds the most recent payload.
        /// </summary>
        private AnalyticsEventData eventData;
        private int totalShotCount;
        private int totalShotCountOnEndOfDay;
        /// <summary>
        /// Has one entry per MutantType, created at zero by GenerateLists, so OnMutantDie can
        /// increment without checking the key.
        /// </summary>
        private Dictionary<MutantType, int> diedMutants;
        private int dayCount;
        private int grownSeedlingsCount;
        private int teleportCount; 
        private int teleportCountOnEndOfDay;
        private int dishCount;
        private float dishScoreAverage;
        private int launchCount;
        private bool initialized;


        public void Initialize()
        {
            if (initialized)
            {
                return;
            }
            // The flag is set before subscribing, so a second call cannot add duplicate handlers.
            initialized = true;
            
            GenerateLists();
            ProcessEvents();
            
            Game.SaveLoadManager.RegisterToSave(this);
        }

        /// <summary>
        /// This overload ignores its argument.
        /// </summary>
        public void Initialize(object value)
        {
            Initialize();
        }

        /// <summary>
        /// Only unregisters from saving; the event subscriptions and the initialized flag are left
        /// unchanged.
        /// </summary>
        public void Deintialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
        }
        
        /// <summary>
        /// Declared with new, so a call through an AnalyticsEvent reference runs the base Send, not
        /// this one. Builds a fresh payload, which also clears the counters, before sending it.
        /// </summary>
        public new void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
        {
            GenerateAndClearEventData();
            
            SendEvent(eventData, analyticsEventType, callback);
        }

        private void ProcessEvents()
        {
            // Rifle.onShot is static, so shots from any rifle are counted.
            Rifle.onShot += (pos, soundDistance) => OnShot(pos, soundDistance);
            
            // Only the pots in the farm's list at this moment get a handler.
            for (int i = 0; i < Game.CurrentShelterGameService.Farm.PlantPots.Count; i++)
            {
                Game.CurrentShelterGameService.Farm.PlantPots[i].OnGrown += OnGrown;
            }

            Mutant.MutantDied += OnMutantDie;

            // Teleports and launchers are looked up once among the scene's objects; any created
            // later are not counted.
            var allTeleports = UnityEngine.Object.FindObjectsOfType<PlayerTeleport>();
            if (allTeleports != null)
            {
                foreach (var t in allTeleports)
                {
                    t.Teleporting += OnTeleport;
                }
            }

            var allLaunchers = UnityEngine.Object.FindObjectsOfType<ObjectsLauncherController>();

            if (allLaunchers != null)
            {
                foreach (var launcher in allLaunchers)
                {
                    launcher.OnLaunch += OnLunch;
                }
            }
        }

        /// <summary>
        /// Resets the counters sent on each Send. The day, dish, launch and end-of-day teleport
        /// values are kept.
        /// </summary>
        private void ClearData()
        {
            totalShotCount = 0;
            GenerateLists();
            grownSeedlingsCount = 0;
            teleportCount = 0;
        }

        private void GenerateLists()
        {
            // Replaces the dictionary with a new one in which every MutantType starts at zero.
            diedMutants = new Dictionary<MutantType,int>();
            foreach (MutantType ms in Enum.GetValues(typeof(MutantType)))
            {
                diedMutants.Add(ms,0);
            }
        }

        /// <summary>
        /// Every metric is added under a pair of key names, with the suffix appended in sandbox
        /// mode. Example: 7 shots in sandbox give the key pair player_shot_Count_sandbox and
        /// playerShotCount_sandbox with the value 7.
        /// </summary>
        private void GenerateAndClearEventData()
        {
            eventData = new AnalyticsEventData()
            {
                AnalyticsKey = AnalyticsKey,
                DeltaDNAKey = string.Empty,
                Data = new Dictionary<string[], object[]>()
            };

            var sandboxSuffix = GameManager.Me.GameState.HasFlag(GameState.Sandbox)
                ? SandboxSuffix
                : string.Empty;
            
            eventData.Data.Add(new []{$"player_shot_Count{sandboxSuffix}", $"playerShotCount{sandboxSuffix}"}, new object[] { totalShotCount });
            
            foreach (MutantType mt in Enum.GetValues(typeof(MutantType)))
            {
                eventData.Data.Add(new []{$"died_mutants{mt}{sandboxSuffix}", $"diedMutants{mt}{sandboxSuffix}"}, new object[]{diedMutants[mt]});
            }
            
            eventData.Data.Add(new []{$"teleports_Count{sandboxSuffix}", $"teleportsCount{sandboxSuffix}"}, new object[]{teleportCount});

            // Seedling and dish metrics are sent only outside sandbox mode, so the suffix on the
            // seedling keys is always empty in this branch.
            if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                eventData.Data.Add(new []{$"grown_Seedlings_Count{sandboxSuffix}", $"grownSeedlingsCount{sandboxSuffix}"}, new object[]{grownSeedlingsCount});
                
                eventData.Data.Add(new []{"scored_Dish_Count", "scoredDishCount"}, new object[]{dishCount});
                eventData.Data.Add(new []{"average_Dish_Score", "averageDishScore"}, new object[]{dishScoreAverage});
            }
            
            eventData.Data.Add(new []{"game_version", "gameVersion"}, new object[]{VersionCheck.Version});
            
            // Clearing comes after the payload is built, so each send reports the totals gathered
            // since the previous one.
            ClearData();
        }

        private void OnShot(Vector3 pos, float soundDistance)
        {
            totalShotCount++;
        }

        private void OnMutantDie(Mutant mutant)
        {
            // Indexing directly is safe because GenerateLists has already created an entry for
            // every MutantType.
            diedMutants[mutant.mutantType]++;
        }

        private void OnGrown()
        {
            grownSeedlingsCount++;
        }

        private void OnTeleport(Vector3 newPosition)
        {
            teleportCount++;
        }

        private void OnLunch()
        {
            launchCount++;
        }

        private void OnDishScoreAppear(List<CheckoutDishSummary> scores)
        {
            var sum = 0f;
            
            scores.ForEach(x => { sum += x.Stars; });

            dishCount = scores.Count;
            // Average stars over the summaries. Example: stars 3, 4 and 5 give a sum of 12 and a
            // count of 3, so the average is 4.
            dishScoreAverage = sum / dishCount;
        }

        /// <summary>
        /// Restores the persisted figures; shot and mutant counts are not part of the save.
        /// </summary>
        public void LoadSave(ShelterEvent.Save save)
        {
            dayCount = save.dayCount;
            grownSeedlingsCount = save.grownSeedlingsCount;
            teleportCount = save.teleportCount;
            teleportCountOnEndOfDay = save.teleportCountOnEndOfDay;
            dishCount = save.dishCount;
            dishScoreAverage = save.dishScoreAverage;
            launchCount = save.launchCount;
        }

        public ISavePack SaveYourself()
        {
            var save = new Save();
            save.SetData(this);
            return save;
        }

        public class Save : ISavePack
        {
            public int dayCount;
            public int grownSeedlingsCount;
            public int teleportCount;
            public int teleportCountOnEndOfDay;
            public int dishCount;
            public float dishScoreAverage;
            public int launchCount;
            
            /// <summary>
            /// Creates the day flow manager's ShelterEvent if none exists yet and then loads into
            /// that instance, so the values land on the object the day flow uses.
            /// </summary>
            public void AfterLoad()
            {
                if (Game.CurrentShelterGameService.ShelterDayFlowManager.shelterEvent == null)
                {
                    Game.CurrentShelterGameService.ShelterDayFlowManager.shelterEvent = Create<ShelterEvent>();
                }
                Game.CurrentShelterGameService.ShelterDayFlowManager.shelterEvent.LoadSave(this);
            }

            public void SetData(ShelterEvent shelterEvent)
            {
                dayCount = shelterEvent.dayCount;
                grownSeedlingsCount = shelterEvent.grownSeedlingsCount;
                teleportCount = shelterEvent.teleportCount;
                teleportCountOnEndOfDay = shelterEvent.teleportCountOnEndOfDay;
                dishCount = shelterEvent.dishCount;
                dishScoreAverage = shelterEvent.dishScoreAverage;
                launchCount = shelterEvent.launchCount;
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Reports no binary payload (false, with null data); the public fields carry the
            /// state.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = Int32.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
    }
}
