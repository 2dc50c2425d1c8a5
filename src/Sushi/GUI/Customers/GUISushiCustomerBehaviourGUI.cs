/*
 * Drives the GUI for a customer whose behaviour is a SpecialCustomerBehaviour. Activate subscribes
 * to the behaviour's state changes and to the order manager's reroll event. Activation and both
 * events call RefreshVisuals, which picks the attention marker, timer, recipe summary or dish
 * rating from the current state and hides the whole object when none apply. Update ticks the
 * countdown while the timer is shown and raises the canvas sort order while the customer is
 * hovered. GUITimer turns an order's remaining and maximum durations into a fill bar and an m:ss
 * label, and ClearSubscriptions undoes both subscriptions on deactivation or destruction.
 */
using UnityEngine;

namespace Sushi.GUI.Customers {
    [System.Serializable]
    public class GUITimer {
        [SerializeField] private GameObject timeUIParent;
        [SerializeField] private RectTransform remainingTimeFillRect;
        [SerializeField] private TMPro.TMP_Text remainingTimeLabel;
        
        /// <summary>
        /// Holds the last whole second written to the label, which lets UpdateTimeUI skip
        /// rebuilding the string while the second is unchanged. It starts at 0, so a first call
        /// with under one second left still fills the bar but leaves the label as it was.
        /// </summary>
        private int displayedTime;

        public bool IsActive => timeUIParent.activeSelf;

        public void UpdateTimeUI(SushiOrderManager sushiOrderManager, int orderId) {
            float orderMaxDuration = sushiOrderManager.GetOrderMaxDuration(orderId);
            // A maximum duration of zero hides the timer and returns before the fraction below
            // divides by it.
            if (orderMaxDuration == 0){
                SetActive(false);
                return;
            }
            
            float orderRemainingTime = sushiOrderManager.GetOrderRemainingTime(orderId);
            // Truncates rather than rounds, so 59.9 seconds counts as 59.
            int orderRemainingTimeInt = (int)orderRemainingTime;

            remainingTimeFillRect.anchorMin = Vector2.zero;
            // The fill width is the remaining fraction along x. For example, 30 of 120 seconds
            // gives anchorMax.x of 0.25, so the bar covers a quarter of its parent.
            remainingTimeFillRect.anchorMax = new Vector2(orderRemainingTime / orderMaxDuration, 1f);

            if (displayedTime == orderRemainingTimeInt) {
                return;
            }

            int minutes = orderRemainingTimeInt / 60;
            // For example, 125 seconds gives minutes 2 and seconds 5, shown as 2:05 through the D2
            // format.
            int seconds = orderRemainingTimeInt - minutes * 60;
            displayedTime = orderRemainingTimeInt;

            remainingTimeLabel.text = $"{minutes}:{seconds:D2}";
        }

        public void SetActive(bool value) {
            timeUIParent.SetActive(value);
        }
    }

    public sealed class SushiCustomerSpecialBehaviourGUI : SushiCustomerGUI {
        [SerializeField] private GUIRecipeSummary recipeSummary;
        [SerializeField] private GUISushiDishRatingControl dishRating;
        [SerializeField] private GameObject attentionAndRatingParent;
        [SerializeField] private GameObject attentionObject;

        [SerializeField] private GUITimer timer;
        [SerializeField] private Canvas myCanvas;

        /// <summary>
        /// Last hover state seen, so the canvas sorting order is written only when hovering
        /// changes.
        /// </summary>
        private bool wasCustomerHovered;
        public override bool IsActive { get; protected set; }

        /// <summary>
        /// Activate casts without checking, so it expects a behaviour that passes this test.
        /// </summary>
        public override bool IsValidForBehaviour(ICustomerBehaviour customerBehaviour) {
            return customerBehaviour is SpecialCustomerBehaviour;
        }

        private SpecialCustomerBehaviour observedBehaviour;

        public override void Activate(ICustomerBehaviour customerBehaviour) {
            IsActive = true;
            observedBehaviour = (SpecialCustomerBehaviour)customerBehaviour;
            // Subscribed before RefreshVisuals so later state changes refresh the view;
            // ClearSubscriptions removes the handler again.
            observedBehaviour.StateChanged += ObservedBehaviourOnStateChanged;

            // Kept in a field so ClearSubscriptions unsubscribes from the same manager instance it
            // subscribed to.
            sushiOrderManager = Game.CurrentSushiGameService.Orders;
            sushiOrderManager.OrderRerolled += OnOrderRerolled;


            RefreshVisuals();
        }

