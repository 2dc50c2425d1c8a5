/*
 * Drives a background customer along a chain of points of interest. It walks to each point, turns
 * toward it, sets an animation parameter, waits, and then moves on. After the last point it frees
 * the chain, walks to its final destination and reports completion through the callback. State and
 * progress are kept in a serializable data object, so Init can resume from a saved state.
 */
using System;
using UnityEngine;

namespace Sushi
{
    /// <summary>
    /// Persistent part of the behaviour; state and chainProgressIndex together say where to resume.
    /// </summary>
    [Serializable]
    public class EnvironmentCustomerBehaviourData
    {
        public enum State
        {
            Invalid,
            JustSpawned,
            MovingToNextPoint,
            Reacting,
            MovingToEndPoint,
            Done
        }

        public State state;
        public Vector3 finalDestination;
        public SushiCustomersProvider.PointsOfInterest pointOfInterests;
        /// <summary>
        /// Index into the chain's PointsOfInterests. It advances only after the wait at a point
        /// ends, and never past the last entry.
        /// </summary>
        public int chainProgressIndex;
    }

    public class EnvironmentCustomerBehaviour : ICustomerBehaviour
    {
        /// <summary>
        /// The same instance the caller passed in, so progress written here is visible to whoever
        /// holds the data.
        /// </summary>
        private readonly EnvironmentCustomerBehaviourData environmentCustomerData;
        private readonly Action<EnvironmentCustomerBehaviour> behaviourCompleted;
        /// <summary>
        /// Set to null once the customer heads for the end point, after marking the chain
        /// unoccupied.
        /// </summary>
        private SushiCustomersProvider.PointsOfInterestsChain pointsOfInterestsChain;
        
        private SushiCustomer owner;
        private string nextAnimParamName;

        public SushiCustomer Owner => owner;
        private int PoiProgressIndex
        {
            get => environmentCustomerData.chainProgressIndex;
            set => environmentCustomerData.chainProgressIndex = value;
        }

        public EnvironmentCustomerBehaviour(EnvironmentCustomerBehaviourData data, Action<EnvironmentCustomerBehaviour> onComplete, SushiCustomersProvider.PointsOfInterestsChain pointsOfInterestsChain)
        {
            environmentCustomerData = data;
            behaviourCompleted = onComplete;
            this.pointsOfInterestsChain = pointsOfInterestsChain;
        }

        /// <summary>
        /// Must run before UpdateBehaviour, because every movement call goes through owner.
        /// </summary>
        public void Init(SushiCustomer customer)
        {
            owner = customer;
            owner.SushiCustomerClickable.enabled = false;
            HandleStateInitialization();
        }

        /// <summary>
        /// JustSpawned, MovingToNextPoint and Reacting all restart the walk to the point at the
        /// saved index. A customer saved while Reacting therefore walks there and waits again,
        /// because the pending wait is not saved.
        /// </summary>
        private void HandleStateInitialization()
        {
            switch (environmentCustomerData.state)
            {
                case EnvironmentCustomerBehaviourData.State.JustSpawned:
                case EnvironmentCustomerBehaviourData.State.MovingToNextPoint:
                case EnvironmentCustomerBehaviourData.State.Reacting:
                    AdvancePoi();
                    break;
                case EnvironmentCustomerBehaviourData.State.MovingToEndPoint:
                    MoveToEndPoint();
                    break;
                case EnvironmentCustomerBehaviourData.State.Done: //nothing to do
                    break;
                case EnvironmentCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException(nameof(environmentCustomerData.state));
            }
        }

        /// <summary>
        /// Uses the current index without incrementing it; the increment happens in the delayed
        /// action set up on arrival.
        /// </summary>
        private void AdvancePoi()
        {
            environmentCustomerData.state = EnvironmentCustomerBehaviourData.State.MovingToNextPoint;
            // Passes 0.45 as the last argument of MoveTo for points with no wait and 0.05
            // otherwise.
            var timeout = pointsOfInterestsChain.PointsOfInterests[PoiProgressIndex].WaitDuration == 0 ? 0.45f : 0.05f;
            owner.MoveTo(pointsOfInterestsChain.PointsOfInterests[PoiProgressIndex].TargetTransform.position,
                OnArrivedToLocation,
                timeout);
        }

