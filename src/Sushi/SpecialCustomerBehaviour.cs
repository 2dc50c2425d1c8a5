/*
 * Drives one special customer through a saved state machine. The customer walks to an assigned
 * checkout slot, waits for the player to accept or decline an order, waits for the dish, reacts,
 * then walks to a final destination and reports completion. All progress lives in the
 * SpecialCustomerBehaviourData passed in, so a customer rebuilt from that data resumes from its
 * stored state. Init restarts any movement that was in progress, while UpdateBehaviour advances
 * the waiting and timed states using per-frame Time.deltaTime countdowns. Every transition goes
 * through ChangeState, and Deinit undoes Init's slot occupation and spawn-point subscriptions.
 */
using System;
using JetBrains.Annotations;
using Sushi.Configuration;
using UnityEngine;

namespace Sushi
{
    public class SpecialCustomerBehaviour : ICustomerBehaviour
    {
        /// <summary>
        /// Raised by ChangeState after CurrentState has already been updated, carrying the new
        /// state.
        /// </summary>
        public event Action<SpecialCustomerBehaviourData.State> StateChanged;

        private readonly SushiCustomersConfiguration config;
        /// <summary>
        /// Mutated in place through its fields and the CurrentState setter, so the caller's object
        /// always reflects the current state, timers and serve result.
        /// </summary>
        private readonly SpecialCustomerBehaviourData data;

        /// <summary>
        /// Hover flag captured at the end of the previous UpdateStateMachine call. It is ORed with
        /// the live hover flag when reading accept and decline input.
        /// </summary>
        private bool wasHovered;
        private SushiCustomer owner;
        /// <summary>
        /// Invoked once by CompleteBehaviour and then set to null.
        /// </summary>
        private Action onBehaviourCompleted;
        
        /// <summary>
        /// Makes the Leaving branch of UpdateStateMachine start only one wait-for-sitting
        /// coroutine. It is not stored in data and is reset by HandleCustomerLeaving.
        /// </summary>
        private bool isCoroutineInProgress;

        /// <summary>
        /// Read live on each access, so the current time-limit setting decides how Cleanup is
        /// handled.
        /// </summary>
        private bool AreOrdersTimeLimited => Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled;

        public SushiCustomer Owner => owner;

        public SpecialCustomerBehaviourData.State CurrentState
        {
            // Backed by data so that the state travels with whatever saves the data object.
            get => data.currentState;
            private set => data.currentState = value;
        }

        public int AssignedOrderUniqueId => data.assignedOrderUniqueId;

        /// <summary>
        /// Every TryCollectOrder attempt writes this through the out parameter, including attempts
        /// that fail.
        /// </summary>
        [CanBeNull] public OrderDishServeResult DishServeResult => data.dishServeResult;

        public SpecialCustomerBehaviour(SpecialCustomerBehaviourData behaviourData, Action onComplete)
        {
            data = behaviourData;
            onBehaviourCompleted = onComplete;
            config = Game.Configurations.Sushi.Customers;
        }

        public void Init(SushiCustomer customer)
        {
            owner = customer;
            // A dish registered on any of the slot's spawn points can trigger collection while the
            // customer is in WaitingForOrder.
            foreach (var spawnPoint in data.targetCheckoutSlot.SlotSpawnPoints)
            {
                spawnPoint.MovableRegistered += SpawnPointOnMovableRegistered;
            }
            // Restarts movement for the restored state before the slot is marked occupied by this
            // owner.
            HandleStateInitialization();
            // Deinit releases this occupation with the same owner.
            data.targetCheckoutSlot.SetOccupied(owner, true);
        }

        public void Deinit()
        {
            wasHovered = false;
            
            // Init dereferences targetCheckoutSlot without a check, so this guard only matters for
            // a behaviour torn down without a slot.
            if (data.targetCheckoutSlot == null)
            {
                return;
            }

            foreach (var spawnPoint in data.targetCheckoutSlot.SlotSpawnPoints)
            {
                spawnPoint.MovableRegistered -= SpawnPointOnMovableRegistered;
            }
            data.targetCheckoutSlot.SetOccupied(owner, false);
        }

