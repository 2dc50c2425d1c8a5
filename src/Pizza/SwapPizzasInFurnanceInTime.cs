/*
 * Completes when, within maxSwapTime after a pizza leaves the oven, numberToTakeOut distinct baked
 * pizzas come out and numberToPutIn distinct other pizzas go in. Each removal reported by the oven
 * flow manager opens a new checker with its own countdown, and every addition or removal is then
 * passed to all live checkers, so overlapping windows are tracked side by side. A checker that
 * meets both targets raises OnCompleted, wired to the quest's Complete; one whose time runs out
 * removes itself from the list and drops its handlers. Save stores each checker's remaining counts
 * and time, and Load rebuilds checkers from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(
        fileName = "SwapPizzasInFurnanceInTime",
        menuName = "Pizza/Quests/SwapPizzasInFurnanceInTime")]
    public class SwapPizzasInFurnanceInTime : PizzaQuest
    {
        [SerializeField] private int numberToTakeOut;
        [SerializeField] private int numberToPutIn;
        [SerializeField] private float maxSwapTime;

        /// <summary>
        /// Live checkers, one for each removal whose window is still open.
        /// </summary>
        private List<SwapPizzasInFurnanceInTimeChecker> questCheckers = new List<SwapPizzasInFurnanceInTimeChecker>();

        protected override object[] GetLocalizationParams()
        {
            return new object[] { numberToTakeOut, numberToPutIn, maxSwapTime };
        }

        public override string GetDebug()
        {
            string debugString = "";
            questCheckers.ForEach((checker) =>
            {
                debugString +=
                    checker.GetDebug() + "\n";
            });

            return debugString;
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            // Only one oven stand is looked up; without it or its flow manager no oven events
            // reach the quest.
            var machine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>();
            PizzaOvenFlowManager pizzaOvenFlowManager = machine?.PizzaOvenFlowManager;
            
            if (pizzaOvenFlowManager != null)
            {
                pizzaOvenFlowManager.PizzaAddedToFurnance += OnPizzaAddedToFurnance;
                pizzaOvenFlowManager.PizzaRemovedFromFurnance += OnPizzaTakenOutOfFurnance;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Killing each checker stops its countdown and clears its handlers before the list is
            // replaced, so none can call Complete afterwards.
            questCheckers.ForEach((checker) =>
            {
                checker.Kill();
            });
            questCheckers = new List<SwapPizzasInFurnanceInTimeChecker>();

            var machine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>();
            PizzaOvenFlowManager pizzaOvenFlowManager = machine?.PizzaOvenFlowManager;
            if (pizzaOvenFlowManager != null)
            {
                pizzaOvenFlowManager.PizzaAddedToFurnance -= OnPizzaAddedToFurnance;
                pizzaOvenFlowManager.PizzaRemovedFromFurnance -= OnPizzaTakenOutOfFurnance;
            }
        }

        private void OnPizzaAddedToFurnance(PizzaBase pizza)
        {
            questCheckers.ForEach((checker) =>
            {
                checker.PizzaPutIn(pizza);
            });
        }

        private void OnPizzaTakenOutOfFurnance(PizzaBase pizza)
        {
            SwapPizzasInFurnanceInTimeChecker newChecker = SwapPizzasInFurnanceInTimeChecker.CreateNewChecker(numberToTakeOut,numberToPutIn, maxSwapTime);
            // The checker joins the list before the loop below, so the removal that opens the
            // window also counts toward it when the pizza is baked.
            InitCounter(newChecker);

            questCheckers.ForEach((checker) =>
            {
                checker.PizzaTakenOut(pizza);
            });
        }
        
        private void InitCounter(SwapPizzasInFurnanceInTimeChecker newChecker)
        {
            newChecker.OnCompleted += Complete;
            // On timeout the checker leaves the list; its countdown then kills it.
            newChecker.OnFail += () =>
            {
                questCheckers.Remove(newChecker);
            };
            questCheckers.Add(newChecker);
        }

        #region SaveLoad

        public override PizzaQuestSave Save()
        {
            return new SwapPizzasInFurnanceInTimeSave().Set(questCheckers);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            if (save is SwapPizzasInFurnanceInTimeSave s)
            {
                // Pizza ID lists are not saved, so reloaded checkers start with empty ones and
                // their countdown resumes from the saved remaining time.
                foreach (var checkerData in s.savedCounters)
                {
                    SwapPizzasInFurnanceInTimeChecker newChecker =
                        SwapPizzasInFurnanceInTimeChecker.CreateNewChecker(checkerData.TakeOut, checkerData.PutIn,
                            checkerData.RemainingTime);
                    InitCounter(newChecker);
                }
            }
        }

        #endregion
    }

    [Serializable]
    public class SwapPizzasInFurnanceInTimeChecker
    {
        /// <summary>
        /// Seconds left in this window, lowered each frame by Time.deltaTime.
        /// </summary>
        private float currentRemainingTime;

        /// <summary>
        /// IDs this checker has counted; a pizza in either list is ignored by both counting
        /// methods, so a pizza taken out cannot count again when put back.
        /// </summary>
        private List<int> takenOutPizzasGlobalID = new List<int>();
        private List<int> putInPizzasGlobalID = new List<int>();

        private Coroutine checkerCoroutine;

        public event Action OnCompleted;
        public event Action OnFail;

        /// <summary>
        /// Numbers still needed; success requires both to be at or below 0.
        /// </summary>
        private int takeOutCounter;
        private int putInCounter;

        public static SwapPizzasInFurnanceInTimeChecker CreateNewChecker(int numberTotakeOut, int numberToPutIn, float maxTime)
        {
            SwapPizzasInFurnanceInTimeChecker newChecker = new SwapPizzasInFurnanceInTimeChecker();
            // The countdown starts before the counters are set; it runs only to its first yield
            // here and does not read them.
            newChecker.Init(maxTime);
            newChecker.takeOutCounter = numberTotakeOut;
            newChecker.putInCounter = numberToPutIn;
            return newChecker;
        }

        public SwapPizzasInFurnanceInTimeCheckerDataSave CreateSaveData()
        {
            return new SwapPizzasInFurnanceInTimeCheckerDataSave(takeOutCounter, putInCounter, currentRemainingTime);
        }

        private void Init(float time)
        {
            checkerCoroutine = Game.Coroutines.StartCoroutine(CountDown(time));
        }

        private IEnumerator CountDown(float maxTime)
        {
            currentRemainingTime = maxTime;
            // Example: maxTime 10 at 60 frames per second lasts about 600 frames before OnFail
            // fires.
            while (currentRemainingTime > 0)
            {
                yield return null;
                currentRemainingTime -= Time.deltaTime;
            }

            // OnFail fires before Kill clears it, so the quest can drop this checker from its list
            // first.
            OnFail?.Invoke();
            Kill();
        }

        public void Kill()
        {
            StopCoroutine();
            OnCompleted = null;
            OnFail = null;
        }

        private void StopCoroutine()
        {
            if (checkerCoroutine != null)
            {
                Game.Coroutines.StopCoroutine(checkerCoroutine);
            }
        }

        private void CheckSuccess()
        {
            // Targets configured as 0 complete on the first event passed in.
            if (takeOutCounter <= 0 && putInCounter <= 0)
            {
                // Stopping the countdown first keeps a completed checker from also failing later.
                StopCoroutine();
                OnCompleted?.Invoke();
            }
        }

        public void PizzaPutIn(PizzaBase pizza)
        {
            if (putInCounter > 0)
            {
                if (!takenOutPizzasGlobalID.Contains(pizza.GlobalId) &&
                    !putInPizzasGlobalID.Contains(pizza.GlobalId))
                {
                    putInPizzasGlobalID.Add(pizza.GlobalId);
                    putInCounter--;
                }
            }

            CheckSuccess();
        }

        public void PizzaTakenOut(PizzaBase pizza)
        {
            // Raw pizzas never count here, though their removal still opens a new checker in the
            // quest.
            if (pizza.PizzaHeatTakerComponent.IsRaw == false)
            {
                if (takeOutCounter > 0)
                {
                    if (!takenOutPizzasGlobalID.Contains(pizza.GlobalId) &&
                        !putInPizzasGlobalID.Contains(pizza.GlobalId))
                    {
                        takenOutPizzasGlobalID.Add(pizza.GlobalId);
                        takeOutCounter--;
                    }
                }
            }

            CheckSuccess();
        }

        public string GetDebug()
        {
            return "Time remaining: "+currentRemainingTime +" | To take out: "+takeOutCounter +" | To put in: "+putInCounter;
        }
    }

    [Serializable]
    public class SwapPizzasInFurnanceInTimeCheckerDataSave
    {
        public int TakeOut;
        public int PutIn;

        public float RemainingTime;

        public SwapPizzasInFurnanceInTimeCheckerDataSave(int take, int put, float time)
        {
            TakeOut = take;
            PutIn = put;
            RemainingTime = time;
        }
    }

    [Serializable]
    public class SwapPizzasInFurnanceInTimeSave : PizzaQuestSave
    {
        public List<SwapPizzasInFurnanceInTimeCheckerDataSave> savedCounters =
            new List<SwapPizzasInFurnanceInTimeCheckerDataSave>();

        /// <summary>
        /// Replaces any earlier entries with one snapshot per checker and returns itself so Save
        /// can build it in one expression.
        /// </summary>
        public PizzaQuestSave Set(List<SwapPizzasInFurnanceInTimeChecker> checkers)
        {
            savedCounters = new List<SwapPizzasInFurnanceInTimeCheckerDataSave>();
            foreach (var checker in checkers)
            {
                savedCounters.Add(checker.CreateSaveData());
            }

            return this;
        }
    }
}