        private void OnArrivedToLocation()
        {
            environmentCustomerData.state = EnvironmentCustomerBehaviourData.State.Reacting;

            var activePoi = pointsOfInterestsChain.PointsOfInterests[PoiProgressIndex];
            if (activePoi.PoiTransform != null)
            {
                owner.RotateTowards(activePoi.PoiTransform);
            }

            nextAnimParamName = activePoi.AnimParamName;
            // All other parameters are reset so that only this point's reaction parameter is
            // active.
            owner.SetAnimParam(activePoi.AnimParamName, value: true,
                resetOthers: true,
                AnimatorControllerParameterType.Float);
            var waitDuration = activePoi.WaitDuration;

            // For points before the last, the multicast delegate first increments the index and
            // then calls AdvancePoi. For the last point it is replaced by MoveToEndPoint, so the
            // index stays put. With 3 points, indices 0 and 1 advance and index 2 leaves.
            Action nextAction = () => { PoiProgressIndex++; };
            if (pointsOfInterestsChain.PointsOfInterests.Count - 1 == PoiProgressIndex)
            {
                nextAction = MoveToEndPoint;
            }
            else
            {
                nextAction += AdvancePoi;
            }
            // The chosen action runs once waitDuration seconds have passed.
            Game.Coroutines.StartWaitForSeconds(nextAction, waitDuration);
        }

        private void MoveToEndPoint()
        {
            environmentCustomerData.state = EnvironmentCustomerBehaviourData.State.MovingToEndPoint;
            // UpdateStateMachine calls this method on every update in MovingToEndPoint, so only
            // the first call releases the chain.
            if (pointsOfInterestsChain != null)
            {
                pointsOfInterestsChain.IsOccupied = false;
                pointsOfInterestsChain = null;
            }
            owner.MoveTo(environmentCustomerData.finalDestination, CompleteBehaviour, 5f);
        }

        private void CompleteBehaviour()
        {
            environmentCustomerData.state = EnvironmentCustomerBehaviourData.State.Done;
            behaviourCompleted?.Invoke(this);
        }

        public void Deinit()
        {
        }

        public string GetDebugString()
        {
            return null;
        }

        /// <summary>
        /// Idle before leaving the spawn and after finishing; Reacting only while waiting at a
        /// point.
        /// </summary>
        public SushiCustomer.AnimationState GetAnimationState()
        {
            switch (environmentCustomerData.state)
            {
                case EnvironmentCustomerBehaviourData.State.JustSpawned:
                case EnvironmentCustomerBehaviourData.State.Done:
                    return SushiCustomer.AnimationState.Idle;
                case EnvironmentCustomerBehaviourData.State.MovingToNextPoint:
                case EnvironmentCustomerBehaviourData.State.MovingToEndPoint:
                    return SushiCustomer.AnimationState.Moving;
                case EnvironmentCustomerBehaviourData.State.Reacting:
                    return SushiCustomer.AnimationState.Reacting;
                case EnvironmentCustomerBehaviourData.State.Invalid:
                default:
                    return SushiCustomer.AnimationState.Invalid;
            }
        }

        /// <summary>
        /// Animation parameter of the last point reached; null before the first arrival.
        /// </summary>
        public string GetReactionParamName()
        {
            return nextAnimParamName;
        }

        public void UpdateBehaviour()
        {
            UpdateStateMachine();
        }

        /// <summary>
        /// While moving, each update issues the MoveTo call again with the same target and
        /// callback. Waiting states do nothing, and the pending wait advances them.
        /// </summary>
        private void UpdateStateMachine()
        {
            switch (environmentCustomerData.state)
            {
                case EnvironmentCustomerBehaviourData.State.MovingToNextPoint:
                    AdvancePoi();
                    break;
                case EnvironmentCustomerBehaviourData.State.MovingToEndPoint:
                    MoveToEndPoint();
                    break;
                case EnvironmentCustomerBehaviourData.State.Invalid:
                default:
                    throw new ArgumentOutOfRangeException(nameof(environmentCustomerData.state));
                case EnvironmentCustomerBehaviourData.State.JustSpawned:
                case EnvironmentCustomerBehaviourData.State.Reacting:
                case EnvironmentCustomerBehaviourData.State.Done:
                    break;
            }
        }

        /// <summary>
        /// Day phase changes do not affect environment customers.
        /// </summary>
        public void OnCurrentDayPhaseChanged(SushiDayPhase sushiDayPhase)
        {
        }
    }
}
