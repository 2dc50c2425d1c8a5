/*
 * Shows how long a pizza order has been running, counting upward. SetData stores the order and
 * draws at once. While the component is enabled, a coroutine re-reads the order's elapsed seconds
 * every real-time second, so the count keeps running when Time.timeScale is zero; OnDisable stops
 * it. Formatting is shared with TimeCounterUI.GetTimeText.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pizza.GUI
{
    [AddComponentMenu("UI Time Counter Ascend")]
    public class TimeCounterAscendentUI : UIBehaviour
    {
        [SerializeField] private TextMeshProUGUI timeValueLabel;
        [SerializeField] private TimeTextFormat timeFormat = null;
        [SerializeField] private TimeTextFormat suffixFormat = null;
        [SerializeField] private bool boldValue = false;

        private PizzaOrder pizzaOrder;
        private System.TimeSpan currentTime;
        private Coroutine updateRoutineHandler = null;

        public System.TimeSpan CurrentTime => currentTime;

        public void SetData(PizzaOrder pizzaOrder)
        {
            this.pizzaOrder = pizzaOrder;
            
            UpdateTime();
        }

        protected override void OnEnable()
        {
            UpdateTime();
            
            updateRoutineHandler = StartCoroutine(UpdateRoutine());
        }

        protected override void OnDisable()
        {
            if(updateRoutineHandler != null)
            {
                StopCoroutine(updateRoutineHandler);
                updateRoutineHandler = null;
            }
        }

        private void UpdateTime()
        {
            // Before SetData there is no order, so nothing is drawn.
            if (pizzaOrder == null)
                return;
            
            currentTime = System.TimeSpan.FromSeconds(pizzaOrder.TimeFromStartInSeconds);

            // A negative elapsed value leaves the label showing its previous text.
            if (currentTime.TotalSeconds >= 0)
            {
                UpdateElement();
            }
        }

        private string GetTimeText()
        {
            return TimeCounterUI.GetTimeText(currentTime.Days, currentTime.Hours, currentTime.Minutes, currentTime.Seconds, timeFormat: timeFormat, suffixFormat: suffixFormat, boldValue: boldValue);
        }

        /// <summary>
        /// Virtual, so subclasses can replace how the text is shown.
        /// </summary>
        protected virtual void UpdateElement()
        {
            timeValueLabel.text = GetTimeText();
        }

        IEnumerator UpdateRoutine()
        {
            while (true)
            {
                UpdateTime();
                yield return new WaitForSecondsRealtime(1);
            }
        }
    }
}
