/*
 * Counts collected orders finished within timeInSeconds of their start, and can also require their
 * score summary to pass OrdersManager.CheckScore. The quest completes once ordersToEnd orders are
 * counted. OrderStarted adds a timer entry keyed by the order's GlobalId, OrderRerolled swaps the
 * old order's entry for a fresh one, and OnCollectOrder looks the entry up and judges it. A
 * coroutine started in Activate adds one second to every entry per tick, and Deactivate stops it.
 * The timer entries are saved and restored with the quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(fileName = "EndOrderInTime2PizzaQuest", menuName = "Pizza/Quests/EndOrderInTime2PizzaQuest")]
    public class EndOrderInTime2PizzaQuest : PizzaQuest
    {
        /// <summary>
        /// Elapsed whole seconds for one tracked order, identified by its GlobalId; it is
        /// serializable so it can be stored in the save.
        /// </summary>
        [Serializable]
        public class SecondsAndPizza
        {
            public int seconds;
            public int pizzaOrderGlobalId;
        }
        
        [SerializeField]
        private int ordersToEnd;

        [SerializeField]
        private int timeInSeconds;
        
        
        /// <summary>
        /// When false, any order collected in time counts. When true, the score fields below are
        /// all passed to OrdersManager.CheckScore, which decides.
        /// </summary>
        [SerializeField]
        private bool checkScore;
        
        [SerializeField]
        [ConditionalHide(true, nameof(checkScore), "!" + nameof(checkAllSourcesScore))]
        private bool checkWholePizzaScore;
            
        [SerializeField]
        [ConditionalHide(true, nameof(checkScore), "!" + nameof(checkWholePizzaScore))]
        private bool checkAllSourcesScore;
        
        [SerializeField]
        [ConditionalHide(true, nameof(checkScore), nameof(checkAllSourcesScore))]
        private bool checkAllSourcesScoreWithMinimalMatchInAnySource;
        
        [SerializeField]
        [ConditionalHide(nameof(checkAllSourcesScoreWithMinimalMatchInAnySource))]
        private int minimalMatchInAnySourceCount;
        
        [SerializeField]
        [ConditionalHide(nameof(checkAllSourcesScoreWithMinimalMatchInAnySource))]
        private List<OrderSummaryData.ScoreSourceType> mustHaveSources;
        
        [SerializeField]
        [ConditionalHide(true, nameof(checkScore), "!" + nameof(checkWholePizzaScore), "!" + nameof(checkAllSourcesScore))]
        private OrderSummaryData.ScoreSourceType scoreSource;

        [SerializeField]
        [ConditionalHide(nameof(checkScore))]
        private OrderSummaryData.ScoreType minimumScoreToMatch;

        
        /// <summary>
        /// Timer entries; an entry stays in the list after its order is collected.
        /// </summary>
        private List<SecondsAndPizza> secondsAndPizza = new List<SecondsAndPizza>();
        
        protected override object[] GetLocalizationParams()
        {
            // Arguments for the localized text, in this order: progress, target order count, time
            // limit, localized minimum score, minimal match count.
            return new object[]
            {
                value,
                ordersToEnd,
                timeInSeconds,
                OrderSummaryData.GetLocalizationForScore(minimumScoreToMatch),
                minimalMatchInAnySourceCount
            };
        }

        public override string GetDebug()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("value: ").Append(value).AppendLine();
            stringBuilder.Append("ordersToEnd: ").Append(ordersToEnd).AppendLine();
            stringBuilder.Append("timeInSeconds: ").Append(timeInSeconds).AppendLine();
            stringBuilder.Append("checkScore: ").Append(checkScore).AppendLine();
            stringBuilder.Append("checkWholePizzaScore: ").Append(checkWholePizzaScore).AppendLine();
            stringBuilder.Append("checkAllSourcesScore: ").Append(checkAllSourcesScore).AppendLine();
            stringBuilder.Append("checkAllSourcesScoreWithMinimalMatchInAnySource: ").Append(checkAllSourcesScoreWithMinimalMatchInAnySource).AppendLine();
            stringBuilder.Append("minimalMatchInAnySourceCount: ").Append(minimalMatchInAnySourceCount).AppendLine();
            stringBuilder.Append("scoreSource: ").Append(scoreSource).AppendLine();
            stringBuilder.Append("minimumScoreToMatch: ").Append(minimumScoreToMatch).AppendLine();
            stringBuilder.Append("mustHaveSources:");
            foreach (var scoreSourceType in mustHaveSources)
            {
                stringBuilder.Append(scoreSourceType).Append(", ");
            }
            stringBuilder.AppendLine();
            
            stringBuilder.Append("secondsAndPizza: ");

            foreach (var sp in secondsAndPizza)
            {
                stringBuilder.Append("s: ").Append(sp.seconds).Append(" id: ").Append(sp.pizzaOrderGlobalId).AppendLine();
            }
            return stringBuilder.ToString();
        }
        
        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted += OrdersManager_OrderStarted;
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled += OrdersManager_OrderRerolled;
            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder += OrdersManager_OrderEnded;
            
            // The coroutine runs on Game.Coroutines; the handle is kept so that Deactivate can
            // stop it.
            tickingCoroutine = Game.Coroutines.StartCoroutine(Tick());
            // Reset runs after the subscriptions and the timer start, and clears any entries
            // loaded earlier.
            if (reset)
            {
                value = 0;
                secondsAndPizza.Clear();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted -= OrdersManager_OrderStarted;
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled -= OrdersManager_OrderRerolled;
            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder -= OrdersManager_OrderEnded;
            Game.Coroutines.StopCoroutine(tickingCoroutine);
        }

        private Coroutine tickingCoroutine;
        /// <summary>
        /// The first pass runs as soon as the coroutine starts, then one pass follows per
        /// WaitForSeconds(1f) in scaled time. seconds therefore counts ticks, not exact time: an
        /// order started 0.4 s before a tick already reads 1 at that tick.
        /// </summary>
        IEnumerator Tick()
        {
            while (true)
            {
                for (int i = 0; i < secondsAndPizza.Count; i++)
                {
                    // Every entry advances, including the entries of orders already collected.
                    secondsAndPizza[i].seconds++;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void OrdersManager_OrderStarted(PizzaOrder order)
        {
            // New entries start at zero seconds.
            secondsAndPizza.Add(new SecondsAndPizza
            {
                pizzaOrderGlobalId = order.GlobalId,
            });
        }
        
        private void OrdersManager_OrderRerolled(PizzaOrder oldOrder, PizzaOrder newOrder)
        {
            // A rerolled order loses its accumulated time; the replacement starts from zero.
            secondsAndPizza.RemoveAll(o => o.pizzaOrderGlobalId == oldOrder.GlobalId);
            
            secondsAndPizza.Add(new SecondsAndPizza
            {
                pizzaOrderGlobalId = newOrder.GlobalId,
            });
        }

        private void OrdersManager_OrderEnded(PizzaOrder order, OrderSummaryData orderSummaryData, PizzaBase pizzaBase)
        {
            // Orders without an entry, such as ones started while the quest was inactive, are
            // never counted.
            var check = secondsAndPizza.FirstOrDefault(ss => ss.pizzaOrderGlobalId == order.GlobalId);

            // The limit is inclusive: with timeInSeconds 60, an entry reading 60 passes and one
            // reading 61 fails.
            if (check != null && check.seconds <= timeInSeconds)
            {
                if (!checkScore || OrdersManager.CheckScore(orderSummaryData, checkWholePizzaScore, checkAllSourcesScore, checkAllSourcesScoreWithMinimalMatchInAnySource, minimalMatchInAnySourceCount, scoreSource, minimumScoreToMatch, mustHaveSources))
                {
                    value++;

                    // Completion fires on reaching ordersToEnd; with ordersToEnd 3, that is the
                    // third qualifying collection.
                    if (value >= ordersToEnd)
                        Complete();
                }
            }
        }
        
        public override PizzaQuestSave Save()
        {
            return new EndOrderInTime2PizzaQuestSave(Id, value, secondsAndPizza);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);
            if (save is EndOrderInTime2PizzaQuestSave saveQuest)
            {
                // Saved entries replace the current list, so timers resume from their saved
                // counts.
                secondsAndPizza = saveQuest.seconds;
            }
        }
        
        /// <summary>
        /// Save record that adds the timer entries to the base quest save.
        /// </summary>
        public class EndOrderInTime2PizzaQuestSave : PizzaQuestSave
        {
            public List<SecondsAndPizza> seconds;

            public EndOrderInTime2PizzaQuestSave(){}

            public EndOrderInTime2PizzaQuestSave(int questId, float value, List<SecondsAndPizza> seconds) : base(questId, value)
            {
                this.seconds = seconds;
            }
        }
    }
}
