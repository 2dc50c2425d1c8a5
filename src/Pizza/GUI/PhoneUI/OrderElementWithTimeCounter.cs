/*
 * Extends the reward row with a counting-up timer bound to the order, and hides the timer in
 * sandbox mode.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order With Time Counter")]
    public class OrderElementWithTimeCounter : OrderElementWithReward
    {
        [SerializeField]
        private TimeCounterAscendentUI timeCounter;

        public void SetData(PizzaOrder order)
        {
            base.SetData(order);

            if (order != null)
            {
                // Sandbox mode hides the timer and skips binding it; base.SetData has already
                // handled the reward part.
                if (GameManager.Me.IsSandboxMode && timeCounter.IsNotNull())
                {
                    timeCounter.gameObject.SetActive(false);
                    return;
                }

                timeCounter.SetData(order);
            }
        }
    }
}
