/*
 * Completes the quest when the oven stays busy for wantedTime seconds without a burned pizza. Oven
 * add and remove events feed OnPizzaChangeInOven, which starts a countdown coroutine on
 * Game.Coroutines when a pizza is in and none is burned, and stops it when a pizza burns.
 * RemainingTime holds float.MinValue when no countdown has started or one was stopped. Save and
 * Load carry that value, so a saved countdown restarts from where it left off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pizza
{
    [CreateAssetMenu(fileName = "KeepFurnanceBusyQuest", menuName = "Pizza/Quests/KeepFurnanceBusyQuest")]
    public class KeepFurnanceBusyQuest : PizzaQuest
    {
        [SerializeField] private float wantedTime;

        public float RemainingTime { get; private set; }

        /// <summary>
        /// The coroutine handle is the only running flag, so every path that ends the countdown
        /// must null TimeCoroutine.
        /// </summary>
        private bool IsRunning { get => TimeCoroutine != null; }

        private Coroutine TimeCoroutine = null;

        protected override object[] GetLocalizationParams()
        {
            return new object[] { value, wantedTime };
        }

        public override string GetDebug()
        {
            var output = "";

            output += "Currently running: " + IsRunning.ToString() + "\n";

            if (IsRunning)
            {
                output += "Time left to completion: " + RemainingTime;
            }

            return output;
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);
            var pizzaOvenManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (pizzaOvenManager != null)
            {
                pizzaOvenManager.PizzaAddedToFurnance += OnPizzaChangeInOven;
                pizzaOvenManager.PizzaRemovedFromFurnance += OnPizzaChangeInOven;
            }

            // A countdown resumed by Load keeps its remaining time.
            if (!IsRunning)
                ResetTimer();
            // Evaluated once with no pizza argument, so a pizza already in the oven at activation
            // starts the countdown without waiting for an event.
            OnPizzaChangeInOven(null);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Stopping also resets RemainingTime to float.MinValue, so a later Save records no
            // countdown.
            StopCounter();
            var pizzaOvenManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (pizzaOvenManager != null)
            {
                pizzaOvenManager.PizzaAddedToFurnance -= OnPizzaChangeInOven;
                pizzaOvenManager.PizzaRemovedFromFurnance -= OnPizzaChangeInOven;
            }
        }

        private void OnPizzaChangeInOven(PizzaBase pizza)
        {
            var pizzaOvenManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;

            if (pizzaOvenManager != null)
            {
                // While running, emptying the oven does not stop the countdown; only a burned
                // pizza does. When idle, a pizza must be present and none burned for the countdown
                // to start.
                if (!IsRunning)
                {
                    if (pizzaOvenManager.AnyPizzaInOven && !pizzaOvenManager.AnyPizzaInOvenIsBurned)
                    {
                        StartCounter(wantedTime);
                    }
                    return;
                }
                else
                {
                    if (pizzaOvenManager.AnyPizzaInOvenIsBurned)
                    {
                        StopCounter();
                    }
                    return;
                }
            }
        }

        private void ResetTimer()
        {
            // float.MinValue marks no countdown; Load compares against it to decide whether to
            // restart.
            RemainingTime = float.MinValue;
        }

        private void StartCounter(float time)
        {
            // Stopping any previous coroutine first keeps at most one countdown alive.
            StopCounter();
            TimeCoroutine = Game.Coroutines.StartCoroutine(CountDown(time));
        }

        private void StopCounter()
        {
            if (IsRunning)
            {
                Game.Coroutines.StopCoroutine(TimeCoroutine);
                TimeCoroutine = null;
            }
            ResetTimer();
        }

        private IEnumerator CountDown(float maxTime)
        {
            RemainingTime = maxTime;
            // Counts down one frame at a time by Time.deltaTime; for example, 30 seconds at 60
            // frames per second takes about 1800 frames.
            while (RemainingTime > 0)
            {
                yield return null;
                RemainingTime -= Time.deltaTime;
            }

            var success = false;
            var pizzaOvenManager = Game.KitchenServices.ObjectContainer.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;

            if (pizzaOvenManager != null)
            {
                // Completion requires the oven manager to exist and report no burned pizza when
                // time runs out; otherwise StopCounter resets the timer.
                if (!pizzaOvenManager.AnyPizzaInOvenIsBurned)
                {
                    success = true;
                    Complete();
                }
            }

            if (success)
            {
                // On success the handle is cleared directly, and RemainingTime is left at its
                // final non-positive value.
                TimeCoroutine = null;
                yield break;
            }
            StopCounter();
        }

        public override PizzaQuestSave Save()
        {
            return new KeepFurnanceBusyQuestSave().Set(this);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            KeepFurnanceBusyQuestSave keepFurnanceBusyQuestSave;
            if ((keepFurnanceBusyQuestSave = save as KeepFurnanceBusyQuestSave) != null)
            {
                // A saved float.MinValue means no countdown was running, so none is started.
                if (keepFurnanceBusyQuestSave.RemainingTime != float.MinValue)
                    StartCounter(keepFurnanceBusyQuestSave.RemainingTime);
            }
        }

        [Serializable]
        public class KeepFurnanceBusyQuestSave : PizzaQuestSave
        {
            public float RemainingTime = float.MinValue;

            public PizzaQuestSave Set(KeepFurnanceBusyQuest keepFurnanceBusyQuest)
            {
                questId = keepFurnanceBusyQuest.Id;
                value = keepFurnanceBusyQuest.value;
                RemainingTime = keepFurnanceBusyQuest.RemainingTime;
                return this;
            }
        }
    }
}