        public override void Deactivate() {
            // Unsubscribes before hiding so no event handler can refresh the object and switch it
            // back on after deactivation.
            ClearSubscriptions();

            gameObject.SetActive(false);
            IsActive = false;
        }

        private SushiOrderManager sushiOrderManager;

        private void ClearSubscriptions() {
            if (observedBehaviour != null) {
                observedBehaviour.StateChanged -= ObservedBehaviourOnStateChanged;
                observedBehaviour = null;
            }

            if (sushiOrderManager != null) {
                sushiOrderManager.OrderRerolled -= OnOrderRerolled;
                sushiOrderManager = null;
            }
        }

        private void OnDestroy() {
            ClearSubscriptions();
        }

        protected override void Update() {
            base.Update();
            // Counts down only while this GUI is active and RefreshVisuals left the timer shown.
            if (IsActive && timer.IsActive) {
                UpdateTimeUI();
            }

            bool hovered = observedBehaviour.Owner.SushiCustomerClickable.IsHovered;
            if (wasCustomerHovered != hovered) {
                wasCustomerHovered = hovered;
                // A hovered customer's canvas sorts at 1, so it draws over canvases left at 0.
                myCanvas.sortingOrder = hovered ? 1 : 0;
            }
        }

        private void UpdateTimeUI() {
            timer.UpdateTimeUI(sushiOrderManager, observedBehaviour.AssignedOrderUniqueId);
        }

        private void OnOrderRerolled(int orderId) {
            // Rerolls of other orders are ignored. A match rebuilds the visuals, including the
            // recipe summary for the new order.
            if (orderId == observedBehaviour.AssignedOrderUniqueId) {
                RefreshVisuals();
            }
        }

        private void ObservedBehaviourOnStateChanged(SpecialCustomerBehaviourData.State currentState) {
            RefreshVisuals();
        }

        private void RefreshVisuals() {
            bool showRating = false;
            bool showAttention = false;
            bool showRecipeSummary = false;
            bool showTimer = false;

            // Any other state leaves every flag false, which hides the whole object at the end.
            switch (observedBehaviour.CurrentState) {
                case SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance:
                    showAttention = true;
                    showTimer = true;
                    break;
                case SpecialCustomerBehaviourData.State.WaitingForOrder:
                    showRecipeSummary = true;
                    showTimer = true;
                    break;
                case SpecialCustomerBehaviourData.State.ReactingToOrder:
                    showRating = true;
                    break;
            }

            // The timer appears only when the state asks for it, the session has a time limit and
            // sandbox mode is off. Its label is refreshed before its parent is shown.
            if (showTimer && Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled && !GameManager.Me.IsSandboxMode) {
                UpdateTimeUI();
                timer.SetActive(true);
            } else {
                timer.SetActive(false);
            }

            // Show needs a serve result. Without one, the rating object is still enabled by
            // showRating below, but no score is passed.
            if (showRating && observedBehaviour.DishServeResult != null) {
                dishRating.Show(observedBehaviour.DishServeResult.DishEvaluationData.Score);
            }

            // Passed by ref: when no order data exists for the assigned id, the flag is cleared,
            // so the final visibility check does not count the summary.
            SetOrderRecipeSummaryActive(ref showRecipeSummary);

            attentionObject.SetActive(showAttention);
            dishRating.gameObject.SetActive(showRating);
            attentionAndRatingParent.SetActive(showAttention || showRating);

            // The root stays visible if any part is shown. For example, WaitingForOrder with no
            // time limit and a known order shows the summary alone.
            gameObject.SetActive(showAttention || showRating || showTimer || showRecipeSummary);
        }

        private void SetOrderRecipeSummaryActive(ref bool shouldBeVisible) {
            // Reads the manager from the game service, not the stored field. The recipe is rebuilt
            // whenever order data exists, even when the state does not want the summary; only
            // visibility follows the flag.
            if (Game.CurrentSushiGameService.Orders.TryGetOrderData(observedBehaviour.AssignedOrderUniqueId, out var orderData)) {                
                recipeSummary.SetRecipe(orderData.Set);
            } else {
                shouldBeVisible = false;
            }

            recipeSummary.SetActive(shouldBeVisible);
        }
    }
}
