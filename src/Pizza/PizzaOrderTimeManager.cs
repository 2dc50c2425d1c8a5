/*
 * Keeps the registered orders and, outside sandbox mode, adds one second to each order's
 * TimeFromStartInSeconds for every whole second of simulated time, with frame time scaled by
 * simTickTimeMod. In sandbox mode orders are zeroed on registration and never advance.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaOrderTimeManager : TemporalSingleton<PizzaOrderTimeManager>
    {
        #region Private variables
        private List<PizzaOrder> orders = new List<PizzaOrder>();
        /// <summary>
        /// Seconds left until the next tick; it may go negative to carry over time that was
        /// overshot.
        /// </summary>
        private float timeToUpdateTime = 0;
        #endregion

        #region Public functions
        public void RegisterPizzaOrder(PizzaOrder pizzaOrder)
        {
            if (GameManager.Me.IsSandboxMode)
            {
                pizzaOrder.TimeFromStartInSeconds = 0;
            }
            this.orders.Add(pizzaOrder);
        }
        #endregion

        #region MonoBehaviour callbacks
        private void Update()
        {
            if (GameManager.Me.IsSandboxMode)
            {
                return;
            }

            // A value of exactly 0 enters the loop check but ticks nothing. A value of -2.3 gives
            // three ticks and leaves 0.7.
            if (this.timeToUpdateTime <= 0)
            {
                while (this.timeToUpdateTime < 0)
                {
                    this.orders.ForEach(x => x.TimeFromStartInSeconds += 1);
                    this.timeToUpdateTime += 1;
                }
            }
            this.timeToUpdateTime -= Time.deltaTime * Game.KitchenServices.Stands.simTickTimeMod;
        }
        #endregion
    }
}
