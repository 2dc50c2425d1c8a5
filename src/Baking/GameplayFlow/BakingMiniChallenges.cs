/*
 * Owns the day's list of active mini challenges. When a day starts, it stops the previous
 * activation coroutine, deinitializes and clears the old challenges, and draws new ones from the
 * configured definitions. It then logs them and starts a coroutine that passes the day time to
 * each challenge every frame, so each activates once its appear time arrives. Challenges report
 * completion through NotifyMiniChallengeCompleted, which removes them and raises
 * MiniChallengeCompleted. A nested save pack reads the active list from the service's instance and
 * writes it back on load.
 */
using Initialization;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking.GameplayFlow
{
    public class BakingMiniChallenges : IInitializable
    {
        public event Action<BakingMiniChallenge> MiniChallengeCompleted;

        /// <summary>
        /// The save pack reaches the list through the baking service rather than holding a
        /// reference. BeforeSave copies the service's list reference into the pack, and AfterLoad
        /// hands the loaded list back through ApplySaveData.
        /// </summary>
        private class BakingMiniChallengesSaveData : ISavePack
        {
            public List<BakingMiniChallenge> activeMiniChallenges = new List<BakingMiniChallenge>();

            public virtual void AfterLoad()
            {
                Game.Services.GetService<BakingService>().MiniChallenges?.ApplySaveData(this);
            }

            public virtual void BeforeSave()
            {
                activeMiniChallenges = Game.Services.GetService<BakingService>().MiniChallenges.activeMiniChallenges;
            }

            public virtual bool BinaryData(out int id, out byte[] data)
            {
                // The pack reports false, with int.MinValue as its ID and null data.
                id = int.MinValue;
                data = null;
                return false;
            }

            public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
            {

            }
        }
        
        public bool Initialized { get; private set; }
        public IReadOnlyList<BakingMiniChallenge> ActiveMiniChallenges => activeMiniChallenges;
        private IEnumerator ActivateMiniChallengesCoroutineHandler { get; set; }

        private List<BakingMiniChallenge> activeMiniChallenges = new List<BakingMiniChallenge>();

        /// <summary>
        /// The DayStarted subscription drives all challenge creation, so this must run before a day
        /// starts; the callback fires at once.
        /// </summary>
        public void Initialize(Action initialized)
        {
            Game.CurrentGameService.DayFlow.DayStarted += HandleOnNextDay;
            Initialized = true;
            initialized?.Invoke(); 
        }

        public void Deinitialize()
        {
            Game.CurrentGameService.DayFlow.DayStarted -= HandleOnNextDay;
            if (ActivateMiniChallengesCoroutineHandler != null)
            {
                Game.Coroutines.StopCoroutine(ActivateMiniChallengesCoroutineHandler);
            }
            Initialized = false;
        }

        /// <summary>
        /// Challenges not in the active list are ignored, so a second report for the same challenge
        /// raises nothing.
        /// </summary>
        public void NotifyMiniChallengeCompleted(BakingMiniChallenge bakingMiniChallenge)
        {
            if(!activeMiniChallenges.Contains(bakingMiniChallenge))
            {
                return;
            }

            Debug.Log("Mini challenge completed!");
            activeMiniChallenges.Remove(bakingMiniChallenge);

            MiniChallengeCompleted?.Invoke(bakingMiniChallenge);
        }

        private void HandleOnNextDay()
        {
            // Stopping the previous coroutine first keeps a single loop activating challenges.
            if(ActivateMiniChallengesCoroutineHandler != null)
            {
                Game.Coroutines.StopCoroutine(ActivateMiniChallengesCoroutineHandler);
                ActivateMiniChallengesCoroutineHandler = null;
            }
            
            CleanupActiveMiniChallenges();
            CreateMiniChallenges();
            LogActiveMiniChallenges();
            
            ActivateMiniChallengesCoroutineHandler = ActivateMiniChallengesCoroutine();
            Game.Coroutines.StartCoroutine(ActivateMiniChallengesCoroutineHandler);
        }

        private void CleanupActiveMiniChallenges()
        {
            foreach (var activeMiniChallenge in activeMiniChallenges)
            {
                activeMiniChallenge.Deinitialize();
            }

            activeMiniChallenges.Clear();
        }

        private void CreateMiniChallenges()
        {
            // Copies and shuffles the configured definitions so picks can be removed without
            // touching the configuration.
            List<BakingMiniChallengeDefinition> challengeDefinitions = new List<BakingMiniChallengeDefinition>(Game.Configurations.Baking.MiniChallenges.Definitions);
            challengeDefinitions.Shuffle();

            foreach (var appearData in Game.Configurations.Baking.MiniChallenges.AppearDataCollection)
            {
                float randomValue = UnityEngine.Random.Range(0f, 1f);
                // The probability is indexed by how many challenges were already added today. An
                // entry whose array is [0.9, 0.4, 0.1] uses 0.9 if none were added yet, and 0.4
                // after one was added.
                float appearProbability = appearData.AppearProbabilityByChallengeCount[activeMiniChallenges.Count];

                if (randomValue <= appearProbability)
                {
                    var randomChallengeDefinition = challengeDefinitions.RandomElement();
                    // Removing the picked definition keeps one day from holding two challenges
                    // built from the same definition.
                    challengeDefinitions.Remove(randomChallengeDefinition);

                    var miniChallengeInstance = randomChallengeDefinition.CreateMiniChallengeInstance();
                    miniChallengeInstance.ActiveTime = appearData.AppearTime;

                    activeMiniChallenges.Add(miniChallengeInstance);
                }
            }
        }

        private void LogActiveMiniChallenges()
        {
            string logMessage = $"Number of mini challenges: {ActiveMiniChallenges.Count}\nChallenges:\n";

            foreach (var challenge in ActiveMiniChallenges)
            {
                logMessage += $"Mini challenge description:\n\t{challenge.GetDebugDescription()}";
            }

            Debug.Log(logMessage);
        }

        private void HandleOnBeforeSave(ISaveInterface saveInterface, bool isDefaultSave)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Baking) && !isDefaultSave)
            {
                saveInterface.AddSaveable(new BakingMiniChallengesSaveData());
            }
        }

        private void ApplySaveData(BakingMiniChallengesSaveData saveData)
        {
            // Replaces the list reference without initializing or deinitializing the loaded
            // challenges.
            activeMiniChallenges = saveData.activeMiniChallenges;
        }

        private IEnumerator ActivateMiniChallengesCoroutine()
        {
            while (true)
            {
                // Runs every frame until stopped by the next day or by Deinitialize; challenges
                // that are already activated ignore further calls.
                float totalSeconds = (float)Game.CurrentBakingGameService.BakingTime.CurrentDaySpan.TotalSeconds;
                activeMiniChallenges.ForEach(element => element.TryActivateChallenge(totalSeconds));

                yield return null;
            }
        }
    }
}
