/*
 * Runs a regular customer who walks toward a final destination past a checkout. If it is inside
 * the checkout area when a free slot exists, it claims the slot, walks to it, thinks, tries to buy
 * a dish and raises CheckoutFinished with the score. It then releases the slot and leaves under a
 * watchdog timer, completing on arrival or when the timer runs out. The data classes here are
 * serializable; slot objects are excluded from JSON, and the regular slot is mirrored by its id.
 * SpecialCustomerBehaviourData also forwards order-state changes for its assigned order id to the
 * game's orders service.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class RegularCustomerBehaviourData
    {
        /// <summary>
        /// Each state is identified by its explicit number rather than its declaration order, so
        /// the numbers must stay stable for saved integer values to map back correctly.
        /// </summary>
        public enum State
        {
            Invalid = 0,

            JustSpawned = 1,
            MovingTowardsCheckout = 6,
            MovingToCheckout = 4,
            AtCheckout = 5,
            MovingToFinalDestination = 2,
            Done = 3
        }

        public const int NO_SLOT = -1;

        public State state;
        public Bounds checkoutActiveArea;
        public Vector3 finalDestination;
        public int preferredIngredientId;
        public float thinkingTimer;
        public float watchdogTimer;

        /// <summary>
        /// The slot object is not serialized; only currentlyOccupiedSlotId is, and the property
        /// setter keeps the two in step.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [CanBeNull]
        private SushiCheckoutSlot currentlyOccupiedCheckoutSlot;

        [Newtonsoft.Json.JsonIgnore]
        [CanBeNull]
        public SushiCheckoutSlot CurrentlyOccupiedCheckoutSlot
        {
            get => currentlyOccupiedCheckoutSlot;
            set
            {
                currentlyOccupiedCheckoutSlot = value;
                // Null maps to NO_SLOT; otherwise the slot's UniqueId is stored.
                currentlyOccupiedSlotId = value == null ? NO_SLOT : value.UniqueId;
            }
        }

        public int currentlyOccupiedSlotId = NO_SLOT;
    }

    [Serializable]
    public class SpecialCustomerBehaviourData
    {
        public enum State
        {
            Invalid,

            ApproachingCheckout,
            /// <summary>
            /// The values that follow continue from 3: WaitingForOrder is 4,
            /// HeadingToFinalDestination 5, Done 6, ReactingToOrder 7 and Leaving 8, while
            /// ApproachingCheckout is 1.
            /// </summary>
            WaitingForOrderAcceptance = 3,
            WaitingForOrder,
            HeadingToFinalDestination,
            Done,
            ReactingToOrder,
            Leaving
        }

        public State currentState;
        public int assignedOrderUniqueId;
        public Vector3 finalDestination;
        public float reactToOrderTimer;
        public float watchdogTimer;
        public OrderDishServeResult dishServeResult;
        
        [JsonIgnore]
        public SushiCheckoutSlot targetCheckoutSlot;

        /// <summary>
        /// Returns the out value of TryGetOrderState without checking its boolean result.
        /// </summary>
        public SushiOrderState GetOrderState()
        {
            Game.CurrentSushiGameService.Orders.TryGetOrderState(assignedOrderUniqueId, out var state);
            return state;
        }

        public void DeclineOrder()
        {
            Game.CurrentSushiGameService.Orders.SetOrderDeclined(assignedOrderUniqueId);
        }

        public void AcceptOrder()
        {
            Game.CurrentSushiGameService.Orders.SetOrderActive(assignedOrderUniqueId);
        }

        public void SetOrderPending()
        {
            Game.CurrentSushiGameService.Orders.SetOrderPending(assignedOrderUniqueId);
        }
    }

    public class RegularCustomerBehaviour : ICustomerBehaviour
    {
        public delegate void CheckoutFinishedDelegate(float score);

        public event CheckoutFinishedDelegate CheckoutFinished;

        private readonly RegularCustomerBehaviourData data;
        private readonly Configuration.SushiCustomersConfiguration config;

        private readonly Func<SushiCheckoutSlot> availableSlotGetter;
        private readonly Action<RegularCustomerBehaviour> onBehaviourCompleted;
        
        private SushiCustomer owner;

        public int PreferredIngredientId => data.preferredIngredientId;
        public RegularCustomerBehaviourData.State CurrentState => data.state;
        public SushiCustomer Owner => owner;

        /// <summary>
        /// Only a null assignment releases the held slot; a non-null value is marked occupied by
        /// the current owner, so owner must already be set.
        /// </summary>
        private SushiCheckoutSlot CurrentCheckoutSlot
        {
            get => data.CurrentlyOccupiedCheckoutSlot;
            set
            {
                if (value == null && data.CurrentlyOccupiedCheckoutSlot != null)
                {
                    data.CurrentlyOccupiedCheckoutSlot.SetOccupied(owner, false);
                }

                data.CurrentlyOccupiedCheckoutSlot = value;
                if (value != null)
                {
                    value.SetOccupied(owner, true);
                }
            }
        }

        /// <summary>
        /// The configuration is read once, here, and supplies the watchdog duration.
        /// </summary>
        public RegularCustomerBehaviour(RegularCustomerBehaviourData behaviourData,
            Func<SushiCheckoutSlot> availableSlotGetter, Action<RegularCustomerBehaviour> onComplete)
        {
            this.data = behaviourData;
            this.availableSlotGetter = availableSlotGetter;
            this.onBehaviourCompleted = onComplete;
            this.config = Game.Configurations.Sushi.Customers;
        }

        public void Init(SushiCustomer customer)
        {
            owner = customer;
            owner.SushiCustomerClickable.enabled = false;
            HandleStateInitialization();
        }

        /// <summary>
        /// Resumes from saved state. MovingToCheckout dereferences the slot, so the slot object
        /// must be assigned before Init. AtCheckout continues its saved thinkingTimer, and
        /// JustSpawned starts moving on the next update.
        /// </summary>
        private void HandleStateInitialization()
        {
            switch (data.state)
            {
                case RegularCustomerBehaviourData.State.MovingToCheckout:
                    // Marks the slot occupied by the newly set owner again before walking to it.
                    CurrentCheckoutSlot.SetOccupied(owner, true);
                    MoveToCheckout(CurrentCheckoutSlot);
                    break;

                case RegularCustomerBehaviourData.State.MovingTowardsCheckout:
                    owner.MoveTo(data.finalDestination, CompleteBehaviour, 5f);
                    break;

                case RegularCustomerBehaviourData.State.MovingToFinalDestination:
                    owner.MoveTo(data.finalDestination, CompleteBehaviour, 5f);
                    break;
                case RegularCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException();

                case RegularCustomerBehaviourData.State.JustSpawned:
                case RegularCustomerBehaviourData.State.Done:
                case RegularCustomerBehaviourData.State.AtCheckout: //nothing to do
                    break;
            }
        }

        /// <summary>
        /// Only the Cleanup phase matters here. Customers who have not reached a slot are sent
        /// straight to their destination, while those at a checkout finish thinking first. Invalid
        /// or unknown states throw.
        /// </summary>
        public void OnCurrentDayPhaseChanged(SushiDayPhase sushiDayPhase)
        {
            if (sushiDayPhase != SushiDayPhase.Cleanup)
            {
                return;
            }

            switch (data.state)
            {
                case RegularCustomerBehaviourData.State.JustSpawned:
                case RegularCustomerBehaviourData.State.MovingToCheckout:
                case RegularCustomerBehaviourData.State.MovingTowardsCheckout:
                    TriggerMoveToFinalDestination();
                    break;

                case RegularCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException();

                case RegularCustomerBehaviourData.State.MovingToFinalDestination:
                case RegularCustomerBehaviourData.State.Done:
                case RegularCustomerBehaviourData.State.AtCheckout: //nothing to do
                    break;
            }
        }

        /// <summary>
        /// Releases any held slot so it can be claimed again.
        /// </summary>
        public void Deinit()
        {
            CurrentCheckoutSlot = null;
        }

        public void UpdateBehaviour()
        {
            UpdateStateMachine();
        }

        /// <summary>
        /// Called once per update. MovingToCheckout does nothing here, because the MoveTo arrival
        /// callback switches it to AtCheckout.
        /// </summary>
        private void UpdateStateMachine()
        {
            switch (data.state)
            {
                case RegularCustomerBehaviourData.State.JustSpawned:
                    ProcessJustSpawned();
                    break;

                case RegularCustomerBehaviourData.State.MovingTowardsCheckout:
                    ProcessWalkingTowardsCheckout();
                    break;

                case RegularCustomerBehaviourData.State.MovingToFinalDestination:
                    ProcessHeadingToFinalDestination();
                    break;

                case RegularCustomerBehaviourData.State.AtCheckout:
                    ProcessAtCheckout();
                    break;

                case RegularCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException(nameof(data.state));

                case RegularCustomerBehaviourData.State.Done:
                case RegularCustomerBehaviourData.State.MovingToCheckout: //nothing to do
                    break;
            }
        }

        /// <summary>
        /// The customer starts toward the final destination. If it arrives without being diverted
        /// to a slot, it completes directly.
        /// </summary>
        private void ProcessJustSpawned()
        {
            owner.MoveTo(data.finalDestination, CompleteBehaviour, 5f);
            data.state = RegularCustomerBehaviourData.State.MovingTowardsCheckout;
        }

        /// <summary>
        /// Acts only while the customer is inside the checkout area. When no slot is free there, it
        /// gives up and heads for the destination under the watchdog; outside the area it keeps
        /// walking.
        /// </summary>
        private void ProcessWalkingTowardsCheckout()
        {
            if (IsCloseToCheckout() && TryStartMovingToCheckout() == false)
            {
                TriggerMoveToFinalDestination();
            }
        }

        /// <summary>
        /// A fallback that completes the behaviour after WatchdogTimer seconds even if the arrival
        /// callback has not fired. With a value of 10 it ends 10 seconds after leaving the
        /// checkout.
        /// </summary>
        private void ProcessHeadingToFinalDestination()
        {
            data.watchdogTimer -= Time.deltaTime;
            if (data.watchdogTimer <= 0f)
            {
                CompleteBehaviour();
            }
        }

        /// <summary>
        /// The purchase runs before the slot is cleared, because TryBuyDish serves into
        /// CurrentCheckoutSlot.
        /// </summary>
        private void ProcessAtCheckout()
        {
            data.thinkingTimer -= Time.deltaTime;
            if (data.thinkingTimer <= 0)
            {
                TryBuyDish();
                TriggerMoveToFinalDestination();
                CurrentCheckoutSlot = null;
                data.currentlyOccupiedSlotId = RegularCustomerBehaviourData.NO_SLOT;
            }
        }
        
        /// <summary>
        /// The getter returns null when no slot is free, and the customer then keeps its current
        /// state.
        /// </summary>
        private bool TryStartMovingToCheckout()
        {
            var checkoutSlot = availableSlotGetter();
            if (checkoutSlot == null)
            {
                return false;
            }

            // Assigned before moving so that the slot is marked occupied by this owner right away.
            CurrentCheckoutSlot = checkoutSlot;
            data.state = RegularCustomerBehaviourData.State.MovingToCheckout;
            MoveToCheckout(CurrentCheckoutSlot);
            return true;
        }

        private void MoveToCheckout(SushiCheckoutSlot checkoutSlot)
        {
            // On arrival the state becomes AtCheckout and the customer turns toward the slot's
            // look-at target.
            owner.MoveTo(checkoutSlot.NavMeshAgentTarget.position, () =>
            {
                data.state = RegularCustomerBehaviourData.State.AtCheckout;
                owner.RotateTowards(checkoutSlot.LookAtTarget);
            }, 0.05f);
        }

        private bool IsCloseToCheckout()
        {
            // Bounds.Contains is an axis-aligned world-space box test that includes height.
            return data.checkoutActiveArea.Contains(owner.transform.position);
        }

        private void TryBuyDish()
        {
            if (SushiDishServeMethods.TryServeRegularDish(data.preferredIngredientId, CurrentCheckoutSlot, out var serveResult))
            {
                // Raised only when the serve succeeds, carrying that dish's evaluation score.
                CheckoutFinished?.Invoke(serveResult.DishEvaluationData.Score);
            }
        }

        private void TriggerMoveToFinalDestination()
        {
            data.state = RegularCustomerBehaviourData.State.MovingToFinalDestination;
            // The watchdog is reset on every departure, which also covers leaving through Cleanup
            // or with no free slot.
            data.watchdogTimer = config.WatchdogTimer;
            owner.MoveTo(data.finalDestination, CompleteBehaviour, 5f);
        }

        /// <summary>
        /// Throws when already Done, so completion can be reported only once.
        /// </summary>
        private void CompleteBehaviour()
        {
            if (data.state == RegularCustomerBehaviourData.State.Done)
            {
                throw new InvalidOperationException($"Cannot complete behaviour when it's done");
            }
            
            data.state = RegularCustomerBehaviourData.State.Done;
            onBehaviourCompleted?.Invoke(this);
        }

        public string GetDebugString()
        {
            return data.state.ToString();
        }

        public SushiCustomer.AnimationState GetAnimationState()
        {
            switch (data.state)
            {
                case RegularCustomerBehaviourData.State.MovingToFinalDestination:
                case RegularCustomerBehaviourData.State.MovingToCheckout:
                case RegularCustomerBehaviourData.State.MovingTowardsCheckout:
                    return SushiCustomer.AnimationState.Moving;
                
                case RegularCustomerBehaviourData.State.JustSpawned:
                case RegularCustomerBehaviourData.State.Done:
                case RegularCustomerBehaviourData.State.AtCheckout:
                    return SushiCustomer.AnimationState.Idle;

                case RegularCustomerBehaviourData.State.Invalid:
                default:
                    return SushiCustomer.AnimationState.Invalid;
            }
        }

        /// <summary>
        /// Regular customers have no reaction animation parameter.
        /// </summary>
        public string GetReactionParamName()
        {
            return string.Empty;
        }
    }
}
