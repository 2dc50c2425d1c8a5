/*
 * Completes when ordersToEnd finished entries, taken as the ones with the fewest elapsed seconds,
 * lie within timeInSeconds of each other. Each entry's timer starts when an order starts, or, with
 * startTimeAtPizzaMade, when a pizza is taken out of the oven. The entry is keyed by the order's
 * or the pizza's GlobalId to match. A coroutine adds a second to each unfinished entry per tick,
 * and OnCollectOrder marks the matching entry ended and reruns the check. Entries are saved and
 * restored with the quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(fileName = "EndOrderInTimePizzaQuest", menuName = "Pizza/Quests/EndOrderInTimePizzaQuest")]
    public class EndOrderInTimePizzaQuest : PizzaQuest
    {
        /// <summary>
        /// ended freezes the timer and makes the entry eligible for the completion check.
        /// </summary>
        [Serializable]
        public class SecondsAndPizza
        {
            public int seconds;
            public int pizzaOrderGlobalId;
            public bool ended;
        }
        
        [SerializeField]
        private int ordersToEnd;

        [SerializeField]
        private int timeInSeconds;

        /// <summary>
        /// Chooses both when timing starts and which GlobalId keys the entries: the pizza's when
        /// true, the order's when false.
        /// </summary>
        [SerializeField]
        private bool startTimeAtPizzaMade;
        
        private List<SecondsAndPizza> secondsAndPizza = new List<SecondsAndPizza>();

        protected override object[] GetLocalizationParams()
        {
            return new object[]
            {
                value,
                ordersToEnd,
                timeInSeconds
            };
        }

        public override string GetDebug()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("value: ").Append(value).AppendLine();
            stringBuilder.Append("ordersToEnd: ").Append(ordersToEnd).AppendLine();
            stringBuilder.Append("timeInSeconds: ").Append(timeInSeconds).AppendLine();
            stringBuilder.Append("startTimeAtPizzaMade: ").Append(startTimeAtPizzaMade).AppendLine();
            stringBuilder.Append("secondsAndPizza: ");

            foreach (var sp in secondsAndPizza)
            {
                stringBuilder.Append("s: ").Append(sp.seconds).Append(" id: ").Append(sp.pizzaOrderGlobalId).Append(" ended: ").Append(sp.ended).AppendLine();
            }
            return stringBuilder.ToString();
        }
        
        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            Game.Services.GetService<PizzaService>().OrdersManager.OrderStarted += OrdersManager_OrderStarted;
            // The oven hookup is optional. Without the oven stand or its flow manager, no
            // pizza-made entries are created, so with startTimeAtPizzaMade the quest cannot
            // progress.
            PizzaOvenFlowManager pizzaOvenFlowManagerInGame =
                Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (pizzaOvenFlowManagerInGame != null)
            {
                pizzaOvenFlowManagerInGame.PizzaRemovedFromFurnance += OnPizzaMade;
            }
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled += OrdersManager_OrderRerolled;
            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder += OrdersManager_OrderEnded;
            
            // The handle is kept so that Deactivate can stop the coroutine.
            tickingCoroutine = Game.Coroutines.StartCoroutine(Tick());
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
            PizzaOvenFlowManager pizzaOvenFlowManagerInGame =
                Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (pizzaOvenFlowManagerInGame != null)
            {
                pizzaOvenFlowManagerInGame.PizzaRemovedFromFurnance -= OnPizzaMade;
            }
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled -= OrdersManager_OrderRerolled;
            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder -= OrdersManager_OrderEnded;
            Game.Coroutines.StopCoroutine(tickingCoroutine);
        }

        private Coroutine tickingCoroutine;
        IEnumerator Tick()
        {
            while (true)
            {
                for (int i = 0; i < secondsAndPizza.Count; i++)
                {
                    // Ended entries keep their final time.
                    if (!secondsAndPizza[i].ended)
                    {
                        secondsAndPizza[i].seconds++;
                    }
                }

                OrdersManager om = Game.Services.GetService<PizzaService>().OrdersManager;
                if (!startTimeAtPizzaMade)
                {
                    // In order mode, unfinished entries are dropped when
                    // OrdersManager.IsOrderActive reports their order inactive; ended entries stay
                    // for the ranking. In pizza mode nothing is pruned.
                    secondsAndPizza.RemoveAll(s => !s.ended && !om.IsOrderActive(s.pizzaOrderGlobalId));
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void OrdersManager_OrderStarted(PizzaOrder order)
        {
            if (!startTimeAtPizzaMade)
            {
                secondsAndPizza.Add(new SecondsAndPizza
                {
                    pizzaOrderGlobalId = order.GlobalId,
                });
            }
        }
        
        private void OnPizzaMade(PizzaBase pizzaBase)
        {
            if (startTimeAtPizzaMade)
            {
                // Keyed by the pizza's GlobalId, which OrdersManager_OrderEnded matches against
                // the collected pizza.
                secondsAndPizza.Add(new SecondsAndPizza
                {
                    pizzaOrderGlobalId = pizzaBase.GlobalId
                });
            }
        }
        
        private void OrdersManager_OrderRerolled(PizzaOrder oldOrder, PizzaOrder newOrder)
        {
            // Removal happens in both modes; only order mode adds a fresh entry for the new order,
            // starting from zero.
            secondsAndPizza.RemoveAll(o => o.pizzaOrderGlobalId == oldOrder.GlobalId);
            if (!startTimeAtPizzaMade)
            {
                secondsAndPizza.Add(new SecondsAndPizza
                {
                    pizzaOrderGlobalId = newOrder.GlobalId,
                });
            }
        }

        private void OrdersManager_OrderEnded(PizzaOrder order, OrderSummaryData _, PizzaBase pizzaBase)
        {
            // The lookup key follows the mode. A collection with no matching entry marks nothing
            // but still runs the check below.
            var check = secondsAndPizza.FirstOrDefault(ss => ss.pizzaOrderGlobalId == (startTimeAtPizzaMade?pizzaBase.GlobalId:order.GlobalId));

            if (check != null)
            {
                check.ended = true;
            }

            // Ended entries, sorted fastest first.
            var endedSelection = secondsAndPizza.Where(o => o.ended).OrderBy(o => o.seconds);
            
            if (endedSelection.Count() >= ordersToEnd)
            {
                var fastestOrders = endedSelection.Take(ordersToEnd);

                var min = fastestOrders.Min(o => o.seconds);

                var max = fastestOrders.Max(o => o.seconds);

                // Compares the spread of the fastest entries, not each time against a limit, and
                // the comparison is strict. Example: ordersToEnd 3, timeInSeconds 20, ended
                // seconds 30, 12, 25, 50 sort to 12, 25, 30, 50. The fastest three span 30 - 12 =
                // 18 < 20, so the quest completes; at timeInSeconds 18 it does not.
                if (max - min < timeInSeconds)
                {
                    Complete();
                }
            }
        }
        
        public override PizzaQuestSave Save()
        {
            return new EndOrderInTimePizzaQuestSave(Id, value, secondsAndPizza);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);
            if (save is EndOrderInTimePizzaQuestSave saveQuest)
            {
                // Saved entries, with their ended flags, replace the current list.
                secondsAndPizza = saveQuest.seconds;
            }
        }
        
        /// <summary>
        /// Save record that adds the timer entries to the base quest save.
        /// </summary>
        public class EndOrderInTimePizzaQuestSave : PizzaQuestSave
        {
            public List<SecondsAndPizza> seconds;

            public EndOrderInTimePizzaQuestSave(){}

            public EndOrderInTimePizzaQuestSave(int questId, float value, List<SecondsAndPizza> seconds) : base(questId, value)
            {
                this.seconds = seconds;
            }
        }
    }
}