        /// <summary>
        /// Only the two moving states and Leaving need work here, because MoveTo callbacks are not
        /// part of the saved data. Waiting and reacting states resume through UpdateStateMachine.
        /// Invalid or unknown states throw.
        /// </summary>
        private void HandleStateInitialization()
        {
            switch (CurrentState)
            {
                case SpecialCustomerBehaviourData.State.ApproachingCheckout:
                    // Clicks are ignored while walking in. OnReachedCheckout turns them back on.
                    owner.SushiCustomerClickable.enabled = false;
                    owner.MoveTo(data.targetCheckoutSlot.NavMeshAgentTarget.position, OnReachedCheckout, 0.05f);
                    break;
                case SpecialCustomerBehaviourData.State.HeadingToFinalDestination:
                    OnStateChangedToMoveToFinalDestination();
                    break;
                case SpecialCustomerBehaviourData.State.Leaving:
                    // A restored Leaving customer only starts its final walk once its NavAgent is
                    // active, which HandleCustomerLeaving arranges.
                    Game.Coroutines.StartWaitForPredicate(() => owner.NavAgent.isActiveAndEnabled,
                        OnStateChangedToMoveToFinalDestination);
                    break;
                case SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance:
                case SpecialCustomerBehaviourData.State.WaitingForOrder:
                case SpecialCustomerBehaviourData.State.Done:
                case SpecialCustomerBehaviourData.State.ReactingToOrder:
                    break;
                case SpecialCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnReachedCheckout()
        {
            owner.SushiCustomerClickable.enabled = true;
            owner.RotateTowards(data.targetCheckoutSlot.LookAtTarget);
            // The order is set pending before the state switch, so the first
            // ProcessWaitingForOrderAcceptance call sees Pending and waits for input.
            data.SetOrderPending();
            ChangeState(SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance);
        }

        public void OnCurrentDayPhaseChanged(SushiDayPhase sushiDayPhase)
        {
            // Without time-limited orders, the Cleanup phase dismisses a guest that has not yet
            // been served: the order is declined and the guest stands up.
            if (sushiDayPhase == SushiDayPhase.Cleanup && !AreOrdersTimeLimited &&
                (CurrentState == SpecialCustomerBehaviourData.State.ApproachingCheckout ||
                 CurrentState == SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance ||
                 CurrentState == SpecialCustomerBehaviourData.State.WaitingForOrder))
            {
                Dismiss();
                return;
            }
            
            // Past this point only Cleanup with time-limited orders continues.
            if (!AreOrdersTimeLimited || sushiDayPhase != SushiDayPhase.Cleanup)
            {
                return;
            }

            switch (CurrentState)
            {
                case SpecialCustomerBehaviourData.State.ApproachingCheckout:
                case SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance:
                case SpecialCustomerBehaviourData.State.WaitingForOrder:
                    // Unlike Dismiss, this neither declines the order nor goes through Leaving.
                    // The customer heads straight to the final destination.
                    TriggerMoveToFinalDestination();
                    break;
                case SpecialCustomerBehaviourData.State.HeadingToFinalDestination:
                case SpecialCustomerBehaviourData.State.Done:
                case SpecialCustomerBehaviourData.State.ReactingToOrder:
                    break;
                case SpecialCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public SushiCustomer.AnimationState GetAnimationState()
        {
            switch (CurrentState)
            {
                case SpecialCustomerBehaviourData.State.Invalid:
                    return SushiCustomer.AnimationState.Invalid;
                case SpecialCustomerBehaviourData.State.ApproachingCheckout:
                case SpecialCustomerBehaviourData.State.HeadingToFinalDestination:
                    return SushiCustomer.AnimationState.Moving;
                case SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance:
                case SpecialCustomerBehaviourData.State.Done:
                    return SushiCustomer.AnimationState.Idle;
                case SpecialCustomerBehaviourData.State.WaitingForOrder:
                    return SushiCustomer.AnimationState.SittingIdle;
                case SpecialCustomerBehaviourData.State.Leaving:
                    return SushiCustomer.AnimationState.StandingUp;
                case SpecialCustomerBehaviourData.State.ReactingToOrder:
                    return SushiCustomer.AnimationState.Reacting;
                default:
                    return SushiCustomer.AnimationState.Invalid;
            }
        }

        public string GetReactionParamName() => string.Empty;

        public void UpdateBehaviour()
        {
            UpdateStateMachine();
        }

        private void UpdateStateMachine()
        {
            switch (CurrentState)
            {
                case SpecialCustomerBehaviourData.State.WaitingForOrderAcceptance:
                    ProcessWaitingForOrderAcceptance();
                    break;
                case SpecialCustomerBehaviourData.State.WaitingForOrder:
                    ProcessWaitingForOrder();
                    break;
                case SpecialCustomerBehaviourData.State.HeadingToFinalDestination:
                    // Watchdog in case the MoveTo callback never arrives. For example, with
                    // WatchdogTimer at 10 and frames of 0.02 s, CompleteBehaviour runs after 500
                    // updates.
                    data.watchdogTimer -= Time.deltaTime;
                    if (data.watchdogTimer <= 0)
                    {
                        CompleteBehaviour();
                    }
                    break;
                case SpecialCustomerBehaviourData.State.ReactingToOrder:
                    // Once the reaction time runs out, the customer walks to the final
                    // destination.
                    data.reactToOrderTimer -= Time.deltaTime;
                    if (data.reactToOrderTimer <= 0)
                    {
                        TriggerMoveToFinalDestination();
                    }
                    break;
                case SpecialCustomerBehaviourData.State.Leaving:
                    // Waits for the sitting animation to end before HandleCustomerLeaving switches
                    // the NavAgent on. The flag keeps later frames from starting more waits.
                    if (!isCoroutineInProgress)
                    {
                        Game.Coroutines.StartWaitForPredicate(() => !IsInSittingAnimation(), HandleCustomerLeaving);
                    }
                    isCoroutineInProgress = true;
                    break;
                case SpecialCustomerBehaviourData.State.Invalid:
                    throw new ArgumentOutOfRangeException();
                case SpecialCustomerBehaviourData.State.ApproachingCheckout:
                case SpecialCustomerBehaviourData.State.Done:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // Stored after the switch so the next frame's acceptance check also counts this
            // frame's hover.
            wasHovered = owner.SushiCustomerClickable.IsHovered;
        }

        private bool IsInSittingAnimation() => owner.IsInSittingAnimation();

        private void HandleCustomerLeaving()
        {
            // The obstacle is switched off before the agent is enabled. This enabling is what the
            // predicate waited on by TriggerStandingUp or a restored Leaving state is checking.
            owner.NavObstacle.enabled = false;
            owner.NavAgent.enabled = true;
            ChangeState(SpecialCustomerBehaviourData.State.HeadingToFinalDestination);
            isCoroutineInProgress = false;
        }

        private void ProcessWaitingForOrderAcceptance()
        {
            var orderState = data.GetOrderState();
            if (orderState == SushiOrderState.Pending)
            {
                // Input is only read while the customer is hovered now or was hovered on the
                // previous update.
                var isHovered = wasHovered || owner.SushiCustomerClickable.IsHovered;
                if (!isHovered)
                {
                    return;
                }

                // Both buttons are polled every frame. If both are pressed in one frame, accept
                // wins.
                var accepted = Game.Input.LeftClick.GetButtonDown(true, config.AcceptActionHintLocKey);
                var declined = Game.Input.SortPrevious.GetButtonDown(true, config.DeclineActionHintLocKey);
                if (accepted)
                {
                    data.AcceptOrder();
                    orderState = SushiOrderState.Active;
                }
                else if (declined)
                {
                    data.DeclineOrder();
                    orderState = SushiOrderState.Declined;
                }
            }

            // An order accepted this frame takes effect immediately. An order already Active, such
            // as one loaded from save, also advances here.
            if (orderState == SushiOrderState.Active)
            {
                ChangeState(SpecialCustomerBehaviourData.State.WaitingForOrder);
                // A dish that is already waiting on the slot is served in the same frame.
                TryCollectOrder();
            }

            if (orderState == SushiOrderState.Declined)
            {
                TriggerStandingUp();
            }
        }

        private void Dismiss()
        {
            // Declines the order and then starts the normal standing-up sequence.
            data.DeclineOrder();
            TriggerStandingUp();
        }

        private void ProcessWaitingForOrder()
        {
            var orderState = data.GetOrderState();
            if (orderState == SushiOrderState.Active)
            {
                TryCollectOrder();
            }
            else
            {
                // Any order state other than Active, such as one declined elsewhere, makes the
                // customer stand up and leave.
                TriggerStandingUp();
            }
        }

        private void TryCollectOrder()
        {
            // On success, ReactingToOrder starts its countdown.
            if (SushiDishServeMethods.TryServeOrderDish(AssignedOrderUniqueId, data.targetCheckoutSlot, out data.dishServeResult))
            {
                ChangeState(SpecialCustomerBehaviourData.State.ReactingToOrder);
            }
        }

        private void TriggerMoveToFinalDestination()
        {
            // The state changes before MoveTo, so GetAnimationState reports Moving while the walk
            // is issued.
            ChangeState(SpecialCustomerBehaviourData.State.HeadingToFinalDestination);
            OnStateChangedToMoveToFinalDestination();
        }

        private void TriggerStandingUp()
        {
            ChangeState(SpecialCustomerBehaviourData.State.Leaving);
            // The NavAgent is enabled by HandleCustomerLeaving once the sitting animation ends.
            // Only then does the final walk begin, so the order is: Leaving, stand up,
            // HeadingToFinalDestination, MoveTo.
            Game.Coroutines.StartWaitForPredicate(() => owner.NavAgent.isActiveAndEnabled,
                OnStateChangedToMoveToFinalDestination);
        }

        private void OnStateChangedToMoveToFinalDestination()
        {
            // The watchdog is reset each time the final walk starts, including restarts from Init.
            data.watchdogTimer = config.WatchdogTimer;
            owner.MoveTo(data.finalDestination, CompleteBehaviour, 5f);
        }

        private void CompleteBehaviour()
        {
            // A second completion throws, for example when the watchdog and the MoveTo callback
            // both fire.
            if (data.currentState == SpecialCustomerBehaviourData.State.Done)
            {
                throw new InvalidOperationException("Cannot complete behaviour when it's done");
            }
            
            ChangeState(SpecialCustomerBehaviourData.State.Done);

            onBehaviourCompleted?.Invoke();
            // Cleared so that the completion callback can only run once per behaviour.
            onBehaviourCompleted = null;
        }

        private void ChangeState(SpecialCustomerBehaviourData.State newState)
        {
            CurrentState = newState;
            StateChanged?.Invoke(newState);
        }

        private void SpawnPointOnMovableRegistered(IMovable movable)
        {
            // Registrations in other states are ignored. While waiting for the order, collection
            // is also retried every frame by ProcessWaitingForOrder.
            if (CurrentState != SpecialCustomerBehaviourData.State.WaitingForOrder)
            {
                return;
            }

            TryCollectOrder();
        }

        public string GetDebugString()
        {
            return CurrentState.ToString();
        }
    }
}
