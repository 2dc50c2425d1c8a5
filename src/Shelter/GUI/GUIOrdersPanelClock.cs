/*
 * Displays the days left on one faction order and follows that order through its events. Set moves
 * the subscriptions from any previous order to the new one and draws the count. OnDisable drops
 * the subscriptions and OnEnable calls Set again to restore them. When the order leaves the Active
 * state, the clock releases it, hides itself and raises StateChanged, which it also raises on
 * every day change.
 */
using System;
using Shelter.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIOrdersPanelClock : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private Sprite greenBackground;
        [SerializeField] private Sprite redBackground;

        [SerializeField] private TMP_Text duration;
        

        public event Action<GUIOrdersPanelClock> StateChanged;

        public FactionOrder FactionOrder { get; private set; }
        
        private void OnDisable()
        {
            if (FactionOrder == null)
            {
                return;
            }
            FactionOrder.DaysActiveChanged -= OnDaysChanged;
            FactionOrder.StateChanged -= OnStateChanged;
        }

        private void OnEnable()
        {
            if (FactionOrder == null)
            {
                return;
            }
            Set(FactionOrder);
        }

        /// <summary>
        /// Unsubscribing first keeps handlers from being attached twice, for example when OnEnable
        /// calls Set again with the same order.
        /// </summary>
        public void Set(FactionOrder order)
        {
            if (FactionOrder != null)
            {
                FactionOrder.DaysActiveChanged -= OnDaysChanged;
                FactionOrder.StateChanged -= OnStateChanged;
            }
            
            FactionOrder = order;
            SetUI(order.DaysLeft);

            order.DaysActiveChanged += OnDaysChanged;
            order.StateChanged += OnStateChanged;
        }

        private void OnDaysChanged(FactionOrder order, int value)
        {
            SetUI(order.DaysLeft);
            StateChanged?.Invoke(this);
        }

        private void SetUI(int daysLeft)
        {
            duration.text = daysLeft.ToString();
            // Only exactly one day left shows red; 2 days or 0 days both show green.
            background.sprite = daysLeft == 1 ? redBackground : greenBackground;
        }
        
        private void OnStateChanged(FactionOrder order, FactionOrderState state)
        {
            if (state != FactionOrderState.Active)
            {
                FactionOrder.DaysActiveChanged -= OnDaysChanged;
                FactionOrder.StateChanged -= OnStateChanged;
                // Cleared before deactivation, so the OnDisable it triggers returns early instead
                // of unsubscribing a second time.
                FactionOrder = null;
                gameObject.SetActive(false);
                // Raised after the object is inactive, so listeners checking activeSelf already
                // see the clock as hidden.
                StateChanged?.Invoke(this);
            }
        }
    }
}
